/*
 * Shows the workflow of one issue type, given by the IssueTypeId URL parameter: navigation links
 * to its states and transitions, a project tree, an explanatory note and a graph image. On every
 * load GetParameter first reads the project or template that owns the issue type. LoadTreeData
 * passes these to the tree view, and Page_Load then checks whether the workflow has any states.
 * Each step opens and closes its own DbProvider. Depending on the step and the kind of exception,
 * a failure either shows a message in lblErrMessage or redirects to an error page.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for WorkflowPage.
	/// </summary>
	public class WorkflowPage : System.Web.UI.Page
	{
		private string ERRORPREFIX = "Error: ";
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.LinkButton btnState;
		protected System.Web.UI.WebControls.LinkButton btnTransition;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected TreeView tvwProject;
		/// <summary>
		/// HTML for the States and Transitions navigation links, rebuilt in Page_Load on every
		/// request.
		/// </summary>
		protected string strNavText;
		/// <summary>
		/// Filled by GetParameter and read by LoadTreeData, so GetParameter must run first.
		/// </summary>
		private int m_iProjectOrTemplateId;
		/// <summary>
		/// Starts as true and stays so if GetParameter fails without redirecting.
		/// </summary>
		private bool m_isTemplate = true;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Label LblError;
		protected System.Web.UI.WebControls.Label lblWorkflowTitle;
		protected System.Web.UI.WebControls.Label LblWorkflowDiscription;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageContent;
		protected System.Web.UI.HtmlControls.HtmlGenericControl WorkflowImage;

		private void Page_Load(object sender, System.EventArgs e)
		{
			lblErrMessage.Text = "";
			string strApplicationPath = UrlHelper.GetApplicationPath() + "/";
			// Both links carry the current issue type id, which is 0 when the parameter is missing
			// or invalid.
			strNavText = UICommon.DrawNav("ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + this.GetIssueTypeId(), "States", strApplicationPath);
			strNavText += UICommon.DrawNav("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + this.GetIssueTypeId(), "Transitions", strApplicationPath);

			// GetParameter must run before LoadTreeData, because it sets m_iProjectOrTemplateId
			// and m_isTemplate, which are passed to the tree view.
			this.GetParameter();
			this.LoadTreeData();
			lblPageTitle.Text = "Workflow Management";
			lblWorkflowTitle.Text = "Workflow Visual Presentation";
			NoteMessageContent.InnerHtml =
				"<table>" +
				"<tr height=20>" +
				"<td>A workflow is a set of states and transitions that define the stages and the paths that can be taken to complete an issue.</td></tr>"+
				"<tr height=20>"+
				"<td>A state represents a stage in a workflow for an issue. A transition is a path from one state to another.</td></tr>"+
				"<tr height=20>"+
				"<td>A project can have only states without transition. In that case, an issue can switch from one state to another freely.</td></tr>"+
				"</table>";

			System.Random rm = new Random();
			// A random TempId makes the image URL differ on each load, so the browser asks for a
			// freshly drawn graph and does not reuse a cached one.
			this.Image1.ImageUrl = "../../UserControls/DrawGraph.aspx?TempId=" + rm.Next() + "&Issuetypeid=" + GetIssueTypeId();

			EnumFlag enumFlag = EnumFlag.Init;

			DbProvider dbProvider = null;

			try
			{
                int issueTypeId = this.GetIssueTypeId();
				User currentUser = AccountController.GetCurrentUser();

				int userId = currentUser.GetUserId();

				dbProvider = new DbProvider();
				
				IssueType issueType = new IssueType(issueTypeId,dbProvider);

				this.LblWorkflowDiscription.Visible = false;
				
				Workflow workflow = issueType.GetWorkflow();
				
				WorkflowStates states = workflow.GetWorkflowStates();
				
				WorkflowStateArray workflowStateArray = states.GetAllWorkflowStatesInIssueType();

				// With no states, the graph container is hidden and the description label says
				// nothing is defined; otherwise the label stays hidden.
				if (workflowStateArray.Count == 0) {
                    WorkflowImage.Visible = false;
					LblWorkflowDiscription.Text = "Currently, there is no state or transition defined in the workflow.";
					LblWorkflowDiscription.Visible = true;
				}
				
				enumFlag = EnumFlag.Success;
			}
			catch(ITAException dbException)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + dbException.Message);
				
				enumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider!=null)
					dbProvider.CloseConnection();

				// Any caught exception redirects to the home error page, with HomeManage.aspx as
				// the return target.
				if(enumFlag != EnumFlag.Success)
				{
					string strRedirect="HomeManage.aspx"; 
					UrlHelper.RedirectHomeErrorPage(this.lblErrMessage.Text,strRedirect);
				}
			}
		}


		private void LoadTreeData()
		{
			try
			{
                // Errors from the tree view only set the message label, and the page goes on
                // loading.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow,
                m_iProjectOrTemplateId,
                this.m_isTemplate,
                this.GetIssueTypeId()));
			}
			catch(ITAException dbException)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + dbException.Message);
			}
			catch(Exception ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}

		override protected void OnInit(System.EventArgs e)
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
		}

		private void GetParameter()
		{
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				
				IssueType issueType = new IssueType(GetIssueTypeId(),dbProvider);
				m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
				m_isTemplate = issueType.GetIsProjectTemplate();

			}
			catch(Dynamsoft.ITA.Framework.ITAException ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);

				// Only a missing issue type, project or template counts as not found and is sent
				// to the error page, with Admin.aspx as the return target; other ITAException
				// codes only show the message.
				if( ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
				    ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
				    ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
				    ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(System.Exception ex)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
					dbProvider.CloseConnection(); 
				// A general exception redirects with a return link to this same workflow page for
				// the same issue type.
				if(enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"ProjectManage/WorkflowManage/Workflow.aspx?IssueTypeId="+this.GetIssueTypeId());
				}
				else if(enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"Admin.aspx");
				}
				
			}
		}
		private int GetIssueTypeId()
		{
			// Returns 0 when IssueTypeId is missing, empty or not a valid Int32, e.g. "12" gives
			// 12 and "abc" gives 0; the parameter is converted again on each call.
			int iIssueTypeId = 0;
			if(UrlHelper.GetParameter("IssueTypeId") != null && UrlHelper.GetParameter("IssueTypeId") != "")
			{
				try
				{
					iIssueTypeId = Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
				}
				catch(Exception)
				{
				}
			}
			return iIssueTypeId;
		}

	}
}
