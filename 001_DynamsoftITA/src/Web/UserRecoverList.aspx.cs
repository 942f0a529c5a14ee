/*
 * Shows deleted users in a grid and offers navigation back to the user list or on to recovery.
 * Page_Load calls InitGrid on every request; InitGrid opens a DbProvider, fills the grid from
 * DeletedUserPopulate sorted by the hidden txtSortExpression value, and closes the connection in
 * every case. Application errors are shown in lblErrMessage, and any other exception also sends
 * the user back to UserList.aspx.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Web;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Summary description for UserRecoverList.
    /// </summary>
    public class UserRecoverList : HomeBasePage
    {
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.TextBox Key;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnUserRecover;
        protected System.Web.UI.WebControls.ListBox lstUsersDeleted;
        protected System.Web.UI.HtmlControls.HtmlGenericControl lblGroupMembers;
        protected System.Web.UI.HtmlControls.HtmlAnchor btnReturn;
        protected Dynamsoft.ITA.Framework.ITAGrid grdDeletedUser;

        /// <summary>
        /// Prepended to every message shown in lblErrMessage; the combined text is HTML-encoded
        /// before display.
        /// </summary>
        private string ERRORPREFIX = "Error: ";

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Runs on postbacks too, so the grid is rebuilt each time and picks up the current
            // sort expression.
            this.InitGrid();

        }

        /// <summary>
        /// Initialize the user grid.
        /// </summary>
        private void InitGrid()
        {
            DbProvider dataProvider = null;

            // Stays Init unless an exception other than ITAException occurs; the finally block
            // reads it to decide on the redirect.
            EnumFlag endFlag = EnumFlag.Init;

            try
            {

                dataProvider = new DbProvider();

                User currentUser = AccountController.GetCurrentUser();
                DeletedUserPopulate deletedUser = new DeletedUserPopulate(currentUser, dataProvider);
                // The grid source is whatever GetUsers returns for the current user and the text
                // of txtSortExpression.
                this.grdDeletedUser.Source = deletedUser.GetUsers(txtSortExpression.Text);


            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            catch (Exception ex2)
            {
                endFlag = EnumFlag.SystemException;
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex2.Message);
            }
            finally
            {
                if (dataProvider != null)
                {
                    dataProvider.CloseConnection();
                }

                if (endFlag == EnumFlag.SystemException)
                {
                    // The redirect comes after CloseConnection in the same finally block, so the
                    // connection is released before the page is left.
                    UrlHelper.Redirect("UserManage/UserList.aspx");
                }
            }
        }

        private void btnReturn_Click(object sender, System.EventArgs e)
        {

            UrlHelper.Redirect("UserManage/UserList.aspx");
        }

        private void btnUserRecover_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect("UserManage/UserRecover.aspx");
        }


        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
