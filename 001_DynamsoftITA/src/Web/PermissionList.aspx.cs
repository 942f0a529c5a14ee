/*
 * Shows the permission grid for one project or project template, whose id and template flag come
 * from the ProjectOrTemplateId and IsTemplate query parameters. On every request, postbacks
 * included, Page_Load points the navigation tree at the security-management node and then fills
 * the grid. The grid data comes from a ProjectPermissionPopulate backed by a DbProvider, which is
 * closed afterwards. Errors are HTML-encoded into lblErrMessage, and the add button forwards both
 * query parameters to the permission add page.
 */
using System;
using System.Web;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// PermissionList 的摘要说明。
	/// </summary>
	public class PermissionList : System.Web.UI.Page
	{
		private string ERRORPREFIX = "Error: ";
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.LinkButton btnProjectPermissionAdd;
		protected Dynamsoft.ITA.Framework.ITAGrid grdProjectPermission;
		protected System.Web.UI.WebControls.TextBox Key;
		protected TreeView tvwProject;

		/// <summary>
		/// Matches "true" without regard to case, so "True" gives true while "1", "yes" or an empty
		/// value give false.
		/// </summary>
		private bool GetIsTemplate()
		{
			if(UrlHelper.GetParameter("IsTemplate").ToLower()=="true")
			{
				return true;
			}
			return false;
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			LoadTreeData();
			InitGrid();
		}

		/// <summary>
		/// Rebuilds the query string from the raw parameter values; for example, IsTemplate=true
		/// and ProjectOrTemplateId=5 give "IsTemplate=true&amp;ProjectOrTemplateId=5".
		/// </summary>
		private string GetUrlParameter_withProject()
		{
			string str;
			str  = "IsTemplate="+UrlHelper.GetParameter("IsTemplate");
			str += "&ProjectOrTemplateId="+UrlHelper.GetParameter("ProjectOrTemplateId");			
			return str;
		}

		private void LoadTreeData()
		{
			try
			{
				// A missing or non-numeric id makes int.Parse throw; the error is only shown, and
				// Page_Load still goes on to InitGrid.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_SecurityManagement,int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),GetIsTemplate()));
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}		
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
            this.btnProjectPermissionAdd.Click += new System.EventHandler(this.btnProjectPermissionAdd_Click);
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void InitGrid()
		{
			DbProvider objDbProvider = null;
			// The finally block redirects only on SystemException and NotExistException; Success
			// or any other ITAException leaves the page displayed with its message.
			EnumFlag iFlag = EnumFlag.Init;
			try
			{
				objDbProvider = new DbProvider();
				ProjectPermissionPopulate objProjectPermissionPopulate = new ProjectPermissionPopulate(int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")),GetIsTemplate(),objDbProvider);
				grdProjectPermission.Source = objProjectPermissionPopulate.GetProjectPermissions();
				iFlag = EnumFlag.Success;
			}
			catch (ITAException ite)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ite.Message);
				iFlag = EnumFlag.ITAException;
				// A missing project or template becomes NotExistException, which redirects to
				// Admin.aspx instead of the project list.
				if (ite.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ite.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null)
				{
					// Runs before any redirect, whether or not population failed, so the
					// connection is released whenever it was created.
					objDbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.SystemException)
				{
					// A non-numeric ProjectOrTemplateId ends up here, because int.Parse raises
					// FormatException, not ITAException; the return link keeps the IsTemplate
					// value.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/ProjectList.aspx?IsTemplate="+UrlHelper.GetParameter("IsTemplate"));
				}
				else if (iFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
			}
		}

		private void btnProjectPermissionAdd_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/Security/PermissionAdd.aspx?"+GetUrlParameter_withProject());		
		}
	}
}
