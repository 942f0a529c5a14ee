/*
 * A confirmation page for deleting one transition permission, identified by TransitionPermissionId
 * in the query string. A transition permission grants a user or a group rights on a workflow
 * transition. Initialize runs on every request. GetParameter follows the chain permission, then
 * transition, then issue type, then project or template, and fills the fields used by the tree
 * view and by return URLs. InitialMessage then builds the question naming the user or group. Yes
 * calls DeleteTransitionPermission, which reloads the permission, deletes it and returns to
 * TransitionPermissionSet for its transition; No returns there without changes. Errors either
 * switch the page into an error display or redirect, depending on their kind.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for TransitionRuleDelete.
	/// </summary>
	public class TransitionRuleDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected Dynamsoft.ITA.Web.TreeView tvwProject;
		/// <summary>
		/// Filled by GetParameter during Page_Load. ASP.NET runs Page_Load before button click
		/// handlers, so the value is already set when btnYes_Click or btnNo_Click build their
		/// return URL.
		/// </summary>
		private int m_iTransitionId=0;
		private int m_iIssueTypeId=0;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
		private int m_iProjectOrTemplateId=0;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on postbacks too, so the fields and the confirmation text are rebuilt before
			// the Yes or No handler runs.
			Initialize();
		}
		private void Initialize()
		{
			ClearErrorInformation();
			GetParameter();
			// LoadTreeData depends on the ids that GetParameter has just set.
			LoadTreeData();
			InitialMessage();
		}
		private void InitialMessage()
		{
			EnumFlag isOperationSuccessfful=EnumFlag.Init;

			DbProvider dbProvider=null;
			string strName="";

			try
			{
				dbProvider=new DbProvider();

				// The permission is loaded again here rather than reused from GetParameter,
				// because each method opens and closes its own DbProvider.
				TransitionPermission objTransitionPermission=new TransitionPermission(GetTransitionPermissionId(),dbProvider);

				if(objTransitionPermission.GetIsUser())
				{
					User objUser=new User(objTransitionPermission.GetUserOrGroupId(),dbProvider);
					strName="user \""+objUser.GetUserName()+"\" with permission";
				}
				else
				{
					Group objGroup=new Group(objTransitionPermission.GetUserOrGroupId(),dbProvider);
					// For a group named Testers, the label reads: Delete the group "Testers" with
					// permission?
					strName="group \""+objGroup.GetName()+"\" with permission";
				}

				// The whole phrase, quotes included, is HTML-encoded, so a name containing markup
				// is shown as text.
				lblComfirm.Text="Delete the "+HttpUtility.HtmlEncode(strName)+"?";

			}
			catch(ITAException ex)
			{
				// An ITAException turns the page into an error display: Yes is hidden, No becomes
				// Return, the title reads Sorry and an error icon is shown.
				lblComfirm.Text=ERRORPREFIX+ex.Message;
				lblComfirm.CssClass="fontred14B";
				btnYes.Visible=false;
				btnNo.Text="Return";
				lblPageTitle.Text="Sorry";
				imgIcon.Src="../../images/errorIcon.gif";
				
				isOperationSuccessfful=EnumFlag.ITAException;

				// Only these not-exist codes redirect to Admin.aspx. Other ITAExceptions keep the
				// error display on this page.
				if(ex.GetExceptionEnum()==EnumITAException.enumTransitionNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumTransitionPermissionNotExist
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
				// A system exception only sets the text here; the finally block redirects back to
				// the permission list of the transition.
				lblComfirm.Text=ERRORPREFIX+ex.Message;





				isOperationSuccessfful=EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				if(isOperationSuccessfful==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/WorkflowManage/TransitionPermissionSet.aspx?TransitionId="+m_iTransitionId);
				}
				else if(isOperationSuccessfful==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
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

				// The tree is opened at the set-permission node of this transition, using the ids
				// filled by GetParameter.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_SetPermission,m_iProjectOrTemplateId,m_isTemplate,m_iIssueTypeId,m_iTransitionId,0));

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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// The user or group name is resolved before Delete so that an error raised by the deletion
		/// can quote it.
		/// </summary>
		private void DeleteTransitionPermission()
		{
			EnumFlag isOperationSuccessful=EnumFlag.Init;
			string strName="";
			DbProvider dbProvider=null;

			try
			{
				dbProvider=new DbProvider();

				TransitionPermission objTransitionPermission=new TransitionPermission(GetTransitionPermissionId(),dbProvider);

				if(objTransitionPermission.GetIsUser())
				{
					User objUser=new User(objTransitionPermission.GetUserOrGroupId(),dbProvider);
					strName="user \""+objUser.GetUserName()+"\" with permission";
				}
				else
				{
					Group objGroup=new Group(objTransitionPermission.GetUserOrGroupId(),dbProvider);
					strName="group \""+objGroup.GetName()+"\" with permission";
				}

				//delete the transition permission
				objTransitionPermission.Delete();

				isOperationSuccessful=EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				// If loading the permission failed, strName is empty, giving "Error deleting state
				// : " followed by the message.
				lblComfirm.Text=ERRORMESSAGEPREFIX+HttpUtility.HtmlEncode(strName)+": "+ex.Message;





				lblComfirm.CssClass="fontred14B";
				btnYes.Visible=false;
				btnNo.Text="Return";
				lblPageTitle.Text="Sorry";
				imgIcon.Src="../../images/errorIcon.gif";
				
				// No redirect follows an ITAException here; the user stays on the error display
				// with the Return button.
				isOperationSuccessful=EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblComfirm.Text=ERRORPREFIX+ex.Message;
				isOperationSuccessful=EnumFlag.SystemException;



			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				// After a successful delete the user returns to the permission list of the same
				// transition.
				if(isOperationSuccessful==EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionPermissionSet.aspx?TransitionId="+m_iTransitionId);
				}
				else if(isOperationSuccessful==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"ProjectManage/WorkflowManage/TransitionPermissionSet.aspx?TransitionId="+m_iTransitionId);
				}

			}
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteTransitionPermission();
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionPermissionSet.aspx?TransitionId="+m_iTransitionId);
		}

		/// <summary>
		/// Returns 0 when TransitionPermissionId is missing, empty or not a valid Int32. The 0 is
		/// then passed to the TransitionPermission lookups.
		/// </summary>
		private int GetTransitionPermissionId()
		{
			int iReturnValue=0;
			if(UrlHelper.GetParameter("TransitionPermissionId")!=null && UrlHelper.GetParameter("TransitionPermissionId")!="")
			{
				try
				{
					iReturnValue=Convert.ToInt32(UrlHelper.GetParameter("TransitionPermissionId"));
				}
				catch(Exception)
				{
				}
			}
			return iReturnValue;
		}
		/// <summary>
		/// Each lookup depends on the id read from the previous one, so a failure stops the chain
		/// and leaves the later ids at 0.
		/// </summary>
		private void GetParameter()
		{

			EnumFlag isOperationSuccessful=EnumFlag.Init;
			DbProvider dbProvider=null;

			try
			{
				dbProvider=new DbProvider();
				TransitionPermission objTransitionPermission=new TransitionPermission(GetTransitionPermissionId(),dbProvider);

				m_iTransitionId=objTransitionPermission.GetTransitionId();


				WorkflowTransition objWorkflowTransition=new WorkflowTransition(m_iTransitionId,dbProvider);

				m_iIssueTypeId=objWorkflowTransition.GetIssueTypeId();

				IssueType objIssueType=new IssueType(m_iIssueTypeId,dbProvider);

				m_iProjectOrTemplateId=objIssueType.GetProjectOrTemplateId();
				m_isTemplate=objIssueType.GetIsProjectTemplate();


			}
			catch(ITAException ex)
			{
				lblComfirm.Text=ERRORPREFIX+ex.Message;

				lblComfirm.CssClass="fontred14B";
				btnYes.Visible=false;
				btnNo.Text="Return";
				lblPageTitle.Text="Sorry";
				imgIcon.Src="../../images/errorIcon.gif";
				
				isOperationSuccessful=EnumFlag.ITAException;

				if(ex.GetExceptionEnum()==EnumITAException.enumTransitionPermissionNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumTransitionNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumIssueTypeNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectOrTemplateNotExist
					||ex.GetExceptionEnum()==EnumITAException.enumProjectTemplateNotExist)
				{
					isOperationSuccessful=EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblComfirm.Text=ERRORPREFIX+ex.Message;
				isOperationSuccessful=EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider!=null)
				{
					dbProvider.CloseConnection();
				}
				// Both system errors and not-exist codes redirect to Admin.aspx. Other
				// ITAExceptions keep the error display on this page.
				if(isOperationSuccessful==EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
				}
				else if(isOperationSuccessful==EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text,"Admin.aspx");
				}

			}

		}

		/// <summary>
		/// Prefix used only by the ITAException message in DeleteTransitionPermission.
		/// </summary>
		private string ERRORMESSAGEPREFIX="Error deleting state ";
		private string ERRORPREFIX="Error: ";
		private bool m_isTemplate=true;
	}
}
