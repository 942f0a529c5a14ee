/*
 * Lets an administrator grant a user or group permissions on the project or template given by the
 * ProjectOrTemplateId and IsTemplate URL parameters. On the first request it fills two drop-downs
 * with the users and groups that hold no permission yet, picks a radio button, and binds the grid
 * of permission types. The navigation tree is set on every request. On save, the comma-separated
 * Key and checkBoxValue text boxes are read as parallel lists to build the checked permission
 * types, which are stored for the selected user or group. Each step opens its own DbProvider,
 * closes it in finally, and then redirects according to an EnumFlag outcome.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	public class PermissionAdd : Page
	{
		#region UI controls

		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.DropDownList ddlUser;
		protected System.Web.UI.WebControls.DropDownList ddlGroup;
		protected Dynamsoft.ITA.Framework.ITAGrid grdAddProjectPermission;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputRadioButton radUser;
		protected System.Web.UI.HtmlControls.HtmlInputRadioButton radGroup;
		protected TreeView tvwProject;

		#endregion

		#region Private fields

		private string ERRORADDMESSAGEPREFIX = "Error adding project permission: ";
		private string ERRORPREFIX = "Error: ";

		#endregion

		/// <summary>
		/// The comparison is case-insensitive, so "TRUE" and "true" both give true; any other value
		/// gives false.
		/// </summary>
		private bool GetIsTemplate()
		{
			if (UrlHelper.GetParameter("IsTemplate").ToLower() == "true")
				return true;
			else
				return false;
		}

		/// <summary>
		/// The tree is set on every request, postbacks included, but the drop-downs and grid are
		/// filled only on the first request. InitDropDownList clears the lists, so refilling them
		/// on a postback would drop the user's posted choice before btnSave_Click reads it.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			LoadTreeData();

			if (!Page.IsPostBack)
			{
				InitDropDownList();

				InitGrid();
			}
		}

		/// <summary>
		/// Builds the query string back to the permission list, e.g.
		/// IsTemplate=false&amp;ProjectOrTemplateId=7, passing both values through as read from the
		/// URL.
		/// </summary>
		private string GetUrlParameter_withProject()
		{
			string redirectPath = "";
			redirectPath += "IsTemplate=" + UrlHelper.GetParameter("IsTemplate");
			redirectPath += "&ProjectOrTemplateId=" + UrlHelper.GetParameter("ProjectOrTemplateId");
			return redirectPath;
		}

		private void LoadTreeData()
		{

			try
			{
				// int.Parse throws if ProjectOrTemplateId is missing or not a number; the catches
				// below only show the message, and the page goes on loading.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_SecurityManagement, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate()));
			}

			catch (ITAException ex)
			{
				lblErrMessage.Text =  HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch (Exception ex)
			{
				lblErrMessage.Text =  HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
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
			this.btnSave.Click += new EventHandler(btnSave_Click);
			this.btnCancel.Click += new EventHandler(btnCancel_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void InitDropDownList()
		{
			DbProvider oDbProvider = null;
			ArrayList aryUser = null;
			ArrayList aryGroup = null;
			ListItem oListItem;
			// Outcome read by the finally block. NotExistException and SystemException redirect,
			// while Success and a plain ITAException leave the page in place, the latter showing
			// its message.
			EnumFlag enumRedirectPages = EnumFlag.Init;

			try
			{
				//Get parameters
				oDbProvider = new DbProvider();

				//Get data
				ProjectPermissionPopulate oProjectPermissionPopulate = new ProjectPermissionPopulate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), oDbProvider);

				aryUser = oProjectPermissionPopulate.GetUserWithoutProjectPermission();
				aryGroup = oProjectPermissionPopulate.GetGroupWithoutProjectPermission();

				//Data bind
				ddlUser.Items.Clear();
				for (int i = 0; i < aryUser.Count; i++)
				{
					// Each entry is a string array: element 0 becomes the visible text and element
					// 1 the submitted value, which ProjectPermissionSave later reads as the id.
					string[] aryStrValueTemp = (string[])aryUser[i];
					oListItem = new ListItem(aryStrValueTemp[0], aryStrValueTemp[1]);
					ddlUser.Items.Add(oListItem);
				}

				ddlGroup.Items.Clear();
				for (int i = 0; i < aryGroup.Count; i++)
				{
					string[] aryStrValueTemp = (string[])aryGroup[i];
					oListItem = new ListItem(aryStrValueTemp[0], aryStrValueTemp[1]);
					ddlGroup.Items.Add(oListItem);
				}

				// The user radio is checked when any user is available, otherwise the group radio;
				// e.g. 0 users and 3 groups checks radGroup.
				if (aryUser.Count == 0)
				{
					radGroup.Checked = true;
				}
				else
				{
					radUser.Checked = true;
				}

				// With nothing to grant, both radios are cleared and Save is disabled and greyed,
				// so no save can be started from the button.
				if (aryUser.Count == 0 && aryGroup.Count == 0)
				{
					radUser.Checked = false;
					radGroup.Checked = false;
					btnSave.Enabled = false;
					btnSave.Attributes.Add("Style","color:gray");
				}

				enumRedirectPages = EnumFlag.Success;

			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectPages = EnumFlag.ITAException;

				if (ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumRedirectPages = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectPages = EnumFlag.SystemException;
			}
			finally
			{
				// Close database connection
				if (oDbProvider != null)
					oDbProvider.CloseConnection();

				// Redirects run only after the connection is closed. A missing project or template
				// sends the user to Admin.aspx; any non-ITA exception returns to the project list
				// with the same IsTemplate value.
				if (enumRedirectPages == EnumFlag.NotExistException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if (enumRedirectPages == EnumFlag.SystemException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/ProjectList.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));
				}
			}
		}

		private void InitGrid()
		{
			DbProvider oDbProvider = null;

			try
			{
				//Get parameter
				oDbProvider = new DbProvider();

				//Get data
				ProjectPermissionEnumPopulate oProjectPermissionEnumPopulate = new ProjectPermissionEnumPopulate(oDbProvider);

				//Data bind
				grdAddProjectPermission.Source = oProjectPermissionEnumPopulate.GetEnumProjectPermissions();
				
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			finally
			{
				// Close database connection
				if (oDbProvider != null)
					oDbProvider.CloseConnection();
			}
		}

		private void btnSave_Click(object sender, EventArgs e)
		{
			// The list starts empty, so if either hidden text box is empty the permission is saved
			// with no permission types.
			EnumProjectPermissionTypeArray aryProjectPermissionTypeList = new EnumProjectPermissionTypeArray();
			if (Key.Text != "" && checkBoxValue.Text != "")
			{
				// Key and checkBoxValue are parallel comma-separated lists. The i-th key is an
				// EnumProjectPermissionType number, and the i-th check entry is a '|'-separated
				// pair whose second part tells whether it is checked. E.g. Key "1,2" with
				// checkBoxValue "x|true,x|False" adds only type 1. A malformed entry throws here,
				// outside ProjectPermissionSave's handlers.
				String[] arrKeyValue = Key.Text.Split(',');
				String[] arrISCheckedValue = checkBoxValue.Text.Split(',');
				EnumProjectPermissionType enumProjectPermissionTypeValue;
				for (int i=0; i<arrKeyValue.Length; i++)
				{
					enumProjectPermissionTypeValue = (EnumProjectPermissionType)int.Parse(arrKeyValue[i]) ;
					if (arrISCheckedValue[i].Split('|')[1].ToLower() == "true")
					{
						aryProjectPermissionTypeList.Add(enumProjectPermissionTypeValue);
					}
				}
			}
			ProjectPermissionSave(aryProjectPermissionTypeList);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
		}

		/// <summary>
		/// Saves the permission for the chosen user or group. In finally it redirects to the
		/// permission list on success, to an error page on a system or not-exist error, and
		/// otherwise stays on the page and rebinds the grid.
		/// </summary>
		private void ProjectPermissionSave(EnumProjectPermissionTypeArray aryProjectPermissionTypeList)
		{
			DbProvider oDbProvider = null;
			EnumFlag enumRedirectPages = EnumFlag.Init;
			bool isUser;
			string strUserOrGroupId = "";

			try
			{
				oDbProvider = new DbProvider();

				// The checked radio decides which drop-down supplies the id. An empty drop-down
				// leaves the id empty, which ValidateUserOrGroup turns into an ITAException.
				if (radUser.Checked)
				{
					isUser = true;
					if (ddlUser.Items.Count != 0)
						strUserOrGroupId = ddlUser.SelectedItem.Value;
				}
				else
				{
					isUser = false;
					if (ddlGroup.Items.Count != 0)
						strUserOrGroupId = ddlGroup.SelectedItem.Value;
				}

				ValidateUserOrGroup(isUser, strUserOrGroupId);

				// A value that is not an integer throws a non-ITA exception here, which takes the
				// SystemException path to the error page.
				int iUserOrGroupId = Convert.ToInt32(strUserOrGroupId);

				ProjectPermissions oProjectPermissions = new ProjectPermissions(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), oDbProvider);

				oProjectPermissions.AddProjectPermission(isUser, iUserOrGroupId, aryProjectPermissionTypeList);

				enumRedirectPages = EnumFlag.Success;

			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORADDMESSAGEPREFIX + ex.Message);
				enumRedirectPages = EnumFlag.ITAException;

				if (ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumRedirectPages = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectPages = EnumFlag.SystemException;
			}
			finally
			{
				// Close database connection
				if (oDbProvider != null)
				{
					oDbProvider.CloseConnection();
				}

				if (enumRedirectPages == EnumFlag.Success)
				{
					Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
				else if (enumRedirectPages == EnumFlag.SystemException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/Security/PermissionList.aspx?" + GetUrlParameter_withProject());
				}
				else if (enumRedirectPages == EnumFlag.NotExistException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else
				{
					// Reached for an ITAException other than the not-exist ones. The page is shown
					// again with the error, and the grid source is reloaded before it renders.
					InitGrid();
				}
			}
		}

		/// <summary>
		/// Throws the user or group not-exist exception when the id is null or empty, so the
		/// caller's ITAException handler reports it and keeps the page.
		/// </summary>
		private void ValidateUserOrGroup(bool isUser, string strUserOrGroupId)
		{
			if (isUser)
			{
				if (strUserOrGroupId == null || strUserOrGroupId == "")
				{
					throw new ITAException(EnumITAException.enumProjectPermissionUserNotExist);
				}
			}
			else
			{
				if (strUserOrGroupId == null || strUserOrGroupId == "")
				{
					throw new ITAException(EnumITAException.enumProjectPermissionGroupNotExist);
				}
			}
		}
	}
}
