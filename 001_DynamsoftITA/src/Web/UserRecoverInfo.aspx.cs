/*
 * Shows a confirmation that a user was recovered. It reads the user id from the request and offers
 * a link to that user's base-info edit page so the user can be activated. The Yes button returns
 * to the recovered-users list.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
    //UserManage-UserRecoverInfo
    public class UserRecoverInfo : System.Web.UI.Page
    {
        private string ERRORPREFIX = "Error: ";
        private int m_iUserIdToRecover = -1;

        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblInfo;
        protected System.Web.UI.WebControls.Label lblInfoTips;
        protected System.Web.UI.WebControls.LinkButton btnYes;
        protected System.Web.UI.WebControls.Label Label1;


        #region Page_Load

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Prefix for the activation link built below.
            string appName = UrlHelper.GetApplicationPath() + "/";

            try
            {
                // A missing UserId converts to 0 rather than throwing; only a non-numeric value
                // takes the error path.
                m_iUserIdToRecover = Convert.ToInt32(this.Page.Request.Params["UserId"]);
            }
            catch (Exception ex)
            {
                UrlHelper.RedirectErrorPage(ERRORPREFIX + ex.Message, "UserManage/UserRecover.aspx");
            }

            // The id is an int, so it goes into the query string unencoded; id 42 gives
            // UserManage/UserEditBaseInfo.aspx?ModifyUserId=42&PageIndex=1 after the prefix.
            string strUserActiveUrl = appName + "UserManage/UserEditBaseInfo.aspx?" + "ModifyUserId=" + m_iUserIdToRecover + "&PageIndex=1";

            lblInfo.Text = "User recovered successfully. <br>";

            // The label text is rendered as HTML, so the anchor and the br tag appear as markup
            // rather than literal text.
            lblInfoTips.Text = "To make the user work, you can click <a href=\"" + strUserActiveUrl + "\">here</a> to activate the user.<br>";

        }//end Page_Load
        #endregion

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
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region Event Handler

        //Go back to user recover list
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            // Leaves this page for the recovered-users list; this page makes no change of its own.
            UrlHelper.Redirect("UserManage/UserRecoverList.aspx");
        }

        #endregion
    }
}
