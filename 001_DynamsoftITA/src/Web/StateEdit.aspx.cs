/*
 * Edits the name of the workflow state given by the StateId URL parameter. Every request clears
 * the error label, then GetParameter looks up the state's issue type and, through it, the project
 * or template id and template flag. The tree and all return links depend on those values, so
 * GetParameter must run before LoadTreeData and the redirects. On the first request the current
 * name fills the text box; Save writes the trimmed text back and returns to the state list for the
 * same issue type. Each database step opens its own DbProvider and closes it in finally before any
 * redirect.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	public class StateEdit : Page
	{
		#region UI controls

		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.LinkButton btnCancel;
		protected System.Web.UI.HtmlControls.HtmlInputText txtState;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected TreeView tvwProject;

		#endregion

		#region Variables

		private string ERRORMESSAGEPREFIX = "Error editing state ";
		private string ERRORPREFIX = "Error: ";

		private bool m_isTemplate = true;
		/// <summary>
		/// Set from the state in GetParameter and used in every link back to the state list. If the
		/// lookup throws first it stays 0, giving e.g. IssueTypeId=0 in the return link.
		/// </summary>
		private int m_iIssueTypeId;
		private int m_iProjectOrTemplateId;

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}

		private void Initialize()
		{
			// Operation in page_load
			lblPageTitle.Text = "Edit State";

			ClearErrorInformation();

			GetParameter();
			LoadTreeData();

			// The name is loaded only on the first request, so a posted edit in txtState is not
			// overwritten before btnSave_Click reads it.
			if(!IsPostBack)
			{
				InitialValue();
			}
		}

		private void InitialValue()
		{
			EnumFlag enumRedirectStates = EnumFlag.Init;
			DbProvider oDbProvider = null;

			string strStateName = "";

			try
			{
				oDbProvider = new DbProvider();

				WorkflowState oWorkflowState = new WorkflowState(GetStateId(), oDbProvider);

				strStateName = oWorkflowState.GetStateName();

				txtState.Value = strStateName;
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectStates = EnumFlag.ITAException;

				// A missing state, issue type, project or template goes to Admin.aspx. Any non-ITA
				// exception returns to the state list, and other ITA errors leave the message on
				// this page.
				if (ex.GetExceptionEnum() == EnumITAException.enumStateNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumIssueTypeNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumProjectNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumProjectOrTemplateNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumProjectTemplateNotExist)
				{
					enumRedirectStates = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectStates = EnumFlag.SystemException;
			}
			finally
			{
				if (oDbProvider != null)
					oDbProvider.CloseConnection();

				if (enumRedirectStates == EnumFlag.SystemException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId.ToString());
				}
				else if (enumRedirectStates == EnumFlag.NotExistException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}
		}

		private void LoadTreeData()
		{
			try
			{
				// Uses the state id together with the ids set by GetParameter, so this call must
				// come after it.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_States_State, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, 0, 0, 0, GetStateId()));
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
			this.Load += new System.EventHandler(this.Page_Load);
			this.btnSave.Click += new EventHandler(btnSave_Click);
			this.btnCancel.Click += new EventHandler(btnCancel_Click);
		}
		#endregion

		private void btnSave_Click(object sender, EventArgs e)
		{
			UpdateState();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId.ToString());
		}


		private void UpdateState()
		{
			DbProvider oDbProvider = null;
			string strAddStateName = "";
			EnumFlag enumRedirectStates = EnumFlag.Init;

			try
			{
				// Initialize database connection
				oDbProvider = new DbProvider();

				WorkflowState oWorkflowState = new WorkflowState(GetStateId(), oDbProvider);

				// The old name is read before saving so that an ITA error can name the state being
				// edited, e.g. Error editing state "Open": followed by the message.
				strAddStateName = oWorkflowState.GetStateName();

				//Save the value
				oWorkflowState.SetStateInfo(txtState.Value.Trim());

				enumRedirectStates = EnumFlag.Success;
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(strAddStateName) + "\"" + ": " + ex.Message;
				enumRedirectStates = EnumFlag.ITAException;
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectStates = EnumFlag.SystemException;
			}
			finally
			{
				// Close database connection
				if (oDbProvider != null)
				{
					oDbProvider.CloseConnection();
				}

				// An ITA error keeps the user on the page with the message. A system error uses
				// the one-argument error page call, and success returns to the state list.
				if (enumRedirectStates == EnumFlag.SystemException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
				else if (enumRedirectStates == EnumFlag.Success)
				{
					Dynamsoft.ITA.Framework.UrlHelper.Redirect("ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId.ToString());
				}
			}
		}

		/// <summary>
		/// Returns 0 when StateId is missing, empty or not a valid integer, because conversion
		/// errors are swallowed; callers then pass 0 to WorkflowState.
		/// </summary>
		private int GetStateId()
		{
			int iStateId = 0;

			if ((UrlHelper.GetParameter("StateId") != null) && (UrlHelper.GetParameter("StateId") != ""))
			{
				try
				{
					iStateId = Convert.ToInt32(UrlHelper.GetParameter("StateId"));
				}
				catch (Exception) {}
			}

			return iStateId;
		}

		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}

		/// <summary>
		/// Runs on every request before LoadTreeData. It fills m_iIssueTypeId,
		/// m_iProjectOrTemplateId and m_isTemplate in that order, so a failure part-way leaves the
		/// later fields at their defaults.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag enumRedirectStates = EnumFlag.Init;
			DbProvider oDbProvider = null;

			try
			{
				oDbProvider = new DbProvider();

				Dynamsoft.ITA.Business.WorkflowState oWorkflowState = new Dynamsoft.ITA.Business.WorkflowState(GetStateId(), oDbProvider);
				m_iIssueTypeId = oWorkflowState.GetIssueTypeId();

				Dynamsoft.ITA.Business.IssueType oIssueType = new Dynamsoft.ITA.Business.IssueType(m_iIssueTypeId, oDbProvider);
				m_iProjectOrTemplateId = oIssueType.GetProjectOrTemplateId();

				m_isTemplate = oIssueType.GetIsProjectTemplate() ;
			}
			catch (ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectStates = EnumFlag.ITAException;
				if (ex.GetExceptionEnum() == EnumITAException.enumStateNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumIssueTypeNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumProjectNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumProjectOrTemplateNotExist
					|| ex.GetExceptionEnum() == Dynamsoft.ITA.Framework.EnumITAException.enumProjectTemplateNotExist)
				{
					enumRedirectStates = EnumFlag.NotExistException;
				}
			}
			catch (Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumRedirectStates = EnumFlag.SystemException;
			}
			finally
			{
				if (oDbProvider != null)
					oDbProvider.CloseConnection();

				// A system error returns to the state list with whatever issue type id was set
				// before the failure; a not-exist error goes to Admin.aspx.
				if (enumRedirectStates == EnumFlag.SystemException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId.ToString());
				}
				else if (enumRedirectStates == EnumFlag.NotExistException)
				{
					Dynamsoft.ITA.Framework.UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}
		}
	}
}
