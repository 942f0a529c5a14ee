/*
 * Lists and toggles the child rules of a When or When-not rule named by the RuleId query
 * parameter. Page_Load calls Initialize, which loads the rule and its issue type, sets up the
 * project tree and error prefix, sets titles on the first request, and binds the grid; it then
 * attaches the grid's checkbox handler. SetRuleIsActive parses the grid's checkbox value and
 * either creates a missing rule or changes an existing rule's active flag, then rebinds the grid.
 * Each step opens its own DbProvider and closes it in finally. "Not exist" errors redirect to
 * Admin.aspx, and other non-ITA exceptions redirect to the error page with a return link to the
 * parent rule.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Summary description for FieldRuleWhenOrWhennotConfigure.
	/// </summary>
	public class FieldRuleWhenOrWhennotConfigure : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;
		protected Dynamsoft.ITA.Framework.ITAGrid grdRule;
		protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
		protected System.Web.UI.WebControls.TextBox txtSortExpression;
		protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
		protected System.Web.UI.WebControls.TextBox checkBoxValue;
		protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
		protected System.Web.UI.WebControls.TextBox Key;
		protected System.Web.UI.WebControls.Label lblMessage;
		protected System.Web.UI.WebControls.Label lblTextMessage;
		protected System.Web.UI.HtmlControls.HtmlAnchor btnReturn;
		protected System.Web.UI.WebControls.Label lblWhen;
		protected TreeView tvwProject;

		#region Define properties

		/// <summary>
		/// Filled by GetParameter and used in the return and error-page URLs; it stays 0 if loading
		/// the rule fails first.
		/// </summary>
		private int m_iParentRuleId = 0;
		private int m_iIssueTypeId = 0;
		private int m_iFieldConfigurationId = 0;

		/// <summary>
		/// Set by InitialErrorMessage and used only for ITAException messages in SetRuleIsActive.
		/// </summary>
		private string ERRORMESSAGEPREFIX = "";

		private string ERRORPREFIX = "Error: ";

		//true:when;false:whennot
		private bool m_isWhen = true;

		//true:template;false:project
		private bool m_isTemplate = true;

		#endregion

		protected System.Web.UI.WebControls.Label lblWhennotMessage;
		protected System.Web.UI.WebControls.Label lblWhenMessage;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessageTitle;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessage_When;
		protected System.Web.UI.HtmlControls.HtmlGenericControl NoteMessage_WhenNot;

		/// <summary>
		/// Taken from the rule's issue type and passed to the tree together with m_isTemplate.
		/// </summary>
		private int m_iProjectOrTemplateId;

		#region Event Handler
		//Set page load event
		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
			grdRule.IsPostBackCheckBoxClick = true;
			// Attached on every request, including postbacks, so a checkbox postback can reach
			// SetRuleIsActive.
			grdRule.CheckBoxClick += new EventHandler(this.SetRuleIsActive);
		}

		//Set Initialize event
		private void Initialize()
		{
			ClearErrorInformation();

			// Must run before LoadTreeData and InitialErrorMessage, because both read fields it
			// sets.
			GetParameter();
			LoadTreeData();

			InitialErrorMessage();

			// Titles are set only on the first request; on postbacks the labels keep their text
			// through view state.
			if(!IsPostBack)
			{
				InitialTitle();
			}

			// The grid is bound on every request, and SetRuleIsActive binds it again after its
			// changes.
			InitGrid();
		}

		//Set InitialTitle event
		private void InitialTitle()
		{
			EnumFlag iEnumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			string strValue = "";

			try
			{
				objDbProvider = new DbProvider();

				// GetRuleId gives 0 when the parameter is missing or not a number.
				Rule objRule = new Rule(GetRuleId(),objDbProvider);

				strValue = GetWhenOrWhennot(objRule, objDbProvider);

				if(m_isWhen)
				{
					// Example: condition field Status with constant Open shows When Status =
					// &quot;Open&quot;,follow rules applied. In the title, the quote after the
					// field name and the word When are added outside HtmlEncode.
					this.lblWhen.Text = "When " + HttpUtility.HtmlEncode(strValue) + ",follow rules applied.";
					lblPageTitle.Text =
						HttpUtility.HtmlEncode("All Rules of " + "\"" + objRule.GetField().EnumFieldDataTypeToString() + "\""
						+ " Field " + "\"" + objRule.GetField().GetFieldName()) + "\"" + " of  When " + HttpUtility.HtmlEncode(strValue);
				}
				else
				{
					this.lblWhen.Text = "When not " + HttpUtility.HtmlEncode(strValue) + ",follow rules applied.";
					lblPageTitle.Text =
						HttpUtility.HtmlEncode("All Rules of " + "\"" + objRule.GetField().EnumFieldDataTypeToString() + "\""
						+ " Field " + "\"" + objRule.GetField().GetFieldName()) + "\"" + " of  WhenNot " + HttpUtility.HtmlEncode(strValue);
				}
			}
			catch(ITAException e)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);

				iEnumFlag = EnumFlag.ITAException;
				// Only these missing-entity codes redirect to Admin.aspx. Any other ITAException
				// leaves the message on the page.
				if(e.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					||e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					||e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					||e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					||e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist


					|| e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iEnumFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);

				iEnumFlag = EnumFlag.SystemException;
			}
			finally
			{
				// The connection is closed before any redirect is issued.
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}

				if(iEnumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + this.m_iParentRuleId);
				}
				else
				{
					if(iEnumFlag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
					}
				}
			}
		}

		/// <summary>
		/// Builds the condition text from the condition field's name and the rule's constant.
		/// Example: field Priority and constant High give Priority = "High". The result is not
		/// encoded, and callers encode it.
		/// </summary>
		private string GetWhenOrWhennot(Rule objRule, DbProvider objDbProvider)
		{
			string strWhen = "";

			Field objField = new Field(objRule.GetConditionFieldId(),objDbProvider);
			strWhen = objField.GetFieldName() + " = \"" + objRule.GetConstantValue() + "\"";

			return strWhen;
		}

		//Set InitGrid event
		private void InitGrid()
		{
			EnumFlag iEnumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;

			try
			{
				objDbProvider = new DbProvider();

				User objUser = AccountController.GetCurrentUser();

				WhenOrWhennotRulePopulate objWhenOrWhennotRulePopulate = new WhenOrWhennotRulePopulate(objUser,GetRuleId(),objDbProvider);

				// Rows are read for the current user and the page rule, sorted by the text in
				// txtSortExpression.
				grdRule.Source = objWhenOrWhennotRulePopulate.GetRulesInWhenOrWhennot(txtSortExpression.Text);
			}
			catch(ITAException e)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);

				if(e.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					||e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					||e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					||e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					||e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist


					|| e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iEnumFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);

				iEnumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}

				if(iEnumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + this.m_iParentRuleId);
				}
				else
				{
					if(iEnumFlag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
					}
				}
			}
		}

		private void InitialErrorMessage()
		{
			// Reads m_isWhen, so it gives the right prefix only after GetParameter has run.
			if( m_isWhen )
				ERRORMESSAGEPREFIX = "Error configuring rule when ";
			else
				ERRORMESSAGEPREFIX = "Error configuring rule whennot ";
		}

		//Set ClearErrorInformation event
		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}


		//Fill the tree
		private void LoadTreeData()
		{
			try
			{
				// The tree is placed at field level using the ids from GetParameter. Errors here
				// are shown but cause no redirect.
				tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field,
					m_iProjectOrTemplateId,
					m_isTemplate,
					m_iIssueTypeId,
					m_iFieldConfigurationId));
			}
			catch(ITAException e)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
			}
		}

		#endregion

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
			this.btnReturn.ServerClick += new System.EventHandler(this.btnReturn_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		
		/// <summary>
		/// add the rules
		/// </summary>
		/// <param name="iRuleType"></param>
		/// <param name="iRuleId"></param>
		/// <param name="isActive"></param>
		/// <param name="objDbProvider"></param>
		private void SetRule(int iRuleType, int iRuleId, bool isActive, DbProvider objDbProvider)
		{
			// Id 0 means no rule of that type exists yet. It is created only when being activated,
			// so unchecking a rule that does not exist does nothing.
			if(iRuleId == 0)
			{
				if(isActive)
				{
					AddRule(iRuleType, objDbProvider);
				}
			}
			else
			{
				Rule objRule = new Rule(iRuleId, objDbProvider);
				SetIsActive(objRule, isActive);
			}
		}

		/// <summary>
		/// set rule's isactive
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SetRuleIsActive(object sender, System.EventArgs e)
		{
			ClearErrorInformation();

			DbProvider objDbProvider = null;

			EnumFlag iEnumFlag = EnumFlag.Init;

			try
			{
				objDbProvider = new DbProvider();

				// Entries are comma-separated, each of the form type#id|flag. For example,
				// 3#0|true adds a type-3 rule, and 3#15|false deactivates rule 15. Any flag other
				// than exactly "true" means inactive.
				if(grdRule.GetCheckBoxValue() != "")
				{
					string strAll = grdRule.GetCheckBoxValue();
					string[] strVector = strAll.Split(',');
					foreach(string s in strVector)
					{
						// An entry without '|' throws here, and the outer catch turns that into an
						// error-page redirect.
						string[] strTemp = s.Split('|');
						bool isActive = false;
						if(strTemp[1].ToString() == "true")
						{
							isActive = true;
						}
						string[] strRule = strTemp[0].Split('#');

						int iRuleType = 0;
						// An unparsable type or id is left as 0 rather than stopping the loop.
						try
						{
							iRuleType = Convert.ToInt32(strRule[0].ToString());
						}
						catch(Exception){}

						int iRuleId = 0;
						try
						{
							iRuleId = Convert.ToInt32(strRule[1].ToString());
						}
						catch(Exception){}

						// All entries share one provider. If one entry throws, the entries before
						// it have already been passed to SetRule and the rest are skipped.
						SetRule(iRuleType, iRuleId, isActive, objDbProvider);
					}
				}

				iEnumFlag = EnumFlag.Success;
			}
			catch(ITAException ex)
			{
				// An ITAException keeps the user on the page with the prefixed message.
				this.lblErrMessage.Text = this.ERRORMESSAGEPREFIX + ": " + ex.Message;
				
				iEnumFlag = EnumFlag.ITAException;
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);

				iEnumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}

				// Only non-ITA exceptions redirect. In every case the stored checkbox text is then
				// cleared and the grid is rebound so it shows the changes.
				if(iEnumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}

				//initial the text
				checkBoxValue.Text = "";
				//initial the Grid
				InitGrid();
			}
		}

		/// <summary>
		/// add rule
		/// </summary>
		/// <param name="iRuleType"></param>
		/// <param name="objDbProvider"></param>
		private void AddRule(int iRuleType, DbProvider objDbProvider)
		{
			// Reloads the page's parent rule and adds a child of the requested type to its Rules
			// collection. The default value depends on the field type: user fields use user
			// variants, Date and DateTime fields use the clock, Integer and Decimal use "0", and
			// other types use "". Unknown types add nothing.
			Rule objRule = new Rule(GetRuleId(), objDbProvider);

			Rules objRules = objRule.GetRules();

			switch((EnumFieldRuleType)iRuleType)
			{
				case EnumFieldRuleType.enumAllowValues:
					if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
					{
						objRules.AddAllowedUserOrGroupRule(true,false);
					}
					else
					{
						objRules.AddAllowedValuesRule();
					}
					break;

				case EnumFieldRuleType.enumCopy:
					if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
					{
						objRules.AddCopyRuleFromUser(0);//0-constantvalue
					}
					else if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
						objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
					{
						objRules.AddCopyRuleFromClock();
					}
					else if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumInteger ||
						objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal)
					{
						objRules.AddCopyRuleFromValue("0");
					}
					else
					{
						objRules.AddCopyRuleFromValue("");
					}
					break;

				case EnumFieldRuleType.enumDefault:
					if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
					{
						objRules.AddDefaultRuleFromUser(0);
					}
					else if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
						objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
					{
						objRules.AddDefaultRuleFromClock();
					}
					else if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumInteger ||
						objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDecimal)
					{
						objRules.AddDefaultRuleFromValue("0");
					}
					else
					{
						objRules.AddDefaultRuleFromValue("");
					}
					break;

				case EnumFieldRuleType.enumEmpty:
					objRules.AddEmptyRule();
					break;

				case EnumFieldRuleType.enumReadOnly:
					objRules.AddReadOnlyRule();
					break;

				case EnumFieldRuleType.enumRequired:
					objRules.AddRequiredRule();
					break;

				case EnumFieldRuleType.enumServerDefault:
					// Date and DateTime fields default to the clock, and every other type defaults
					// to the current user.
					if(objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
						 objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
					{
						objRules.AddServerDefaultRule(EnumServerDefaultType.enumClock);
					}
					else
					{
						objRules.AddServerDefaultRule(EnumServerDefaultType.enumCurrentUser);
					}
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// set rule's isactive
		/// </summary>
		/// <param name="objRule"></param>
		/// <param name="isActive"></param>
		private void SetIsActive(Rule objRule,bool isActive)
		{
			// Maps the rule type to its setter; types not listed here, such as When itself, are
			// left unchanged.
			switch(objRule.GetRuleType())
			{
				case EnumFieldRuleType.enumAllowValues:
					objRule.SetAllowedValuesIsActive(isActive);
					break;

				case EnumFieldRuleType.enumCopy:
					objRule.SetCopyIsActive(isActive);
					break;

				case EnumFieldRuleType.enumDefault:
					objRule.SetDefaultIsActive(isActive);
					break;

				case EnumFieldRuleType.enumEmpty:
					objRule.SetEmptyIsActive(isActive);
					break;

				case EnumFieldRuleType.enumReadOnly:
					objRule.SetReadOnlyIsActive(isActive);
					break;

				case EnumFieldRuleType.enumRequired:
					objRule.SetRequiredIsActive(isActive);
					break;

				case EnumFieldRuleType.enumServerDefault:
					objRule.SetServerDefaultIsActive(isActive);
					break;

				default:
					break;
			}
		}

		private void btnReturn_ServerClick(object sender, System.EventArgs e)
		{
			// m_iParentRuleId is already set, because Page_Load runs before the click handler.
			UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx" + "?RuleId=" + this.m_iParentRuleId);
		}

		/// <summary>
		/// Reads the query string on each call and returns 0 when the value is missing, empty, not
		/// an integer or too large for an int.
		/// </summary>
		private int GetRuleId()
		{
			int iRuleId = 0;

			if(UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
			{
				try
				{
					iRuleId = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
				}
				catch(Exception){}
			}

			return iRuleId;
		}

		/// <summary>
		/// Loads the page rule and its issue type into the page fields. Only rule type enumWhen
		/// sets m_isWhen; any other type is treated as When-not.
		/// </summary>
		private void GetParameter()
		{
			EnumFlag iEnumFlag = EnumFlag.Init;
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();

				Rule objRule = new Rule(GetRuleId(), objDbProvider);
				this.m_iIssueTypeId = objRule.GetIssueTypeId();
				this.m_iFieldConfigurationId = objRule.GetFieldConfigurationId();
				this.m_iParentRuleId = objRule.GetParentRuleId();
				if(objRule.GetRuleType() == EnumFieldRuleType.enumWhen)
					m_isWhen = true;
				else
					m_isWhen = false;

				IssueType objIssueType=new IssueType(this.m_iIssueTypeId,objDbProvider);
				m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
				m_isTemplate = objIssueType.GetIsProjectTemplate();
			}
			catch(ITAException e)
			{
				this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);

				iEnumFlag = EnumFlag.ITAException;
				if(e.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
					||e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
					||e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
					||e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
					||e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
					||e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist


					|| e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					iEnumFlag = EnumFlag.NotExistException;
				}
			}
			catch(Exception ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);

				iEnumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}

				if(iEnumFlag == EnumFlag.SystemException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text,"ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + this.m_iParentRuleId);
				}
				else
				{
					if(iEnumFlag == EnumFlag.NotExistException)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text,"Admin.aspx");
					}
				}
			}
		}
	}
}
