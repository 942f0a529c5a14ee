/*
 * Shows a confirmation page for deleting one when or whennot condition of a field rule, and
 * deletes that condition when the user confirms. Every request, postbacks included, runs
 * Initialize. It reads the rule id from the URL, loads the rule and its issue type into fields,
 * sets up the project tree, then builds the confirmation text and the error prefix. Yes runs
 * DeleteCondition, and No or a successful delete goes back to the parent rule's condition list.
 * Each database step opens its own DbProvider and closes it in a finally block.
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
	public class FieldRuleWhenOrWhennotDelete : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected System.Web.UI.WebControls.Label lblComfirm;
		protected System.Web.UI.WebControls.LinkButton btnYes;
		protected System.Web.UI.WebControls.LinkButton btnNo;
		protected TreeView tvwProject;

		/// <summary>
		/// Filled by InitialErrorMessage on every load and read only by DeleteCondition, so a Yes
		/// postback always sees it set.
		/// </summary>
		private String ERRORMESSAGEPREFIX = "";
		/// <summary>
		/// Used in every return and redirect URL; it stays 0 if GetParameter fails before reading
		/// the rule.
		/// </summary>
		private int m_iParentRuleId;
		private String ERRORPREFIX = "Error: ";
		/// <summary>
		/// Any rule type other than enumWhen is treated as whennot, which picks both the
		/// confirmation wording and the error prefix.
		/// </summary>
		private bool m_isWhen = true;
		private int m_iIssueTypeId;
		private int m_iFieldConfigurationId;
		/// <summary>
		/// Together with m_isTemplate, m_iIssueTypeId and m_iFieldConfigurationId, this selects the
		/// tree node LoadTreeData opens; all four come from GetParameter.
		/// </summary>
		private int m_iProjectOrTemplateId;
		private bool m_isTemplate = true;

		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.HtmlControls.HtmlImage imgIcon;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}
		#region initialize
		/// <summary>
		/// GetParameter must run before the later steps, because LoadTreeData, InitialMessage and
		/// InitialErrorMessage read the fields it fills.
		/// </summary>
		private void Initialize()
		{
			ClearErrorInformation();
			GetParameter();
			LoadTreeData();
			InitialMessage();
			InitialErrorMessage();
		}

		private void InitialErrorMessage()
		{
			if(m_isWhen)
			{
				ERRORMESSAGEPREFIX = "Error deleting when condition ";
			}
			else
			{
				ERRORMESSAGEPREFIX = "Error deleting whennot condition ";
			}		
		}
		/// <summary>
		/// Loads the rule again on its own connection so the question can quote the condition, for
		/// example Delete the when condition "Priority = "High""?
		/// </summary>
		private void InitialMessage()
		{
			#region 定义flag
			EnumFlag enumResult = EnumFlag.Init;
			#endregion
			DbProvider dbProvider = null;
			string sWhenOrWhennot = "";
			try
			{
				dbProvider = new DbProvider();
				Rule rule = new Rule(GetRuleId(), dbProvider);
				sWhenOrWhennot = GetWhenOrWhennot(rule,dbProvider);
				if(m_isWhen)
				{
					lblComfirm.Text = "Delete the when condition \"" + HttpUtility.HtmlEncode(sWhenOrWhennot) +"\"?";
				}
				else
				{
					lblComfirm.Text = "Delete the whennot condition \"" + HttpUtility.HtmlEncode(sWhenOrWhennot) +"\"?";
				}

			}
			catch(ITAException errITA)
			{
				// For an ITAException the page stays on screen as an error view: the Yes button is
				// hidden and No becomes Return.
				lblComfirm.Text = ERRORPREFIX + errITA.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				enumResult = EnumFlag.ITAException;
				// These codes mean the rule or something it depends on no longer exists, so the
				// page sends the user to Admin.aspx instead of staying here.
				if(errITA.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					||errITA.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					||errITA.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					||errITA.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					||errITA.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					||errITA.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					||errITA.GetExceptionEnum() ==EnumITAException.enumProjectNotExist
					||errITA.GetExceptionEnum() ==EnumITAException.enumProjectOrTemplateNotExist
					||errITA.GetExceptionEnum() ==EnumITAException.enumProjectTemplateNotExist)
				{
					enumResult = EnumFlag.NotExistException;
				}
			}
			catch(Exception err)
			{
				lblComfirm.Text = ERRORPREFIX + err.Message;
				enumResult = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				// The redirects sit in finally, so they happen only after the connection is
				// closed; a plain ITAException causes no redirect and the error view is shown.
				if(enumResult  == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
				}
				else if(enumResult == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
			
		}
		private void ClearErrorInformation()
		{
			lblErrMessage.Text  = "";
		}

		/// <summary>
		/// Builds the text name = "value" from the rule's condition field and constant; a field
		/// named Priority with constant High gives Priority = "High". The result is not encoded, so
		/// callers encode it.
		/// </summary>
		private string GetWhenOrWhennot(Rule objRule, DbProvider objDbProvider)
		{
			string sResult = "";

			Field  field = new Field(objRule.GetConditionFieldId(), objDbProvider);
			sResult = field.GetFieldName() + " = \"" + objRule.GetConstantValue() + "\"";

			return sResult;
		}

		/// <summary>
		/// A failure here only fills lblErrMessage and does not stop the rest of Initialize.
		/// </summary>
		private void LoadTreeData()
		{
			try
			{
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iFieldConfigurationId));
			}
			catch(ITAException errITA)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + errITA.Message);
			}
			catch(Exception err)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + err.Message);
			}
		}
		#endregion
		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET 窗体设计器所必需的。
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
			this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
			this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Runs on the Yes postback, after Page_Load has already filled the fields from the same
		/// RuleId.
		/// </summary>
		private void DeleteCondition()
		{
			#region 定义flag
			EnumFlag enumResult = EnumFlag.Init;
			#endregion
			string sWhenOrWhennot = "";
			DbProvider dbProvider = null;
			
			try
			{
				dbProvider = new DbProvider();
				Rule rule = new Rule(GetRuleId(), dbProvider);
				// The condition text is read before Delete so an error message can still name the
				// condition; if the lookup itself fails, the quoted name is empty.
				sWhenOrWhennot = GetWhenOrWhennot(rule,dbProvider);
				rule.Delete();
				
				enumResult = EnumFlag.Success;
			}
			catch(ITAException errITA)
			{
				// Unlike the load-time handlers, this does not check for not-exist codes, so every
				// ITAException here leaves the user on the error view.
				lblComfirm.Text = ERRORMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(sWhenOrWhennot) + "\": " + errITA.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				enumResult = EnumFlag.ITAException;

			}
			catch(Exception err)
			{
				lblComfirm.Text = ERRORPREFIX + err.Message;
				enumResult = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				// Only a successful delete returns to the parent rule's list without an error
				// page.
				if(enumResult == EnumFlag.Success)
				{
					UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
				}
				else if(enumResult == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
				}

			}
		}
		/// <summary>
		/// Returns 0 when RuleId is missing, empty or not a valid Int32; for example "12" gives 12
		/// and "abc" gives 0.
		/// </summary>
		private int GetRuleId()
		{
			int iResult = 0;
			// Checking for an empty value first avoids a conversion that would fail for "",
			// although the catch would also turn that case into 0.
			if(UrlHelper.GetParameter("RuleId") !=null && UrlHelper.GetParameter("RuleId") != "")
			{
				try
				{
					iResult = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
				}
				catch (Exception){}
			}
			return iResult;
		}
		private void GetParameter()
		{
			#region 定义flag
			EnumFlag enumResult = EnumFlag.Init;
			#endregion
			DbProvider dbProvider = null;
			try
			{
				dbProvider = new DbProvider();
				Rule rule = new Rule(GetRuleId(), dbProvider);
				m_iIssueTypeId = rule.GetIssueTypeId();
				m_iFieldConfigurationId = rule.GetFieldConfigurationId();
				m_iParentRuleId = rule.GetParentRuleId();
				// The rule's type decides m_isWhen, and its issue type gives the project or
				// template that owns it.
				if(rule.GetRuleType() == EnumFieldRuleType.enumWhen)
				{
					m_isWhen = true;
				}
				else
				{
					m_isWhen = false;
				}
				IssueType issueType = new IssueType(m_iIssueTypeId, dbProvider);
				m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
				m_isTemplate = issueType.GetIsProjectTemplate();
			}
			catch(ITAException errITA)
			{
				lblComfirm.Text = ERRORPREFIX + errITA.Message;
				lblComfirm.CssClass = "fontred14B";
				btnYes.Visible = false;
				btnNo.Text = "Return";
				lblPageTitle.Text = "Sorry";
				imgIcon.Src = "../../images/errorIcon.gif";
				enumResult = EnumFlag.ITAException;
				if(errITA.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					||errITA.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					||errITA.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					||errITA.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					||errITA.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					||errITA.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					||errITA.GetExceptionEnum() ==EnumITAException.enumProjectNotExist
					||errITA.GetExceptionEnum() ==EnumITAException.enumProjectOrTemplateNotExist
					||errITA.GetExceptionEnum() ==EnumITAException.enumProjectTemplateNotExist)
				{
					enumResult = EnumFlag.NotExistException;
				}
			}
			catch(Exception err)
			{
				lblComfirm.Text = ERRORPREFIX + err.Message;
				enumResult = EnumFlag.SystemException;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
				// A system error still links back to the parent rule list, using m_iParentRuleId
				// as far as it was read.
				if(enumResult  == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
				}
				else if(enumResult == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblComfirm.Text, "Admin.aspx");
				}
			}
		}

		private void btnYes_Click(object sender, System.EventArgs e)
		{
			DeleteCondition();
		}

		private void btnNo_Click(object sender, System.EventArgs e)
		{
			// Cancelling deletes nothing and returns to the parent rule's condition list, which
			// also serves as the Return action on the error view.
			UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
		}
	}
}
