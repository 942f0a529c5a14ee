/*
 * Asks the user to confirm deleting one project permission, and deletes it when the user accepts.
 * Every request runs Page_Load first, including the postback from the Yes button. Page_Load draws
 * the project tree and loads the permission named by the ProjectPermissionId query parameter to
 * build the confirmation text; the click handlers run after it. Each database step opens its own
 * DbProvider, closes it in a finally block, and maps the caught exception to an EnumFlag. That
 * flag decides whether to redirect to Admin.aspx, go to the permission list's error page, or stay
 * here showing the error.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Summary description for PermissionDelete.
    /// </summary>
	public class PermissionDelete : System.Web.UI.Page
	{
		/// <summary>
		/// Prepended only to business errors raised by the delete itself; errors while loading the
		/// confirmation use ERRORPREFIX instead.
		/// </summary>
		private string ERRORDELETEMESSAGEPREFIX = "Error deleting project permission: ";
		private string ERRORPREFIX = "Error: ";

		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected TreeView tvwProject;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
        ///////////////////////////////////////////////////////////////////////
        // Method:	GetIsTemplate
        // Input:   none
        // Output:  Bool	true or false
        private bool GetIsTemplate()
        {
            // The comparison is case-insensitive, so "True" and "TRUE" give true, and any other
            // value, including an empty one, gives false.
            if (UrlHelper.GetParameter("IsTemplate").ToLower() == "true")
            {
                return true;
            }
            return false;
        }
        ///////////////////////////////////////////////////////////////////////
		private void Page_Load(object sender, System.EventArgs e)
		{     
			// Runs outside the try below and catches its own errors into lblErrMessage, so a tree
			// failure does not stop the confirmation text from loading.
			LoadTreeData();          
			DbProvider dbProvider = null;
			EnumFlag currentFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
				//get permission
                ProjectPermission permission = new ProjectPermission(int.Parse(UrlHelper.GetParameter("ProjectPermissionId")), dbProvider);
                //test exist
                int iId;
                // Reading the id forces a lookup of the permission; if it is missing, the business
                // layer's exception lands in the catch below.
                iId = permission.GetUserOrGroupId();	//test id exist
                if (permission.GetIsUser() == true)
                {
                    User user = new User(iId, dbProvider);

                    lblComfirm.Text = HttpUtility.HtmlEncode("Delete the user \"" + user.GetUserName() + "\" from project permission?");
                }
                else
                {
                    Group group = new Group(iId, dbProvider);
                    // The Administrators group cannot be removed from a project permission; the
                    // exception thrown here is mapped to SystemException below, which sends the
                    // user back to the permission list with the message.
                    if (group.GetName() == "Administrators")
                    {   //exception
                        throw new ITAException(EnumITAException.enumProjectPermissionDeleteAdministrators);
                    }
                    lblComfirm.Text = HttpUtility.HtmlEncode("Delete the group \"" + group.GetName() + "\" from project permission?");
                }
				// Success triggers no redirect in the finally block, so the page renders the
				// confirmation with its Yes and No buttons.
				currentFlag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
                lblComfirm.CssClass = "fontred14B";
				// An ITAException not remapped below keeps flag ITAException and turns this page
				// into an error screen: Yes is hidden and No becomes a way back to the list.
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry"; 
				imgIcon.Src = "../../images/errorIcon.gif";

				currentFlag = EnumFlag.ITAException;

				// A missing project or template means the list page cannot be shown either, so
				// these cases go to the error page with Admin.aspx as the return target.
				if(ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					currentFlag = EnumFlag.NotExistException;
				}
                else if (ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionAssignmentNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionDeleteAdministrators)
                {
					currentFlag = EnumFlag.SystemException;
				}
			}
			catch(System.Exception ex)
			{
				// Other failures, such as int.Parse rejecting a non-numeric ProjectPermissionId,
				// go to the list's error page carrying this text.
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				currentFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					// Closed before any redirect, so every path releases the connection.
					dbProvider.CloseConnection();
				}

				if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
				}
				else if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
			}   
		}

        ///////////////////////////////////////////////////////////////////////
        // Method:	GetUrlParameter_withProject
        // Input:   none
        // Output:  String
        private string GetUrlParameter_withProject()
        {
            // Rebuilds the list page's query from the current one; for IsTemplate=true and
            // ProjectOrTemplateId=7 the result is "IsTemplate=true&ProjectOrTemplateId=7".
            string strParameter = "";
            strParameter += "IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
            strParameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
            return strParameter;
        }
        ///////////////////////////////////////////////////////////////////////

        ///////////////////////////////////////////////////////////////////////
        // Method:	LoadTreeData
        // Input:   none
        // Output:  void
        private void LoadTreeData()
        {
            try
            {
                // The tree is set to the security-management node of the project or template given
                // in the query string.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_SecurityManagement, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), this.GetIsTemplate()));
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = "Error: " + ex.Message;
            }
            catch (System.Exception ex)
            {
                lblErrMessage.Text = ex.Message;
            }
        }
        ///////////////////////////////////////////////////////////////////////

		override protected void OnInit(EventArgs e)
		{
			// 
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so that the Load and click handlers are
			// attached before the page raises those events.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnYes.Click += new EventHandler(this.btnYes_Click);
			this.btnNo.Click += new EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteProjectPermission();
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			// Leaves without touching the database; after a load error this button is labelled
			// "Return".
			UrlHelper.Redirect("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
		}

		private void DeleteProjectPermission()
		{       
			DbProvider dbProvider = null;
			EnumFlag currentFlag = EnumFlag.Init;
			try
			{    
				dbProvider = new DbProvider();
				ProjectPermission permission = new ProjectPermission(int.Parse(UrlHelper.GetParameter("ProjectPermissionId")), dbProvider);
				// Page_Load's permission object is local to that method, so the permission is
				// loaded again here from the same query parameter before deleting.
				permission.Delete();

				currentFlag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				lblComfirm.Text = HttpUtility.HtmlEncode(ERRORDELETEMESSAGEPREFIX + ex.Message);
                lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry"; 
				imgIcon.Src = "../../images/errorIcon.gif";
				currentFlag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					currentFlag = EnumFlag.NotExistException;
				}
				else if(ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionAssignmentNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionNotExist)
				{
					currentFlag = EnumFlag.SystemException;
				}
			}
			catch(System.Exception ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				currentFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				if(currentFlag == EnumFlag.Success)
				{        
					// On success the user returns straight to the permission list for the same
					// project or template.
					UrlHelper.Redirect("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
				else if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
				}
				else if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
			}  
		}
	}
}
