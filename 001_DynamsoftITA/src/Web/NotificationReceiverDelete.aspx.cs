/*
 * Asks the user to confirm deleting one notification receiver and performs the deletion on Yes.
 * Each load checks that the issue type exists, sets the tree view and then runs MyInit. MyInit
 * loads the receiver and builds the confirmation text from its type. When loading or deleting
 * fails with an ITAException, the page switches to an error display: red text, the Yes button
 * hidden, No relabelled "Return", the title "Sorry" and an error icon. Missing records lead to an
 * error page that returns to Admin.aspx. General failures lead to an error page that returns to
 * the notification list. Yes and No both redirect to a target chosen by comparing the current URL
 * path with this page's own path.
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
	/// <summary>
	/// Summary description for NotificationReceiverDelete.
	/// </summary>
	public class NotificationReceiverDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage; 
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected TreeView tvwProject;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
        /// <summary>
        /// ERRORDELETEMESSAGEPREFIX is used only for ITAExceptions raised by Delete; ERRORPREFIX is
        /// used for everything else.
        /// </summary>
        private string ERRORDELETEMESSAGEPREFIX = "Error deleting notification receiver: ";
        private string ERRORPREFIX = "Error: ";

        private bool GetIsTemplate()
        {
            // Lower-casing first makes the match case-insensitive, so "True", "TRUE" and "true"
            // all select template mode.
            if (UrlHelper.GetParameter("IsTemplate").ToLower() == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		#region Main Method
		
		//Page_Load
		private void Page_Load(object sender, System.EventArgs e)
		{
			lblErrMessage.Text = "";
            CheckIssueTypeIsExist();
			LoadTreeData();
			// MyInit runs on every request, postbacks included, so the confirmation text or error
			// display is rebuilt before the Yes and No handlers run.
			MyInit();
		}

        //Check issue type is exist or not 
        private void CheckIssueTypeIsExist()
        {
            DbProvider dbPro = null;
            EnumFlag   enumReturnFlag = EnumFlag.Init;
            try
            {
                dbPro = new DbProvider();
                // Only the exceptions from this constructor matter here; they decide whether the
                // page stays, shows an error or redirects.
                IssueType test = new IssueType(Int32.Parse(UrlHelper.GetParameter("IssueTypeId")), dbPro);
            }
            catch (ITAException ITAe)
            {
                // These steps put the page into its error state, which leaves only the Return (No)
                // button to act on.
                lblComfirm.Text = ERRORPREFIX + ITAe.Message;
                lblComfirm.CssClass = "fontred14B";
                btnYes.Visible = false;
                btnNo.Text = "Return";
                lblPageTitle.Text = "Sorry";
                imgIcon.Src = "../../images/errorIcon.gif";
                // Any ITAException first counts as ITAException, which causes no redirect. A
                // missing issue type upgrades it to NotExistException.
                enumReturnFlag = EnumFlag.ITAException;
                if(ITAe.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
                {
                    enumReturnFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception e)
            {               
                // A general exception only sets the text. The error page below carries it, with a
                // return link to the notification list for the same issue type.
                lblComfirm.Text = ERRORPREFIX + e.Message;
                enumReturnFlag = EnumFlag.SystemException;                   
            }
            finally 
            {
                // Close Database connection.
                if (dbPro != null)
                {
                    dbPro.CloseConnection();
                }
                // The connection is closed before either redirect.
                if (enumReturnFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, 
                        "ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
                }
                else if(enumReturnFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
                }
            }
		}

		//Init page
		private void MyInit()
		{
			EnumFlag  enumReturnFlag = EnumFlag.Init;
			DbProvider dbPro=null;
			try
			{
				dbPro = new DbProvider();
				NotificationReceiver notificationReceiver = new NotificationReceiver(int.Parse(UrlHelper.GetParameter("NotificationReceiverId")), dbPro);
				string strReceiver = "";
				// Turns the receiver type into display text. Assignee, Creator and Watcher are
				// fixed labels. An email receiver shows its address. A group or user receiver is
				// looked up by GetUserOrGroupId on the same DbProvider and shows its name. A type
				// not listed leaves the text empty, giving: Delete the notification receiver ""?
				switch(notificationReceiver.GetNotificationReceiverType())
				{
					case EnumNotificationReceiverType.enumAssignedTo:
						strReceiver = "Assignee";
						break;
					case EnumNotificationReceiverType.enumCreatedBy:
						strReceiver = "Creator";
						break;

					case EnumNotificationReceiverType.enumWatcher:
						strReceiver = "Watcher";
						break;

					case EnumNotificationReceiverType.enumEmailAddress:
						strReceiver = notificationReceiver.GetEmailAddress();
						break;

					case EnumNotificationReceiverType.enumGroup:
						Group receiver =new Group(notificationReceiver.GetUserOrGroupId(), dbPro);
						strReceiver = receiver.GetName();
						break;
					case EnumNotificationReceiverType.enumUser:
						User perReceiver = new User(notificationReceiver.GetUserOrGroupId(), dbPro);
						strReceiver = perReceiver.GetUserName();
						break;
				}
				// The receiver text is HTML-encoded because it can be a stored email address,
				// group name or user name.
				lblComfirm.Text = "Delete the notification receiver \"" + UrlHelper.HtmlEncode(strReceiver) + "\"?";
			}
			catch(ITAException ITAe)
			{	
				lblComfirm.Text = ERRORPREFIX + ITAe.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				// A missing receiver leaves the page for the Admin error page. Any other
				// ITAException keeps the page in its error state with no redirect.
				if(ITAe.GetExceptionEnum() == EnumITAException.enumReceiverNotExist)
				{
					enumReturnFlag = EnumFlag.NotExistException;
				}
				else
				{
					enumReturnFlag = EnumFlag.ITAException;
				}
			}
			catch(SystemException me)
			{
				lblComfirm.Text = ERRORPREFIX + me.Message;
				enumReturnFlag = EnumFlag.SystemException;				
			}		
			finally
			{
				// Close Database connection.
				if (dbPro != null)
				{
					dbPro.CloseConnection();
				}

				if (enumReturnFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
				else if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, 
						"ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
				}
			}
		}
        #endregion

		//Get the url parameter with IssueType
		private string GetUrlParameter_withIssueType()
		{
			// Builds the query string for the notification list, e.g.
			// IssueTypeId=9&IsTemplate=True&ProjectOrTemplateId=3.
			string strParameter = "";
			strParameter+="IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
			strParameter+="&IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			strParameter+="&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			return strParameter;
		}

		//Get the url parameter with Notification
		private string GetUrlParameter_withNotification()
		{
			// Like GetUrlParameter_withIssueType but starts with NotificationId, which the
			// receiver manage page needs to know which notification to show.
			string strParameter = "";
			strParameter+="NotificationId=" + UrlHelper.GetParameter("NotificationId");
			strParameter+="&IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
			strParameter+="&IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			strParameter+="&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			return strParameter;
		}

		//LoadTreeData
		private void LoadTreeData()
		{
			try
			{
				// Uses the same notification node as the notification list, so the tree highlights
				// the issue type's notifications.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Notification, Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), 
					GetIsTemplate(), Int32.Parse(UrlHelper.GetParameter("IssueTypeId")))); 
			}
			catch(ITAException ITAe)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAe.Message);				
			}
			catch(Exception e)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnNo_Click(object sender, System.EventArgs e)
		{
				// When the path equals this page's own path literally, Return goes to the receiver
				// manage page of NotificationId. Any other value goes to the notification list.
				// DeleteNotificationReceiver uses the same rule after a successful delete.
				if(UrlHelper.GetAbsoluteUrlWithoutParameter() == "ProjectManage/NotificationManage/NotificationReceiverDelete.aspx")
				{
					UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationReceiverManage.aspx?" + GetUrlParameter_withNotification());
				}
				else
				{
					UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
				}
		}
		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteNotificationReceiver();
		}

		#region Main Operation
		//Delete one notificationReceiver
		private void DeleteNotificationReceiver()
		{
			EnumFlag  enumReturnFlag = EnumFlag.Init;
			DbProvider dbPro=null;
			try
			{
				dbPro = new DbProvider();
				// The receiver is reloaded by id from the query string, not taken from MyInit, and
				// deleted on a fresh DbProvider.
				NotificationReceiver notificationReceiver = new NotificationReceiver(int.Parse(UrlHelper.GetParameter("NotificationReceiverId")), dbPro);
				notificationReceiver.Delete();	
				enumReturnFlag = EnumFlag.Success;
			}
			catch(ITAException ITAe)
			{	lblComfirm.Text = ERRORDELETEMESSAGEPREFIX + ITAe.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				enumReturnFlag = EnumFlag.ITAException;
				// A receiver already gone becomes NotExistException and leads to the Admin error
				// page. Other ITAExceptions stay on this page.
				if(ITAe.GetExceptionEnum() == EnumITAException.enumReceiverNotExist)
				{
					enumReturnFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception me)
			{	
				lblComfirm.Text = ERRORPREFIX + me.Message;
				enumReturnFlag = EnumFlag.SystemException;				
			}

			finally
			{
				// Close Transaction and Database connection.
				if (dbPro!=null)
				{
					dbPro.CloseConnection();
				}

				// Only a successful delete follows the same path comparison as btnNo_Click. The
				// failure branches below use fixed targets.
				if (enumReturnFlag == EnumFlag.Success)
				{
					if(UrlHelper.GetAbsoluteUrlWithoutParameter() == "ProjectManage/NotificationManage/NotificationReceiverDelete.aspx")
					{
						UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationReceiverManage.aspx?" + GetUrlParameter_withNotification());
					}
					else
					{
						UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType());
					}
				}
				else if (enumReturnFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, 
						"ProjectManage/NotificationManage/NotificationList.aspx?"+ GetUrlParameter_withIssueType());
				}
				else if(enumReturnFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
		}
		#endregion
	}
}
