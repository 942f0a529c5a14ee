/*
 * Asks the user to confirm deleting one workflow state, identified by the StateId query parameter,
 * and deletes it on Yes. Initialize runs on every request, including the Yes and No postbacks. It
 * clears the error label, fills the m_ fields with the state's issue type and that issue type's
 * project or template, draws the tree from those fields, and builds the confirmation text. The
 * button handlers then reuse m_iIssueTypeId to build the return URL to the state list. Each lookup
 * opens its own DbProvider and closes it in finally; errors either redirect to an error page or
 * stay on this page with Yes hidden.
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
    /// Summary description for StateDelete.
    /// </summary>
	public class StateDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected TreeView tvwProject;
		private string ERRORMESSAGEPREFIX = "Error deleting state ";
		private string ERRORPREFIX = "Error: ";
		
		/// <summary>
		/// Filled by GetParameter on each request; until then, the defaults (true, 0, 0) are what
		/// LoadTreeData and the return URLs would see.
		/// </summary>
		private bool m_isTemplate = true;
		/// <summary>
		/// Stays 0 if the state lookup fails first, so the error redirects then point at
		/// StateList.aspx?IssueTypeId=0.
		/// </summary>
		private int m_iIssueTypeId;
		private int m_iProjectOrTemplateId;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}

		private void Initialize()
		{
			ClearErrorInformation();
			// Must run before LoadTreeData, which reads the m_ fields this call sets.
			GetParameter();
			LoadTreeData();
			InitialMessage();
		}

		private void InitialMessage()
		{
			EnumFlag currentFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			string stateName = "";
			try
			{       //get state
				dbProvider = new DbProvider();
				WorkflowState state = new WorkflowState(GetStateId(), dbProvider); 
				//test exist
				stateName = state.GetStateName();
				// Only the state name is HTML-encoded; the text around it is fixed.
				lblComfirm.Text = "Delete the state \"" + HttpUtility.HtmlEncode(stateName) + "\"?";
			}
			catch (ITAException ex)
			{
				//add err label
				lblComfirm.Text = ERRORPREFIX + ex.Message;
                lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry"; 
				imgIcon.Src = "../../images/errorIcon.gif";

				currentFlag = EnumFlag.ITAException;
				// A missing state, issue type, project or template goes to the error page with
				// Admin.aspx as the return target; other business errors stay on this page as an
				// error screen.
				if(ex.GetExceptionEnum() == EnumITAException.enumStateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					currentFlag = EnumFlag.NotExistException;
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

				// On success currentFlag stays at Init, so neither branch fires and the
				// confirmation renders.
				if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId);
				}
				else if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
				}
			}   
		}

		private void LoadTreeData()
		{
			try
			{
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_States,this.m_iProjectOrTemplateId,this.m_isTemplate,this.m_iIssueTypeId));
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(System.Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}
        
		protected override void OnInit(EventArgs e)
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
			this.btnYes.Click += new EventHandler(this.btnYes_Click);
			this.btnNo.Click += new EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void DeleteState()
		{
			EnumFlag currentFlag = EnumFlag.Init;
			string stateName = "";
			DbProvider dbProvider = null;
			try
			{       
				dbProvider = new DbProvider();
				WorkflowState state = new WorkflowState(GetStateId(), dbProvider); 
				// The name is read before deleting so an error message can name the state; if the
				// constructor throws first, the name is still empty and the message shows "".
				stateName = state.GetStateName();
				state.Delete();

                currentFlag = EnumFlag.Success;
    
			}
			catch (ITAException ex)
			{
				//add err label
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(stateName) + "\": " + ex.Message;
                lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry"; 
				imgIcon.Src = "../../images/errorIcon.gif";
				// Unlike the load steps, business errors here never redirect; the page renders
				// with the message and a Return button.
				currentFlag = EnumFlag.ITAException;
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
					// After a successful delete, the user goes back to the state list for the
					// issue type that GetParameter found during this request.
					UrlHelper.Redirect("ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId);
				}
				else if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId);
				}
			}
		}

        private int GetStateId()
        {
            // A missing, empty, non-numeric or out-of-range value gives 0, because the
            // FormatException or OverflowException from Convert.ToInt32 is swallowed; "12" gives
            // 12.
            int stateId = 0;
            if (UrlHelper.GetParameter("StateId") != null && UrlHelper.GetParameter("StateId") != "")
            {
                try
                {
                    stateId = Convert.ToInt32(UrlHelper.GetParameter("StateId"));
                }
                catch (System.Exception)
                {
                }
            }
            return stateId;
        }

		private void ClearErrorInformation()
		{
			// Label text set on an earlier request can persist through view state, so it is
			// cleared before this request's steps run.
			lblErrMessage.Text = "";
		}

		private void GetParameter()
		{
			EnumFlag currentFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{       //get state
				dbProvider = new DbProvider();
				WorkflowState state = new WorkflowState(GetStateId(), dbProvider);
				m_iIssueTypeId = state.GetIssueTypeId();       

				//get issuetype
				IssueType issueType = new IssueType(m_iIssueTypeId,dbProvider);
				// The issue type supplies the project or template id and the template flag, both
				// of which the tree needs.
				m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
				m_isTemplate = issueType.GetIsProjectTemplate(); 
			}
			catch (ITAException ex)
			{
				//add err label
				lblComfirm.Text = ERRORPREFIX + ex.Message;
                lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry"; 
				imgIcon.Src = "../../images/errorIcon.gif";

				currentFlag = EnumFlag.ITAException;
				if(ex.GetExceptionEnum() == EnumITAException.enumStateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
					ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					currentFlag = EnumFlag.NotExistException;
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

				if(currentFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId);
				}
				else if(currentFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
				}
			}
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteState();
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			// Leaves without deleting; m_iIssueTypeId was filled by this postback's own Page_Load.
			UrlHelper.Redirect("ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + m_iIssueTypeId);
		}
	}
}
