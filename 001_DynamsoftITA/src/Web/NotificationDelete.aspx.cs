/*
 * Shows a confirmation page for deleting one custom notification, identified by NotificationId,
 * under an issue type given in the query string. Every request, postbacks included, checks that
 * the issue type exists, points the tree view at it and reloads the notification to build the
 * question. Business-layer errors turn the page into an error display. A missing issue type or
 * notification redirects to Admin.aspx, and other failures go to the error page. Yes deletes the
 * notification and returns to the notification list, and No simply returns there.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using Dynamsoft.ITA;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Summary description for NotificationDelete.
    /// </summary>
    public class NotificationDelete : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblComfirm;
        protected System.Web.UI.WebControls.LinkButton btnYes;
        protected System.Web.UI.WebControls.LinkButton btnNo;
        /// <summary>
        /// Prefix used only by DeleteEvent, for business-layer errors raised while deleting.
        /// </summary>
        private string ERRORDELETEMESSAGEPREFIX = "Error deleting notification: ";
        protected TreeView tvwProject;
        /// <summary>
        /// Prefix put before exception messages shown in lblComfirm, lblErrMessage or the error
        /// page.
        /// </summary>
        private string ERRORPREFIX = "Error: ";

        private bool GetIsTemplate()
        {
            // The comparison ignores case, so IsTemplate=TRUE counts as a template, and any other
            // value gives false.
            if (UrlHelper.GetParameter("IsTemplate").ToLower() == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
    
        /// <summary>
        /// MyInit is not guarded by IsPostBack, so the checks run on every request, before the
        /// button click handlers that ASP.NET raises after Load.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
		{
            lblErrMessage.Text = "";
            CheckIssueTypeIsExist();
            LoadTreeData();
            MyInit();	
        }

        private void CheckIssueTypeIsExist()
        {
            DbProvider objDbProvider = null;
            EnumFlag eFlag = EnumFlag.Init;
            try
            {
                objDbProvider = new DbProvider();
                // The IssueType object is built only so that its constructor throws when the id
                // does not exist.
                IssueType objIssueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), objDbProvider);
            }
            catch (ITAException exp)
            {
                lblComfirm.Text = ERRORPREFIX + exp.Message;

                // Switches the page into error display: red text, Yes hidden, No relabelled
                // Return, the title set to Sorry and an error icon shown, so the user can only go
                // back.
                lblComfirm.CssClass = "fontred14B";
                btnYes.Visible = false;
                btnNo.Text = "Return";
                lblPageTitle.Text = "Sorry";
                imgIcon.Src = "../../images/errorIcon.gif";

                eFlag = EnumFlag.ITAException;
                // eFlag is set to ITAException first and raised to NotExistException only for a
                // missing issue type, which redirects to Admin.aspx.
                if (exp.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
                {
                    eFlag = EnumFlag.NotExistException;
                }
            }
            catch (System.Exception exp)
            {
                lblComfirm.Text = ERRORPREFIX + exp.Message;
                eFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                // Other business-layer errors stay on this page in error display, while a system
                // error goes to the error page with a link back to the list.
                if (eFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                }
                else if (eFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
                }
            }
        }
		
        private void MyInit()
        {
            EnumFlag eFlag = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();
                // A non-numeric NotificationId throws a FormatException, which the SystemException
                // catch turns into a redirect to the error page.
                Notification objNotification = new Notification(int.Parse(UrlHelper.GetParameter("NotificationId")), objDbProvider);
                String eventName = "";
                eventName = objNotification.GetEventName();
                // The event name is passed through UrlHelper.HtmlEncode before it goes into the
                // label text.
                lblComfirm.Text = "Delete the notification event \"" + UrlHelper.HtmlEncode(eventName) + "\"?";
            }
            catch (ITAException exp)
            {
                lblComfirm.Text = ERRORPREFIX + exp.Message;

                lblComfirm.CssClass = "fontred14B";
                btnYes.Visible = false;
                btnNo.Text = "Return";
                lblPageTitle.Text = "Sorry";
                imgIcon.Src = "../../images/errorIcon.gif";

                // A missing notification sends the user to Admin.aspx, and any other
                // business-layer error leaves the error display on this page.
                if (exp.GetExceptionEnum() == EnumITAException.enumEventNotExist)
                {
                    eFlag = EnumFlag.NotExistException;
                }
                else
                {
                    eFlag = EnumFlag.ITAException;
                }
            }
            catch (SystemException exp)
            {
                lblComfirm.Text = ERRORPREFIX + exp.Message;
                eFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (eFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
                }
                else if (eFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                }
            }
        }

        /// <summary>
        /// Rebuilds the issue-type query string. For example, IssueTypeId=5, IsTemplate=false and
        /// ProjectOrTemplateId=12 give
        /// IssueTypeId=5&amp;IsTemplate=false&amp;ProjectOrTemplateId=12.
        /// </summary>
        private string GetUrlParameter_withIssueType()
        {
            String parameter = "";
            parameter += "IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
            parameter += "&IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
            parameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");

            return parameter;
        }

        /// <summary>
        /// Works like GetUrlParameter_withIssueType but starts with the notification id, for
        /// example
        /// NotificationId=7&amp;IssueTypeId=5&amp;IsTemplate=false&amp;ProjectOrTemplateId=12.
        /// </summary>
        private string GetUrlParameter_withNotification()
        {
            String parameter = "";
            parameter += "NotificationId=" + UrlHelper.GetParameter("NotificationId");
            parameter += "&IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
            parameter += "&IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
            parameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");

            return parameter;
        }
        /// <summary>
        /// Failures here, including non-numeric ids, are only shown in lblErrMessage and do not
        /// stop the rest of the page.
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Notification, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), int.Parse(UrlHelper.GetParameter("IssueTypeId"))));
            }
            catch (ITAException exp)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
            }
            catch (Exception exp)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exp.Message);
            }
        }

       
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The handlers are wired in InitializeComponent during Init, so Page_Load and the
			// button handlers are attached before the Load stage.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
            btnYes.Click += new System.EventHandler(this.btnYes_Click);
            btnNo.Click += new System.EventHandler(this.btnNo_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        private void btnNo_Click(object sender, System.EventArgs e)
        {
            // Both branches lead to the notification list for the same issue type, so No always
            // returns there.
            if (UrlHelper.GetAbsoluteUrlWithoutParameter() == "ProjectManage/NotificationManage/NotificationReceiverDelete.aspx")
            {
                UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
            }
            else
            {
                UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
            }
        }
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            DeleteEvent();
        }

        //***************************************delete notification
        private void DeleteEvent()
        {
            // Reloads the notification by NotificationId and deletes it. The resulting flag
            // decides the redirect in the finally block, after the connection is closed.
            EnumFlag eFlag = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();
                Notification objNotification = new Notification(int.Parse(UrlHelper.GetParameter("NotificationId")), objDbProvider);
                objNotification.DeleteCustomNotification();
                eFlag = EnumFlag.Success;
            }
            catch (ITAException exp)
            {
                lblComfirm.Text = ERRORDELETEMESSAGEPREFIX + exp.Message;

                // Same error display as in MyInit, so after a failed delete the user can only
                // return.
                lblComfirm.CssClass = "fontred14B";
                btnYes.Visible = false;
                btnNo.Text = "Return";
                lblPageTitle.Text = "Sorry";
                imgIcon.Src = "../../images/errorIcon.gif";

                eFlag = EnumFlag.ITAException;
                // A missing notification is raised to NotExistException, which redirects to
                // Admin.aspx.
                if (exp.GetExceptionEnum() == EnumITAException.enumEventNotExist)
                {
                    eFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception exp)
            {
                lblComfirm.Text = ERRORPREFIX + exp.Message;
                eFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                // On success both branches go to the notification list with the issue-type query
                // string.
                if (eFlag == EnumFlag.Success)
                {
                    if (UrlHelper.GetAbsoluteUrlWithoutParameter() == "ProjectManage/NotificationManage/NotificationDelete.aspx")
                    {
                        UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                    }
                    else
                    {
                        UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                    }
                }
                else if (eFlag == EnumFlag.SystemException)
                {
                    // A system error goes to the error page with a link back to the list. A
                    // missing notification goes to Admin.aspx, and other business-layer errors
                    // keep the error display here.
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                }
                else if(eFlag==EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
                }
            }
        }
    }
}
