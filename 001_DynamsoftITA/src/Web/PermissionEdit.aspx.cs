/*
 * Shows, and saves, the set of permission types that one project permission grants to a user or
 * group. Page_Load runs on every request, postbacks included. It draws the tree, titles the page
 * with the user or group name, and binds the grid to the permission's current settings, all keyed
 * by the ProjectPermissionId query parameter. On Save, btnSave_Click turns two comma-separated
 * text box values into a list of EnumProjectPermissionType, and ProjectPermissionSave stores it
 * and returns to the permission list. Each database step uses its own DbProvider, closes it in
 * finally, and maps the caught exception to an EnumFlag that picks a redirect or leaves the error
 * on the page.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// Summary description for PermissionEdit.
    /// </summary>
	public class PermissionEdit : System.Web.UI.Page
	{
		/// <summary>
		/// Used only for business errors raised while saving; errors while loading use ERRORPREFIX.
		/// </summary>
		private string ERROREDITMESSAGEPREFIX = "Error editing project permission: ";
		private string ERRORPREFIX = "Error: ";
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected Dynamsoft.ITA.Framework.ITAGrid grdEditProjectPermission;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		/// <summary>
		/// Read by btnSave_Click together with Key: entry i here holds the checkbox state for the
		/// permission type id at position i in Key.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected TreeView tvwProject;

        ///////////////////////////////////////////////////////////////////////
        // Method:	GetIsTemplate
        // Input:   none
        // Output:  Bool	true or false
        private bool GetIsTemplate()
        {
            // Case-insensitive: "True" or "TRUE" gives true, and anything else, including an empty
            // value, gives false.
            if (UrlHelper.GetParameter("IsTemplate").ToLower() == "true")
            {
                return true;
            }
            return false;
        }
        ///////////////////////////////////////////////////////////////////////
		private void Page_Load(object sender, System.EventArgs e)
		{       
			// Each step reports its own errors; InitLable and InitGrid may redirect away, while a
			// tree failure only sets lblErrMessage and lets the later steps run.
			LoadTreeData();
			InitLable();
			// Because Load runs before postback events, on a Save postback the grid is rebound
			// from the stored permission first; the save itself reads Key and checkBoxValue, not
			// the grid.
			InitGrid();
		}
		
        ///////////////////////////////////////////////////////////////////////
        // Method:	GetUrlParameter_withProject
        // Input:   none
        // Output:  String
        private string GetUrlParameter_withProject()
        {
            // Produces the list page's query; for example,
            // "IsTemplate=false&ProjectOrTemplateId=12" when the current query has those values.
            string strParameter = "";
            strParameter += "IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
            strParameter += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
            return strParameter;
        }
        ///////////////////////////////////////////////////////////////////////
        // Method:	LoadTreeData
        // Input:   none
        // Output:  void
        private void LoadTreeData()
        {
            try
            {
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_SecurityManagement, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), this.GetIsTemplate()));
            }
            catch (ITAException ex)
            {
                // Errors are shown but not rethrown, so the title and grid still load.
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            catch (System.Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
        }
        ///////////////////////////////////////////////////////////////////////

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
			this.btnSave.Click += new EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void InitLable()
		{    
			DbProvider dbProvider = null;
			bool bIsUser ;
			int iUserOrGroupId;
			string sName;
			EnumFlag currentFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
				//get permisson
				ProjectPermission permission = new ProjectPermission(int.Parse(UrlHelper.GetParameter("ProjectPermissionId")), dbProvider);
				// This flag decides what the next line's id means: a user id when true, a group id
				// otherwise.
				bIsUser = permission.GetIsUser();
				iUserOrGroupId = permission.GetUserOrGroupId();

				if(bIsUser == true)
				{
					User user = new User(iUserOrGroupId,dbProvider);
					sName = user.GetUserName();  
					lblPageTitle.Text = HttpUtility.HtmlEncode("Set Permissions for User \"" + sName + "\"");                  
				}
				else
				{
					Group group = new Group(iUserOrGroupId,dbProvider);
					sName = group.GetName();
					// The Administrators group's permissions cannot be edited; the exception
					// thrown here is mapped to SystemException below and leads back to the list's
					// error page.
					if(sName == "Administrators")
					{   //exception
						throw new ITAException(EnumITAException.enumProjectPermissionSetAdministrators);
					}
					lblPageTitle.Text = HttpUtility.HtmlEncode("Set Permissions for Group \"" + sName + "\"");
				}

				currentFlag = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				// An unlisted business error leaves flag ITAException: the message stays in
				// lblErrMessage, no redirect happens, and Page_Load goes on to InitGrid.
				currentFlag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					currentFlag = EnumFlag.NotExistException;
				}
				else if(ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionAssignmentNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectPermissionSetAdministrators)
				{
					currentFlag = EnumFlag.SystemException;
				}
			}
			catch(System.Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				currentFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					// Closed before redirecting, so no path leaves the connection open.
					dbProvider.CloseConnection();
				}

				if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
				else if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
			}  
		}

		private void InitGrid()
		{
            DbProvider dbProvider = null;
			EnumFlag currentFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
				ProjectPermissionEnumPopulate populate = new ProjectPermissionEnumPopulate(dbProvider); 
				//set datagrid source				
				grdEditProjectPermission.Source = populate.GetEnumProjectPermissions(int.Parse(UrlHelper.GetParameter("ProjectPermissionId")));
				currentFlag = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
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
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				currentFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}

				if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
				else if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			EnumProjectPermissionTypeArray permissionTypeList = new EnumProjectPermissionTypeArray();

            // If either text box is empty, nothing is parsed and an empty list is passed to the
            // save.
            if (Key.Text != "" && checkBoxValue.Text != "")
			{
				// Both values are split into parallel arrays by position; for example, Key "3,5"
				// with checkBoxValue "a|true,b|false" yields a list holding only permission type
				// 3.
				string[] enumFeatureIdList = Key.Text.Split(',');
				string[] valueList = checkBoxValue.Text.Split(',');
                int index =0 ;

				for(index = 0;index< enumFeatureIdList.Length;index++)
				{
                    // Requires checkBoxValue to have at least as many entries as Key, and each
                    // entry to contain '|'; otherwise the indexing throws, and this handler has no
                    // try around it.
                    string[] tempStrArray = (valueList[index]).Split('|');
					// int.Parse throws on a non-numeric id, again outside any try in this handler.
					EnumProjectPermissionType permission = (EnumProjectPermissionType)int.Parse(enumFeatureIdList[index]);
					// Only the text after the first '|' is tested, case-insensitively, against
					// "true"; entries with any other value are skipped and so are not granted.
					if (tempStrArray[1].ToLower() == "true" )
					{
					    permissionTypeList.Add(permission);
				    }
				}
			}

			ProjectPermissionSave(permissionTypeList);
		}

		private void ProjectPermissionSave(EnumProjectPermissionTypeArray aryProjectPermissionTypeList)
		{
			DbProvider dbProvider = null;
			EnumFlag currentFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
				ProjectPermission projectPermission = new ProjectPermission(int.Parse(UrlHelper.GetParameter("ProjectPermissionId")), dbProvider);
				// The whole selected set goes to the permission in one call.
				projectPermission.SetProjectPermissionInfo(aryProjectPermissionTypeList);
				currentFlag = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERROREDITMESSAGEPREFIX + ex.Message);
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
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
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
					// On success the user returns to the permission list for the same project or
					// template.
					UrlHelper.Redirect("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
				else if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
				else if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
				else
				{
					// Reached only for an unmapped business error: the grid is rebound so the page
					// can render again beside the error message, and InitGrid may itself redirect
					// if loading fails.
					InitGrid();
				}
			}
		}


		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Leaves without saving anything.
			UrlHelper.Redirect("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
		}
	}
}
