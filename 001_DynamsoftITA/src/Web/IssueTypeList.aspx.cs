/*
 * Code-behind for a page that lists the issue types of one project or project template. The page
 * is chosen by the IsTemplate and ProjectOrTemplateId URL parameters. On every request, including
 * postbacks, it sets up the project tree view and fills the grid from IssueTypePopulate for the
 * current user, sorted by the expression held in txtSortExpression. The Add button redirects to
 * the add page and passes the same two parameters. Errors are HTML-encoded into lblErrMessage
 * instead of being thrown.
 */
namespace Dynamsoft.ITA.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Dynamsoft.ITA.Business;
	using Dynamsoft.ITA.UISupport;
	using Dynamsoft.ITA.Framework;
	/// <summary>
	///		Summary description for IssueTypeList.
	/// </summary>
	public class IssueTypeList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected Dynamsoft.ITA.Framework.ITAGrid grdIssueType;
		protected System.Web.UI.WebControls.TextBox Key;
		#region the private methods


		private String ERRORPREFIX = "Error: ";
		/// <summary>
		/// Only the exact text "True" counts as a template; any other value, or a missing one,
		/// means a project.
		/// </summary>
		private bool GetIsTemplate()
		{
			if(UrlHelper.GetParameter("IsTemplate")=="True")
				return true;
			else return false;
		}
		/// <summary>
		/// The grid is rebuilt on every load, so sorting and paging postbacks take effect through
		/// txtSortExpression.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			LoadTreeData();

			lblPageTitle.Text = HttpUtility.HtmlEncode("Issue Type List");
			lblErrMessage.Text = "";

			InitGrid();
		}
		protected TreeView tvwProject;
		private void InitGrid()
		{
			DbProvider objDbProvider=null;
			try
			{
				objDbProvider=new DbProvider();
				User objUser=(User)AccountController.GetCurrentUser();
				// A missing or non-numeric ProjectOrTemplateId makes int.Parse throw; the general
				// catch below reports it.
				IssueTypePopulate objIssueTypePopulate=new IssueTypePopulate(objUser, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), objDbProvider);
				grdIssueType.Source = objIssueTypePopulate.GetIssueTypes(txtSortExpression.Text);
			}
			catch(ITAException err)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + err.Message);  
			}
			catch(Exception err)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + err.Message);  
			}
			finally
			{
				if(objDbProvider!=null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}

		/// <summary>
		/// For example, IsTemplate=True and ProjectOrTemplateId=5 give
		/// "IsTemplate=True&amp;ProjectOrTemplateId=5".
		/// </summary>
		private string GetUrlParameter_withProject()
		{
			string strUrlInfo="";
			strUrlInfo=strUrlInfo+"IsTemplate="+UrlHelper.GetParameter("IsTemplate");
			strUrlInfo=strUrlInfo+"&ProjectOrTemplateId="+UrlHelper.GetParameter("ProjectOrTemplateId");
			return strUrlInfo;
		}
		#endregion
		#region LoadTreeData

		private void LoadTreeData()
		{
			try
			{

				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypesManagement, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate()));					
			}
			catch(ITAException err)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX +err.Message);
			}
			catch(Exception err)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX +err.Message);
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

		/// <summary>
		/// The add page gets the same project or template context through the query string.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/IssueTypeManage/IssueTypeAdd.aspx?"+GetUrlParameter_withProject());
		}
	}
}
