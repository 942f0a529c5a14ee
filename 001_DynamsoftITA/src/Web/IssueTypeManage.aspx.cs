/*
 * Renders the management page for one issue type, identified by the IssueTypeId, IsTemplate and
 * ProjectOrTemplateId query parameters. Page_Load first points the tree view at the issue type. It
 * then builds four navigation links that all carry those same three parameters. Finally, MyInit
 * loads the issue type to set the title and the quick guide. MyInit opens a DbProvider and closes
 * it in its finally block before any redirect. Failures either leave an encoded message in
 * lblErrMessage or redirect to an error page, depending on the kind of exception.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	public class IssueTypeManage : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected string strNavText;
		/// <summary>
		/// Put in front of every exception message before the message is HTML-encoded into
		/// lblErrMessage.
		/// </summary>
		private string ERRORPREFIX = "Error: ";
		protected System.Web.UI.WebControls.LinkButton btnFields;
		protected System.Web.UI.WebControls.LinkButton btnWorkflow;
		protected System.Web.UI.WebControls.LinkButton btnForm;
		protected System.Web.UI.WebControls.LinkButton btnNotification;

		protected TreeView tvwProject;
		protected System.Web.UI.HtmlControls.HtmlGenericControl divTips;
		protected string strQuickGuideContent;
		/// <summary>
		/// Only the exact, case-sensitive text "True" counts, so IsTemplate=true or a missing
		/// parameter both give false.
		/// </summary>
		private bool GetIsTemplate()
		{
			if(UrlHelper.GetParameter("IsTemplate") == "True")
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			// The trailing slash lets the relative page paths below be appended directly to the
			// application path.
			string strAppPath = UrlHelper.GetApplicationPath() + "/";
			// Runs before MyInit, so a tree error message written here can be replaced by a later
			// one from MyInit.
			LoadTreeData();
			strNavText = UICommon.DrawNav("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + GetUrlParameter_withIssueType(),"Fields Management",strAppPath);
			strNavText += UICommon.DrawNav("ProjectManage/WorkflowManage/Workflow.aspx?" + GetUrlParameter_withIssueType(),"Workflow Management",strAppPath);
			strNavText += UICommon.DrawNav("ProjectManage/FormManage/FormEdit.aspx?" + GetUrlParameter_withIssueType(),"Form Management",strAppPath,false);
			strNavText += UICommon.DrawNav("ProjectManage/NotificationManage/NotificationList.aspx?" + GetUrlParameter_withIssueType(),"Notification Management",strAppPath,false);
			MyInit();
		}
		/// <summary>
		/// Init the page title and the quick guide of the issue type
		/// </summary>
		private void MyInit()
		{
			DbProvider dbProvider = null;
			EnumFlag iFlag = EnumFlag.Init;
			try
			{
				dbProvider = new DbProvider();
				// A non-numeric IssueTypeId makes int.Parse throw FormatException, a
				// SystemException, which lands in the second catch and redirects to the issue type
				// list.
				IssueType issueType = new IssueType(int.Parse(UrlHelper.GetParameter("IssueTypeId")), dbProvider);
				// The name is encoded together with the fixed text, so markup inside an issue type
				// name is shown literally.
				lblPageTitle.Text = HttpUtility.HtmlEncode("Issue Type \"" + issueType.GetName() + "\" Management");

				// Stays 0 when the workflow, its state collection or the state array is null,
				// which is handled the same as having no states.
				int stateCount = 0;
				Workflow issueTypeWorkflow = issueType.GetWorkflow();
				if(issueTypeWorkflow != null)
				{
					WorkflowStates issueTypeWorkflowStates = issueTypeWorkflow.GetWorkflowStates();
					if(issueTypeWorkflowStates != null)
					{
						WorkflowStateArray issueTypeWorkflowStateArray = issueTypeWorkflowStates.GetAllWorkflowStatesInIssueType();
						if(issueTypeWorkflowStateArray != null)
						{
							stateCount = issueTypeWorkflowStateArray.Count;
						}
					}
				}

				strQuickGuideContent = "<table><tr height=20><td>From the <b>Fields Management</b> folder, you can manage the fields for the project.</td></tr>"
					+ "<tr height=20><td>From the <b>Workflow Management</b> folder, you can set states and transitions for the work process. The issue type must have at least one state, while transition is optional.</td></tr>"
					+ "<tr height=20><td>From the <b>Form Management</b> page, you can define the appearance of fields on the issue form.</td></tr>"
					+ "<tr height=20><td>From the <b>Notification Management</b> page, you can set Email notifications that are sent to certain people or groups when an event occurs.</td></tr></table>";
				divTips.Visible = true;
				// With no states, a link to StateList.aspx carrying the same three parameters is
				// put in front of the standard guide text.
				if (stateCount <= 0)//no State for the issue type
				{
					

					string strAppPath = UrlHelper.GetApplicationPath() + "/";

					string strHref = strAppPath + "ProjectManage/WorkflowManage/StateList.aspx?" + GetUrlParameter_withIssueType();
					strQuickGuideContent = "This issue type has no state defined. You can click <a href=\"" + strHref + "\" target=\"_self\">here</a> to add states for the issue type.<br><br>" + strQuickGuideContent;
				}
				iFlag = EnumFlag.Success;
			}
				
			catch(ITAException ex)
			{
				// Only a missing issue type leads to a redirect; any other ITAException just
				// leaves the message on the page, which still renders.
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				//only for IssueType enumIssueTypeNotExist case.
				if (ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
				{
					iFlag = EnumFlag.NotExistException;
				}
				else
				{
					iFlag = EnumFlag.ITAException;
				}
			}
			catch(System.SystemException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
				iFlag = EnumFlag.SystemException;
			}
			finally
			{
				// The connection is closed before either redirect below, so it is released on
				// every path.
				if (dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				if (iFlag == EnumFlag.SystemException)
				{
					// General failures return the user to the issue type list of the same project
					// or template.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/IssueTypeManage/IssueTypeList.aspx?" + GetUrlParameter_withProject());
				}
				//only for IssueType enumIssueTypeNotExist case.
				if (iFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}
		}

		/// <summary>
		/// Builds the shared query string, e.g.
		/// IssueTypeId=5&amp;IsTemplate=True&amp;ProjectOrTemplateId=3, URL-encoding each value so
		/// it survives inside a link.
		/// </summary>
		private string GetUrlParameter_withIssueType()
		{
			string strParameter = "";
			strParameter += "IssueTypeId=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("IssueTypeId"));
			strParameter += "&IsTemplate=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("IsTemplate"));
			strParameter += "&ProjectOrTemplateId=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("ProjectOrTemplateId"));
			return strParameter;
		}
		
		private string GetUrlParameter_withProject()
		{
			string strParameter = "";
			strParameter += "IsTemplate=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("IsTemplate"));
			strParameter += "&ProjectOrTemplateId=" + HttpUtility.UrlEncode(UrlHelper.GetParameter("ProjectOrTemplateId"));
			return strParameter;
		}
		/// <summary>
		/// LoadTreeData
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				// Both ids go through int.Parse; a parse failure is caught below and only shown as
				// a message, so page loading continues.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Manage, int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId")), GetIsTemplate(), int.Parse(UrlHelper.GetParameter("IssueTypeId"))));
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent runs before base.OnInit so that Page_Load is attached before the
		/// Load event fires.
		/// </summary>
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
