/*
 * Lists the notifications of one issue type and links to the page for adding one. Each load first
 * checks that the IssueTypeId in the query string still exists. If it is missing, the user is sent
 * to an error page that returns to Admin.aspx. Otherwise the tree view is set to the issue type's
 * notification node and the grid is filled from NotificationPopulate. The check and the grid each
 * open and close their own DbProvider. Every failure only writes an encoded message to
 * lblErrMessage, except the missing issue type.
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
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for NotificationList.
	/// </summary>
	public class NotificationList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected Dynamsoft.ITA.Framework.ITAGrid grdNotification;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		/// <summary>
		/// Its posted text is read as the sort expression on every load. It is empty on the first
		/// request, and after a postback it holds whatever value the form sent.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected TreeView tvwProject;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
        private string ERRORPREFIX = "Error: ";

        //Get Is Template or not
        private bool GetIsTemplate()
        {
            // Exact, case-sensitive match, so only "True" selects template mode.
            if (UrlHelper.GetParameter("IsTemplate") == "True")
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
			lblPageTitle.Text =  HttpUtility.HtmlEncode("Notification Management");
			lblErrMessage.Text = "";            
            // Runs first so that a deleted issue type leads to the error page before the tree and
            // grid try to use its id.
            CheckIssueTypeIsExist();
			LoadTreeData();
			InitGrid();
		}

        //Check issue type is exist or not 
        private void CheckIssueTypeIsExist()
        {
            DbProvider dbPro = null;
            EnumFlag   enumReturnFlag = EnumFlag.Init;
            try
            {
                dbPro = new DbProvider();
                // Only the exceptions from this constructor matter here; the catch blocks decide
                // from the exception kind whether the page must leave.
                IssueType test = new IssueType(Int32.Parse(UrlHelper.GetParameter("IssueTypeId")), dbPro);
            }
            catch (ITAException ITAe)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAe.Message);
                // Other ITAExceptions and all general exceptions only set the message, and the
                // page goes on to build the tree and grid.
                if(ITAe.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
                {
                    enumReturnFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception e)
            {               
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);            
            }
            finally 
            {
                // Close Database connection.
                if (dbPro != null)
                {
                    dbPro.CloseConnection();
                }
                // The redirect is issued in finally, after the connection has been closed.
                if(enumReturnFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

		//InitGrid
		private void  InitGrid()
		{
			DbProvider dbPro=null;
			try
			{
				dbPro = new DbProvider();
				User currentUser = AccountController.GetCurrentUser();
				// The current user, issue type, project or template id and template flag are all
				// passed to NotificationPopulate. A non-numeric id in the query string fails in
				// Int32.Parse and ends in the general catch.
				NotificationPopulate notificationPop = new NotificationPopulate(currentUser, Int32.Parse(UrlHelper.GetParameter("IssueTypeId")), 
					Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), dbPro);
				// The grid source is rebuilt on every load, postbacks included, using the current
				// contents of txtSortExpression.
				grdNotification.Source = notificationPop.GetNotifications(txtSortExpression.Text);
			}
			catch(ITAException ITAe)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ITAe.Message);
			}
			catch(Exception e)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
			}
			finally
			{
				// Closes the connection whether the grid was filled or an exception was caught.
				if(dbPro !=null)
				{
					dbPro.CloseConnection();
				}
			}
		}

		//LoadTreeData
		private void LoadTreeData()
		{
			try
			{
				// The notification node type also takes the issue type id, so the tree can place
				// the issue type under its project or template.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Notification, 
					Int32.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), Int32.Parse(UrlHelper.GetParameter("IssueTypeId"))));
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Forwards IsTemplate, ProjectOrTemplateId and IssueTypeId unchanged so the add page
			// works on the same issue type.
			UrlHelper.Redirect("ProjectManage/NotificationManage/NotificationAdd.aspx?" + GetUrlParameter_withProjectAndIssueType());
			}

		//Get the url parameter with Project and IssueType
		private string GetUrlParameter_withProjectAndIssueType()
		{
			// The order is IsTemplate, ProjectOrTemplateId, IssueTypeId, e.g.
			// IsTemplate=False&ProjectOrTemplateId=3&IssueTypeId=9.
			string strParameter = "";
			strParameter+="IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			strParameter+="&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			strParameter+="&IssueTypeId=" + UrlHelper.GetParameter("IssueTypeId");
			return strParameter;
		}

        //Clear Error Information
        private void ClearErrorInformation()
        {
            lblErrMessage.Text ="";
        }
	}
}
