/*
 * Serves the confirmation page for deleting one allowed value from a field rule, with the rule and
 * value ids taken from the RuleId and AllowedValueId query parameters. On every request Page_Load
 * loads the rule's issue type, field configuration, transition and project or template into the
 * page fields, points the navigation tree at that node, and builds the confirmation text. Clicking
 * Yes runs after that load, re-reads the rule, deletes the value, and returns to the rule's
 * allowed values list. Each step opens its own DbProvider and closes it in a finally block before
 * any redirect.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;

using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for FieldRuleAllowedValuesDelete.
	/// </summary>
	public class FieldRuleAllowedValuesDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		/// <summary>
		/// These defaults stay in force when GetParameter fails before assigning them, so
		/// LoadTreeData then builds an issue-type tree node for a template.
		/// </summary>
		bool m_isTemplate = true;
		int m_iProjectOrTemplateId;
		int m_iIssueTypeId;
		int m_iFieldConfigurationId;
		/// <summary>
		/// Stays 0 unless the rule comes from a workflow transition; it is only passed to the tree
		/// in that case.
		/// </summary>
		int m_iTransitionId;

		EnumFieldsConfigurationFromType m_enumFromType = EnumFieldsConfigurationFromType.enumIssueType;

		string ERRORMESSAGEPREFIX = "Error deleting allowed value ";
		string ERRORPREFIX = "Error: ";

		protected TreeView tvwProject;
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;
			
		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}

		private void Initialize()
		{
			ClearErrorInformation();
			// GetParameter has to run before LoadTreeData, because the tree parameter is built
			// from the ids it stores in the fields.
			GetParameter();
			LoadTreeData();
			InitialMessage();
		}

		/// <summary>
		/// Shows the name of the value about to be deleted. A "not exist" ITAException sends the
		/// user to the error page with Admin.aspx as the return page, any other exception type goes
		/// to the error page with the allowed values list as the return page, and other
		/// ITAExceptions leave the page in its error state with Yes hidden.
		/// </summary>
		private void InitialMessage()
		{
			EnumFlag m_enumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;

			
			string sAllowValue = "";
			try
			{
				objDbProvider = new DbProvider();

				Rule objRule = new Rule(GetRuleId(), objDbProvider);
				sAllowValue = GetAllowedValue(objRule, objDbProvider);
				lblComfirm.Text = "Delete the allowed value \"" + Server.HtmlEncode(sAllowValue) + "\"?";

			}
			catch(ITAException ex)
			{
				
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				lblComfirm.CssClass = "fontred14B";
				
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";

				m_enumFlag = EnumFlag.ITAException;
				
				// Unlike the list in GetParameter, this one also counts a missing allowed value as
				// "not exist".
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumRuleAllowedValueNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					|| ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					|| ex.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					m_enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{

				lblComfirm.Text = ERRORPREFIX + ex.Message;
				m_enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objDbProvider != null) 
				{
					objDbProvider.CloseConnection();
				}
				// The redirect sits in finally so it runs only after the connection has been
				// closed.
				if(m_enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx?RuleId=" + GetRuleId());
				}
				else if(m_enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
		
				}
		
			}
		}

		/// <summary>
		/// For user-type fields the value id points to an AllowUserOrGroup record, so the label is
		/// built from the user's or group's name plus a suffix, for example a user named "admin"
		/// gives "admin(User)". Other field types read the stored text straight from the rule.
		/// </summary>
		private string GetAllowedValue(Rule objRule, DbProvider objDbProvider)
		{

			string sAllowValue = "";
			if(objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
			{
				AllowUserOrGroup objAllowUG = new AllowUserOrGroup(GetValueId(), objDbProvider);
				if(objAllowUG.GetIsUser())
				{
					User objUser = new User(objAllowUG.GetUserOrGroupId(), objDbProvider);
					sAllowValue = objUser.GetUserName() + "(User)";
				}
				else
				{
					Group objGroup = new Group(objAllowUG.GetUserOrGroupId(), objDbProvider);
					sAllowValue = objGroup.GetName() + "(Group)";

				}
			}
			else
			{
				sAllowValue = objRule.GetAllowedValueById(GetValueId());
			}
			return sAllowValue;
		}

		private void LoadTreeData()
		{
			
			try
			{
				// Rules from an issue type and rules from a workflow transition use different tree
				// node types, and only the transition node also takes the transition id.
				if(m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iFieldConfigurationId));
				}
				else
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field, 
						m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iTransitionId, m_iFieldConfigurationId));
				}
				
			}
			catch(ITAException ex)
			{
				// Tree errors are only shown in lblErrMessage and do not redirect, so the
				// confirmation can still be shown.
				lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = Server.HtmlEncode(ERRORPREFIX + ex.Message);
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

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteAllowedValue();
		}

		/// <summary>
		/// Reads the value's display name before deleting so that an error message can quote it. If
		/// the failure happens before that read, the quoted name stays empty.
		/// </summary>
		private void DeleteAllowedValue()
		{
			EnumFlag m_enumFlag = EnumFlag.Init;
			string sAllowedValueName = "";
			DbProvider objDbProvider = null ;
			try
			{
				objDbProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objDbProvider);
				sAllowedValueName = GetAllowedValue(objRule, objDbProvider);
				// User-type fields load the AllowUserOrGroup record again to choose between
				// deleting a user and deleting a group; both calls receive the same value id.
				if(objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
				{
					AllowUserOrGroup objAllowUG = new AllowUserOrGroup(GetValueId(), objDbProvider);
					if(objAllowUG.GetIsUser())
					{
						objRule.DeleteAllowedUser(GetValueId());
					}
					else
					{
						objRule.DeleteAllowedGroup(GetValueId());
					}
				}
				else
				{
					objRule.DeleteAllowedValue(GetValueId());
				}
				
		
				m_enumFlag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{

				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + Server.HtmlEncode(sAllowedValueName) + "\": " + ex.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";

				m_enumFlag = EnumFlag.ITAException;
				// Only a missing rule counts as "not exist" here, and its error page returns to
				// the allowed values list, not to Admin.aspx.
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist)
				{
					m_enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				m_enumFlag = EnumFlag.SystemException;
			}
			finally 
			{
				if (objDbProvider != null) 
				{
					objDbProvider.CloseConnection();
				}
				if(m_enumFlag == EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx?RuleId=" + GetRuleId());
				}
				else if(m_enumFlag == EnumFlag.SystemException || m_enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx?RuleId=" + GetRuleId());
				}
			}
		}

		/// <summary>
		/// Returns 0 when AllowedValueId is absent, empty or not a valid Int32. For example "12"
		/// gives 12, while "abc" or "99999999999" makes Convert.ToInt32 throw, and the empty catch
		/// leaves 0.
		/// </summary>
		private int GetValueId()
		{
			int m_iValueId = 0;
			if(UrlHelper.GetParameter("AllowedValueId") != null && UrlHelper.GetParameter("AllowedValueId") != "")
			{
				try
				{
					m_iValueId = Convert.ToInt32(UrlHelper.GetParameter("AllowedValueId"));
				}
				catch(Exception){}
			}
			return m_iValueId;
		}

		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}

		/// <summary>
		/// Follows the same rules as GetValueId for the RuleId parameter, so a bad value yields
		/// rule id 0.
		/// </summary>
		private int GetRuleId()
		{
			int m_iRuleId = 0;
			if(UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
			{
				try
				{
					m_iRuleId = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
				}
				catch(Exception){}
			}
			return m_iRuleId;
		}

		private void GetParameter()
		{
			EnumFlag m_enumFlag = EnumFlag.Init;
			
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objDbProvider);
				m_iIssueTypeId = objRule.GetIssueTypeId();
				m_iFieldConfigurationId = objRule.GetFieldConfigurationId();

				m_enumFromType = objRule.GetFromType();
		
				// A transition rule's field configuration id is loaded as a FieldInTransition to
				// find the owning transition.
				if(m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					FieldInTransition objField = new FieldInTransition(m_iFieldConfigurationId, objDbProvider);
					m_iTransitionId = objField.GetWorkflowTransitionId();
				}
				else
				{
					m_iTransitionId = 0;
				}

				// The project or template and the template flag come from the rule's issue type,
				// not from the rule itself.
				IssueType objIssueType = new IssueType(m_iIssueTypeId, objDbProvider);
				m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
				m_isTemplate = objIssueType.GetIsProjectTemplate();
			}
			catch(ITAException ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				lblComfirm.CssClass = "fontred14B";
				
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";

				m_enumFlag = EnumFlag.ITAException;
				
				if(ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					|| ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					|| ex.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
					|| ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					m_enumFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblComfirm.Text = ERRORPREFIX + ex.Message;
				m_enumFlag = EnumFlag.SystemException;
			}
			finally 
			{
				if (objDbProvider != null) 
				{
					objDbProvider.CloseConnection();
				}
				if(m_enumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx?RuleId=" + GetRuleId());
				}
				else if(m_enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
		
				}
		
			}
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx?RuleId=" + GetRuleId());
		}
		

	}
}
