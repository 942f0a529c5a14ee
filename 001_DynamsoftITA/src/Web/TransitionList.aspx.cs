/*
 * Shows the workflow transitions of one issue type, identified by IssueTypeId in the query string,
 * as a grid alongside a tree view and a workflow graph image. Initialize runs on every request,
 * postbacks included, and its order matters. GetParameter looks up the issue type to find its
 * owning project or template, and stores the result in m_iProjectOrTemplateId and m_isTemplate.
 * LoadTreeData reads those fields. InitGrid then fills the grid, and ShowWorkflowGraphics points
 * the image at the graph or hides it when no states exist. Each database step opens its own
 * DbProvider, closes it in finally, and redirects to an error page on the failures it treats as
 * fatal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;


namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for TransitionList.
	/// </summary>
	public class TransitionList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;

		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		/// <summary>
		/// Its text is passed to GetTransitions as the sort expression on every request.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;

		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.LinkButton btnAddTransition;
		protected Dynamsoft.ITA.Framework.ITAGrid grdTransition;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdValue;
		protected Dynamsoft.ITA.Web.TreeView tvwProject;

		/// <summary>
		/// Filled by GetParameter. If the issue type lookup fails, it stays 0, and m_isTemplate
		/// stays true.
		/// </summary>
		private int m_iProjectOrTemplateId=0;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Label lblWorkflowTitle;
		protected System.Web.UI.WebControls.Label LblWorkflowDiscription;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageContent;
		protected System.Web.UI.WebControls.Label LblError;
		protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessage;
		protected System.Web.UI.HtmlControls.HtmlGenericControl WorkflowImage;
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
			this.btnAddTransition.Click += new System.EventHandler(this.btnAddTransition_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Because this runs on postbacks too, the grid and tree are rebuilt for every request,
			// including the add-transition click.
			Initialize();
		}
		private void Initialize()
		{
			lblPageTitle.Text="Transition List";
			ClearErrorInformation();
			// GetParameter must come before LoadTreeData, which passes the fields set here to the
			// tree view.
			GetParameter();
			LoadTreeData();
			InitGrid();
			ShowWorkflowGraphics();
        }
		private void ShowWorkflowGraphics()
		{
			lblWorkflowTitle.Text ="Workflow Visual Presentation";
			Random random = new Random();
			// The random TempId gives each request a different image URL, so an earlier cached
			// graph is not reused. The issue type id tells DrawGraph.aspx which workflow to draw.
			Image1.ImageUrl = "../../UserControls/DrawGraph.aspx?TempId="+random.Next().ToString()+"&Issuetypeid="+GetIssueTypeId();
			EnumFlag isOperationSuccessfful = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{
				int iIssueTypeId = GetIssueTypeId();
				User objUser = AccountController.GetCurrentUser();
				int iUserId = objUser.GetUserId();
				
				dbProvider = new DbProvider();
				IssueType objIssueType = new IssueType(iIssueTypeId,dbProvider);

				// The description label is hidden by default and shown only when the workflow has
				// no states.
				LblWorkflowDiscription.Visible = false;
				Workflow objWorkflow = objIssueType.GetWorkflow();
				WorkflowStates objWorkflowStates = objWorkflow.GetWorkflowStates();
				WorkflowStateArray WorkflowStateInfo = objWorkflowStates.GetAllWorkflowStatesInIssueType();
				// With zero states the image area is hidden and replaced by a note. Any other
				// count leaves the graph visible.
				if (WorkflowStateInfo.Count == 0)
				{
					WorkflowImage.Visible = false;
					LblWorkflowDiscription.Text ="Currently, there is no state or transition defined in the workflow.";
					LblWorkflowDiscription.Visible = true;
				}
				isOperationSuccessfful = EnumFlag.Success;
			}
			catch(ITAException itaex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + itaex.Message);
				isOperationSuccessfful = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				isOperationSuccessfful = EnumFlag.SystemException;
			}
			finally
			{
				if ( dbProvider != null )
				{
					dbProvider.CloseConnection();
				}

				// The flag starts as Init, so every outcome except Success, including every
				// ITAException, sends the user to the home error page.
				if ( isOperationSuccessfful != EnumFlag.Success ) 
				{
					string strUrl = "HomeManage.aspx";
					UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text,strUrl);
				}
			}
		}
		private void InitGrid()
		{
			EnumFlag isOperationSuccessfful=EnumFlag.Init;
			DbProvider dbProvider=null;
			
			try
			{
				dbProvider=new DbProvider();
				User objUser = AccountController.GetCurrentUser();
					

				TransitionPopulate objTransitionPopulate=new TransitionPopulate(objUser,GetIssueTypeId(),dbProvider);



				grdTransition.Source=objTransitionPopulate.GetTransitions(txtSortExpression.Text);
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);

				// Only these not-exist codes redirect to Admin.aspx. Any other ITAException leaves
				// the flag at Init, so the message stays on the page and the empty grid is shown.
				if(ex.GetExceptionEnum()==EnumITAException.enumTransitionNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
				{
					isOperationSuccessfful=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
				isOperationSuccessfful=EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				if(isOperationSuccessfful==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
				}
				else if(isOperationSuccessfful==EnumFlag.SystemException)
				{
					// A system error returns the user to the workflow page of the same issue type.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/WorkflowManage/Workflow.aspx?IssueTypeId="+GetIssueTypeId());
				}

			}
		}
		private void ClearErrorInformation()
		{
			lblErrMessage.Text="";
		}
		private void LoadTreeData()
		{

			try
			{

				// m_iProjectOrTemplateId and m_isTemplate come from GetParameter, so this call
				// must follow it in Initialize.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions,m_iProjectOrTemplateId,m_isTemplate,GetIssueTypeId()));

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
			}


		}

		private void btnAddTransition_Click(object sender, System.EventArgs e)
		{
			// The new transition is added to the same issue type as the one listed.
			UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionAdd.aspx?IssueTypeId="+GetIssueTypeId());
		}
		/// <summary>
		/// Returns 0 when IssueTypeId is missing, empty or not a valid Int32, such as "abc" or
		/// "99999999999". The conversion error is swallowed, and the 0 is then passed to IssueType
		/// and the grid.
		/// </summary>
		private int GetIssueTypeId()
		{
			int iReturnValue=0;
			if(UrlHelper.GetParameter("IssueTypeId")!=null && UrlHelper.GetParameter("IssueTypeId")!="")
			{
				try
				{
					iReturnValue=Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
				}
				catch(Exception)
				{
				}
			}
			return iReturnValue;
		}
		/// <summary>
		/// Resolves the owning project or template of the issue type. The not-exist codes redirect
		/// to Admin.aspx, system errors go to the workflow page, and other ITAExceptions only set
		/// the message.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag isOperationSuccessful=EnumFlag.Init;
			DbProvider dbProvider=null;
			try
			{
				dbProvider=new DbProvider();

				IssueType objIssueType=new IssueType(GetIssueTypeId(),dbProvider);

				m_iProjectOrTemplateId=objIssueType.GetProjectOrTemplateId();
				m_isTemplate=objIssueType.GetIsProjectTemplate();

			}
			catch(ITAException ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);

				if(ex.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
				{
					isOperationSuccessful=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblErrMessage.Text=HttpUtility.HtmlEncode(ERRORPREFIX+ex.Message);
                isOperationSuccessful=EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				if(isOperationSuccessful==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
                }
				else if(isOperationSuccessful==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/WorkflowManage/Workflow.aspx?IssueTypeId="+GetIssueTypeId());
				}

			}
		}

		/// <summary>
		/// Starts as true and is overwritten by GetParameter when the issue type loads.
		/// </summary>
		private bool m_isTemplate=true;
		private string ERRORPREFIX="Error: ";
	}
}
