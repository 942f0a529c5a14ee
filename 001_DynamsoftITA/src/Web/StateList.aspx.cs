/*
 * Lists the workflow states of one issue type in a grid and lets the user add a new state. Every
 * request, postbacks included, runs Initialize. In Initialize, GetParameter loads the issue type
 * to fill m_iProjectOrTemplateId and m_isTemplate, LoadTreeData uses those fields to position the
 * tree, and InitGrid fills the grid. A click on btnState is handled after Load, so it adds the
 * state and then rebuilds the grid to include it. Each database step opens its own DbProvider and
 * closes it in a finally block before any error redirect.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	public class StateList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.TextBox txtValue;

		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		/// <summary>
		/// Sort expression passed to GetStates each time the grid is filled.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;




		protected System.Web.UI.HtmlControls.HtmlTableRow tdValue;
		protected Dynamsoft.ITA.Framework.ITAGrid grdState;

		/// <summary>
		/// Set by GetParameter; stays 0 if the issue type could not be loaded.
		/// </summary>
		private int m_iProjectOrTemplateId;
		protected System.Web.UI.WebControls.LinkButton btnState;
		protected TreeView tvwProject;
		/// <summary>
		/// Used only for business errors raised while adding a state; other errors use ERRORPREFIX.
		/// </summary>
		private string ERRORMESSAGEPREFIX = "Error adding state: ";
		//Error Message located at the top of page.
		private string ERRORPREFIX = "Error: ";
		/// <summary>
		/// Keeps its default of true when GetParameter fails before setting it.
		/// </summary>
		private bool m_isTemplate = true;
		private void Page_Load(object sender, System.EventArgs e)
		{

			Initialize();
		}

		/// <summary>
		///  Initialize the page.
		/// </summary>
		private void Initialize()
		{
			lblPageTitle.Text = "State List";
			ClearErrorInformation();
			// Must run before LoadTreeData, which reads the two fields set here.
			GetParameter();
			LoadTreeData();
			InitGrid();
		}
		/// <summary>
		/// Init Grid control
		/// </summary>
		private void InitGrid()
		{
			EnumFlag iFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				User currentUser = AccountController.GetCurrentUser();
				StatePopulate statesPopulate = new StatePopulate(currentUser, GetIssueTypeId(), dbProvider);
				// The sort expression is read from the page text box on every rebuild, including
				// the one after a new state is added.
				grdState.Source = statesPopulate.GetStates(txtSortExpression.Text);
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				// These not-exist codes lead to Admin.aspx, while any other ITAException only
				// shows its message and leaves the grid unfilled.
				if (ex.GetExceptionEnum() == EnumITAException.enumStateNotExist || ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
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
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if (iFlag == EnumFlag.SystemException)
				{
					// Other failures return to the workflow page of the issue type, passing only
					// IssueTypeId.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/Workflow.aspx?IssueTypeId=" + GetIssueTypeId());
				}
			}
		}

		private void ClearErrorInformation()
		{
			// Cleared at the start of each load and again before adding a state, so only errors
			// from the current action are shown.
			lblErrMessage.Text = "";
		}

		/// <summary>
		/// LoadTreeData
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_States, m_iProjectOrTemplateId, m_isTemplate, GetIssueTypeId()));
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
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
			this.btnState.Click += new System.EventHandler(this.btnState_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Get the IssueType id
		/// </summary>
		/// <returns>return the issuetype id</returns>
		private int GetIssueTypeId()
		{
			// Returned unchanged when the parameter is missing, empty or not a valid Int32: "12"
			// gives 12, while "abc" or "99999999999" give 0.
			int intIssueTypeId = 0;
			//check the param
			if (UrlHelper.GetParameter("IssueTypeId") != null && UrlHelper.GetParameter("IssueTypeId") != "")
			{
				try
				{
					intIssueTypeId = Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
				}
				catch (Exception)
				{
				}
			}
			return intIssueTypeId;

		}
		/// <summary>
		/// add state from UI to datebase
		/// </summary>
		private void AddState()
		{
			DbProvider dbProvider = null;
			EnumFlag iFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
				WorkflowStates wss = new WorkflowStates(GetIssueTypeId(), dbProvider);
				// The name is trimmed before it is passed on, so "  Open " is added as "Open".
				wss.AddWorkflowState(txtValue.Text.Trim());
				// Cleared only on success, so a rejected name stays in the box for correction.
				txtValue.Text = "";
				iFlag = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				// Business rule failures keep the user on the page with the message, and no
				// redirect follows.
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORMESSAGEPREFIX + ex.Message);
				iFlag = EnumFlag.ITAException;
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.SystemException)
				{
					// No return URL is given here, unlike the other redirects on this page.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
				else if (iFlag == EnumFlag.Success)
				{
					// The tree is rebound so that the new state appears in it during the same
					// request.
					tvwProject.ReBind();
				}
			}

		}

		/// <summary>
		/// Runs after Page_Load has already filled the grid, so InitGrid is called again to show
		/// the added state.
		/// </summary>
		private void btnState_Click(object sender, System.EventArgs e)
		{
			ClearErrorInformation();
			AddState();
			InitGrid();
		}
		private void GetParameter()
		{
			EnumFlag iFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				IssueType issueType = new IssueType(GetIssueTypeId(), dbProvider);
				m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
				m_isTemplate = issueType.GetIsProjectTemplate();
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				// Uses the same not-exist codes as InitGrid except enumStateNotExist; any other
				// ITAException leaves both fields at their defaults, and the page goes on.
				if (ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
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
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
				else if (iFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/Workflow.aspx?IssueTypeId=" + GetIssueTypeId());
				}
			}
		}
	}
}
