/*
 * Shows the current user's projects, or project templates when the IsTemplate URL parameter is
 * exactly "True". The Add button is shown only to users who hold the matching global management
 * permission. The grid is rebuilt on every request, sorted by the expression in txtSortExpression,
 * using one DbProvider that is closed in finally.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	public class ProjectList : Page
	{
		#region UI controls

		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.LinkButton btnAdd;
		protected Dynamsoft.ITA.Framework.ITAGrid grdProjectOrTemplate;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.Label lblPageTitle;

		#endregion

		#region Private fields

		private string ERRORPREFIX = "Error: ";

		#endregion

		#region Get URL parameters

		private bool GetIsTemplate()
		{
			// The comparison is case-sensitive, so "true" or "TRUE" selects the project list, not
			// the template list.
			if (UrlHelper.GetParameter("IsTemplate") == "True")
				return true;
			else
				return false;
		}

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Clears any earlier message, because InitGrid runs on every request, postbacks
			// included, and sets the message again only when an error occurs.
			lblErrMessage.Text = "";

			InitGrid();
		}

		private void InitGrid()
		{
			DbProvider oDbProvider = null;

			try
			{
				//Get parameter
				oDbProvider = new DbProvider();

				//Check permission
				bool hasPermission = false;
				Business.User user;
				// CheckGlobalPermission signals a missing permission by throwing, so hasPermission
				// is set only when it returns. Every exception in this block, including one from
				// loading the user, is swallowed and only hides the Add button.
				try
				{
					user = new User(AccountController.GetCurrentUser().GetUserId(), oDbProvider);
					if (GetIsTemplate())
					{
						user.CheckGlobalPermission(Dynamsoft.ITA.Framework.EnumGlobalPermissionType.enumProjectTemplatesManagement);
						hasPermission = true;
					}
					else
					{
						user.CheckGlobalPermission(Dynamsoft.ITA.Framework.EnumGlobalPermissionType.enumProjectsManagement);
						hasPermission = true;
					}
				}
				catch
				{}

				if (!hasPermission)
				{
					btnAdd.Visible = false;
				}

				//Get data
				Dynamsoft.ITA.Business.User oUser = AccountController.GetCurrentUser();

				ProjectOrTemplatePopulate oProjectOrTemplatePopulate = new ProjectOrTemplatePopulate(oUser, oDbProvider);

				if (GetIsTemplate())
				{
					lblPageTitle.Text = HttpUtility.HtmlEncode("Project Template List");
					// The sort expression comes from the hidden text box, so a posted sort choice
					// is applied when the grid is rebuilt.
					grdProjectOrTemplate.Source = oProjectOrTemplatePopulate.GetProjectTemplates(txtSortExpression.Text);
				}
				else
				{
					lblPageTitle.Text = HttpUtility.HtmlEncode("Project List");
					grdProjectOrTemplate.Source = oProjectOrTemplatePopulate.GetProjects(txtSortExpression.Text);
				}			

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
				{
					oDbProvider.CloseConnection();
				}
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
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnAdd_Click(object sender, EventArgs e)
		{
			// Passes IsTemplate through unchanged, so the add page works on the same kind of item
			// this list shows.
			Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/ProjectAdd.aspx?IsTemplate=" + UrlHelper.GetParameter("IsTemplate"));
		}
	}
}
