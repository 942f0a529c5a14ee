/*
 * Serves the confirmation page for deleting a user group identified by the GroupId request
 * parameter. Page_Load reads the id on every request and loads the group to show its name in the
 * prompt. It refuses the groups named "Administrators" and "Everyone". Yes runs on the postback
 * after Page_Load has re-read the id, loads the group again and deletes it; No returns to the
 * group list. Each step closes its DbProvider in finally and then redirects based on an outcome
 * flag.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for GroupDelete.
	/// </summary>
	public class GroupDelete : System.Web.UI.Page
    {
        protected Label lblErrMessage;
        protected Label lblComfirm;
        protected LinkButton btnYes;
        protected LinkButton btnNo;
        protected Label lblPageTitle;
        protected HtmlImage imgIcon;

        /// <summary>
        /// the error message prefix string
        /// </summary>
        private string ERRORMESSAGEPREFIX = "Error deleting group ";
        /// <summary>
        /// the error message prefix string
        /// </summary>
        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// the group id to be deleted
        /// </summary>
        private int m_iGroupIdToDel = -1;

        /// <summary>
        /// the page load event
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void Page_Load(object sender, System.EventArgs e)
        {    
            try
            {
                // Convert.ToInt32 turns a missing GroupId (null) into 0, and the check below sends
                // 0 to the invalid-id error page. A non-numeric value throws and goes to the error
                // page here.
                m_iGroupIdToDel = Convert.ToInt32(this.Page.Request.Params["GroupId"]);
            }
            catch (Exception exc)
            {
                lblComfirm.Text = ERRORPREFIX + exc.Message;
                UrlHelper.RedirectErrorPage(lblComfirm.Text, "GroupManage/GroupList.aspx");
            }
            EnumFlag m_eResultFlag = EnumFlag.Init;
            DbProvider m_objDataBase = null;
            // Only positive ids are looked up. Zero and negative ids go to the generic invalid
            // group id error.
            if (m_iGroupIdToDel > 0)
            {
                try
                {  
                    m_objDataBase = new DbProvider();
                    Group group = new Group(m_iGroupIdToDel, m_objDataBase);
                    // The two built-in groups are matched by exact, case-sensitive name and
                    // refused before any confirmation text is set.
                    if (group.GetName() == "Administrators")
                    {
                        throw (new ITAException(EnumITAException.enumGroupDeleteCannotAdministratorsFail));
                    }
                    if (group.GetName() == "Everyone")
                    {
                        throw (new ITAException(EnumITAException.enumGroupDeleteCannotEveryoneFail));
                    }

                    // The group name is HTML-encoded because it is placed inside the label text.
                    lblComfirm.Text = "Delete the Group \"" + HttpUtility.HtmlEncode(group.GetName()) + "\"?";
                }
                catch (ITAException exc)
                {
                    lblComfirm.Text = ERRORPREFIX + exc.Message;
                    m_eResultFlag = EnumFlag.ITAException;
                    // Refusals for the built-in groups are raised to the SystemException flag so
                    // they redirect to the error page. Other ITAExceptions only leave their
                    // message in the confirmation label.
                    if (exc.GetExceptionEnum() == EnumITAException.enumGroupDeleteCannotAdministratorsFail
                        || exc.GetExceptionEnum() == EnumITAException.enumGroupDeleteCannotEveryoneFail)
                    {
                        m_eResultFlag = EnumFlag.SystemException;
                    }
                }
                catch (Exception exc)
                {
                    lblComfirm.Text = ERRORPREFIX + exc.Message;
                    m_eResultFlag = EnumFlag.SystemException;
                }
                finally
                {
                    if (m_objDataBase != null)
                    {
                        m_objDataBase.CloseConnection();
                    }
                    if (m_eResultFlag == EnumFlag.SystemException)
                    {
                        UrlHelper.RedirectErrorPage(lblComfirm.Text, "GroupManage/GroupList.aspx");
                    }
                }
            }
            else
            {
                UrlHelper.RedirectErrorPage("Error: invalid group id!", "GroupManage/GroupList.aspx");
            }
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
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// No button click event
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void btnNo_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect("GroupManage/GroupList.aspx");
        }

        /// <summary>
        /// Yes button click event
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            EnumFlag m_eResultFlag = EnumFlag.Init;

            string sGroupName = "";

            DbProvider m_objDataBase = null;
            try
            {
                // m_iGroupIdToDel holds the value Page_Load read from the request during this
                // postback.
                m_objDataBase = new DbProvider();
                Group group = new Group(m_iGroupIdToDel, m_objDataBase);
                // The name is captured before Delete so the error text can show it. If loading the
                // group throws, the name stays empty.
                sGroupName = group.GetName();
                AccountController.GetCurrentUser();
                group.Delete();
                m_eResultFlag = EnumFlag.Success;
            }
            catch (ITAException exc)
            {
                // A failed delete turns the page into an error view: red text, Yes hidden, No
                // relabelled "Return", and the title and icon changed.
                lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(sGroupName) + "\": " + exc.Message;
                lblComfirm.CssClass = "fontred14B";
                btnYes.Visible = false;
                btnNo.Text = "Return";
                lblPageTitle.Text = "Sorry";
                imgIcon.Src = "../images/errorIcon.gif";
                m_eResultFlag = EnumFlag.ITAException;
                // A group that no longer exists goes to the error page. Other business errors keep
                // the user on this error view, where Return leads back to the list.
                if (exc.GetExceptionEnum() == EnumITAException.enumGroupNotExist)
                {
                    m_eResultFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception exc)
            {
                lblComfirm.Text = ERRORPREFIX + exc.Message;
                m_eResultFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (m_objDataBase != null)
                {
                    m_objDataBase.CloseConnection();
                }
                // The connection is closed first. On success the user then returns to the group
                // list.
                if (m_eResultFlag == EnumFlag.Success)
                {
                    UrlHelper.Redirect("GroupManage/GroupList.aspx");
                }
                else if (m_eResultFlag == EnumFlag.SystemException  || m_eResultFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "GroupManage/GroupList.aspx");
                }
            }
        }
    }
}
