/*
 * Lets a user edit how a field's "Copy" rule fills in its value: with a fixed text or user/group,
 * with another field's value, with the clock, or with the current user. On every request,
 * Initialize loads the rule named by the RuleId query parameter, keeps its field, issue type,
 * field configuration, source type and parent rule in page fields, and points the project tree at
 * the matching node. On the first load only, it fills the user/group and source-field lists, sets
 * the title, shows the radio rows that suit the field's data type, and checks the rule's stored
 * choice. Saving calls the Rule setter that matches the checked radio, then returns to the rule
 * list, or to the parent rule's When/When-not page when the rule has a parent. Each step opens its
 * own DbProvider and closes it in finally before any redirect.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZedGraph;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// FieldRuleCopy 的摘要说明。
	/// </summary>
	public class FieldRuleCopy : System.Web.UI.Page
	{
		/// <summary>
		/// Prefix for business-rule errors raised while saving in SetCopy; the loading steps use
		/// ERRORPREFIX instead.
		/// </summary>
		private string ERRORMESSAGEPREFIX = "Error configuring rule \"Copy\": ";
// HTML元素
//----------------------------------------------------------------	
       //页面标题
		protected System.Web.UI.WebControls.Label lblPageTitle;
       // 错误日志
		protected System.Web.UI.WebControls.Label lblErrMessage;
        // 操作信息
		protected System.Web.UI.WebControls.Label lblMessage;

		/// <summary>
		/// Each radio button picks one copy source. radValue goes with txtValue for most fields or
		/// ddlValue for user fields, and radField goes with ddlField.
		/// </summary>
		protected System.Web.UI.WebControls.RadioButton radValue;
		protected System.Web.UI.WebControls.LinkButton btnSave;
		protected System.Web.UI.WebControls.RadioButton radClock;
		protected System.Web.UI.WebControls.RadioButton radField;
		protected System.Web.UI.WebControls.RadioButton radCurrentUser;
		protected System.Web.UI.WebControls.TextBox txtValue;
		/// <summary>
		/// Item values are "G_&lt;id&gt;" for groups and "U_&lt;id&gt;" for users, after a blank
		/// first item whose value is "0".
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList ddlValue;
		/// <summary>
		/// Item values are source field ids as strings, after a blank first item whose value is
		/// "0".
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList ddlField;

		/// <summary>
		/// Table rows that wrap each radio choice; InitialRadio hides the rows that don't fit the
		/// field's data type.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlTableRow tdValue;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdField;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdClock;
		protected System.Web.UI.HtmlControls.HtmlTableRow tdCurrentUser;		

//-----------------------------------------
		//project列表
		protected TreeView tvwProject;
        //错误提示前缀
        private string ERRORPREFIX = "Error: ";

        //IssueType Id
		private int m_iIssueTypeId;
		/// <summary>
		/// Defaults hold only until GetParameter overwrites them from the rule and its issue type,
		/// which happens on every request.
		/// </summary>
		private bool m_isTemplate = true;
		private int m_iFieldConfigurationId;
		/// <summary>
		/// Decides which tree node LoadTreeData shows and the IsFromIssueType flag in return links.
		/// </summary>
		private EnumFieldsConfigurationFromType m_enumFromType = EnumFieldsConfigurationFromType.enumIssueType;
		/// <summary>
		/// Read only by InitialTitle for the heading.
		/// </summary>
		private Field m_objField;
		private int m_iProjectOrTemplateId;
		/// <summary>
		/// Set only when the rule comes from a workflow transition; otherwise 0.
		/// </summary>
		private int m_iTransitionId;
		/// <summary>
		/// 0 means the rule has no parent, so return links go to the rule list; otherwise they go
		/// to the parent's When/When-not page.
		/// </summary>
		private int m_iParentRuleId;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Initialize();
		}

        /// <summary>
        /// 页面加载
        /// </summary>
		private void Initialize()
		{
			// Label text is kept in view state, so it is cleared first to keep a message from an
			// earlier request from showing again.
			ClearErrorInformation();
			// Must run before LoadTreeData and the Initial* methods, since they all read the page
			// fields it sets.
			GetParameter();
			LoadTreeData();

			// On postback the lists and radio states come back from view state and the posted
			// form, and Page_Load runs before btnSave_Click, so rebuilding them here would wipe
			// the user's choice before it is saved.
			if (!IsPostBack)
			{		
				// The two lists must be filled before InitialValueType, because InitialCopyType
				// selects items in them by value.
				InitialDdlValue();
				InitialDdlField();
				InitialTitle();
				InitialValueType();
			}		
		}

		/// <summary>
		/// 绑定页面标题
		/// </summary>
		private void InitialTitle()
		{
			DbProvider objProvider = null;
			try
			{
				objProvider = new DbProvider();
				// The field name is HTML-encoded because it is shown in a label.
				lblPageTitle.Text = HttpUtility.HtmlEncode("Copy Rule of Field \"" + m_objField.GetFieldName() + "\"");
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);		
			}
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);	
			}
			finally
			{
				if (objProvider != null)
				{
					objProvider.CloseConnection();
				}
			}
		}
		
		/// <summary>
		///   绑定RadioButton值
        ///   TextBox和DropDownList是RadioButton的值
		/// </summary>
		private void InitialValueType()
		{
			DbProvider objProvider = null;
			// Init means no redirect: it stays that way on success and for ITAException kinds
			// outside the "not exist" list, which leave only the message on the label.
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				objProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objProvider);

				// Rows are shown or hidden for the field's data type before the stored choice is
				// checked.
				InitialRadio(objRule.GetField().GetFieldDataType());

				// 绑定页面元素
				InitialCopyType(objRule);
			}
			// 页面加载时的错误不能停留在页面上
			catch(ITAException ae)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ae.Message);
				// Missing rule, field, transition, issue type, project or template all send the
				// user to Admin.aspx in the finally block.
				if (ae.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType 
					|| ae.GetExceptionEnum() == EnumITAException.enumTransitionNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}	
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);	
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objProvider != null)
				{
					objProvider.CloseConnection();
				}
				
				// Redirects happen only after the connection is closed; the return link depends on
				// whether the rule has a parent.
				if (enumFlag == EnumFlag.SystemException)
				{
					if (m_iParentRuleId == 0)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
					}
					else
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
					}
				}
				// 不存在异常将会记在Admin.aspx跳转后的页面上
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}						
		}

		/// <summary>
		/// 绑定radio按钮
		/// </summary>
		/// <param name="objRule"></param>
		private void InitialCopyType(Rule objRule)
		{
			// User fields pick a user or group from ddlValue; every other type types a value into
			// txtValue.
			if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
			{
				txtValue.Visible = false;
				ddlValue.Visible = true;
			}
			else
			{
				txtValue.Visible = true;
				ddlValue.Visible = false;
			}

			// The stored copy type decides which radio is checked and which list item is selected;
			// an unknown type leaves every radio unchecked.
			switch (objRule.GetCopyType())
            {   
				case EnumCopyType.enumStringValue:
					radValue.Checked = true;
					//如果是HTML类型的文本，则需解码
					if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
					{
						// SetCopy stores HTML constants encoded, so they are decoded for editing;
						// for example "&lt;b&gt;" shows as "<b>".
						txtValue.Text = HttpUtility.HtmlDecode(objRule.GetConstantValue());
					}
					else
					{
						txtValue.Text = objRule.GetConstantValue();
					}
					break;
                case EnumCopyType.enumUserId:
					radValue.Checked = true;
					// Builds the same "U_<id>" form that InitialDdlValue uses, so user 7 selects
					// item "U_7"; if no item matches, nothing is selected.
					SetDdlValue("U_" + objRule.GetConstantUserOrGroupId());
					break;
				case EnumCopyType.enumGroupId:
					radValue.Checked = true;
					SetDdlValue("G_" + objRule.GetConstantUserOrGroupId().ToString());
					break;
				case EnumCopyType.enumFromField:
					radField.Checked = true;
					// Matches the id string against ddlField values, so source field 12 selects
					// the item with value "12".
					SetDdlField(objRule.GetFromFieldId().ToString());
					break;
                case EnumCopyType.enumClock:
					radClock.Checked = true;
					break;
                case EnumCopyType.enumCurrentUser:
					radCurrentUser.Checked = true;
					break;
				default:
					break;
			}


		}
		
		/// <summary>
		///  设置页面元素显示情况
		/// </summary>
		/// <param name="enumFieldDataType"></param>
		private void InitialRadio(EnumFieldDataType enumFieldDataType)
		{
			// All four rows are shown first, then some are hidden by type; data types not listed
			// below keep all four.
			tdValue.Visible = true;
			tdField.Visible = true;
			tdClock.Visible = true;
			tdCurrentUser.Visible = true;

			switch (enumFieldDataType)
			{
				// User fields may take a fixed user/group, another field, or the current user, but
				// not the clock.
				case EnumFieldDataType.enumUser:
					tdClock.Visible = false;
					break;
				// Text and number fields may only take a fixed value or another field's value.
				case EnumFieldDataType.enumString:
				case EnumFieldDataType.enumInteger:
				case EnumFieldDataType.enumDecimal:
				case EnumFieldDataType.enumHTML:
				case EnumFieldDataType.enumPlainText:
					tdClock.Visible = false;
					tdCurrentUser.Visible = false;
					break;
				// Date fields may take another field's value or the clock, but not a fixed value
				// or the current user.
				case EnumFieldDataType.enumDateTime:
				case EnumFieldDataType.enumDate:
					tdValue.Visible = false;
					tdCurrentUser.Visible = false;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 绑定ddlValue下拉框
		/// </summary>
		private void InitialDdlValue()
		{
			DbProvider objProvider = null;
            UserArray arrUser = null;
            GroupArray arrGroups = null;
            string strUserName = "";
            string strUserValue = "";
            string strGroupName = "";
            string strGroupValue = "";
            EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				objProvider = new DbProvider();
				IssueType objIssueType = new IssueType(m_iIssueTypeId, objProvider);
				// Members come from the project, or from the template when the issue type belongs
				// to a project template.
				if (!objIssueType.GetIsProjectTemplate())
				{	
					Project objProject = new Project(objIssueType.GetProjectOrTemplateId(),objProvider);
                    arrUser = objProject.GetProjectMemberUsers();
					arrGroups = objProject.GetProjectMemberGroups();
				}
				else
				{
					ProjectTemplate objTemplate = new ProjectTemplate(objIssueType.GetProjectOrTemplateId(),objProvider);
					arrUser = objTemplate.GetProjectTemplateMemberUsers();
					arrGroups = objTemplate.GetProjectTemplateMemberGroups();
				}

				ddlValue.Items.Clear();
                // The blank "0" item comes first; SetCopy treats it as no user chosen.
                ddlValue.Items.Add(new ListItem("", "0"));
				// Groups are listed before users, and the "G_"/"U_" prefix keeps equal ids apart,
				// so group 3 is "G_3" and user 3 is "U_3".
				foreach(Group objGroup in arrGroups)
				{
					strGroupName = objGroup.GetName() + "(Group)";
					strGroupValue = "G_" + objGroup.GetGroupId().ToString();
					ddlValue.Items.Add(new ListItem(strGroupName,strGroupValue));
				}

				foreach(User objUser in arrUser)
				{
					strUserName = objUser.GetUserName() + "(User)";
					strUserValue = "U_" + objUser.GetUserId().ToString();
					ddlValue.Items.Add(new ListItem(strUserName,strUserValue));
				}
			}
				// 页面加载时的错误不能停留在页面上
			catch(ITAException ae)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ae.Message);	
				// This method loads no Rule, so enumRuleNotExist is not in its list.
				if (ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType 
					|| ae.GetExceptionEnum() == EnumITAException.enumTransitionNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}	
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);	
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objProvider != null)
				{
					objProvider.CloseConnection();
				}
				
				if (enumFlag == EnumFlag.SystemException)
				{
					if (m_iParentRuleId == 0)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
					}
					else
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
					}
				}
					// 不存在异常将会记在Admin.aspx跳转后的页面上
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}						
		}

		/// <summary>
		/// 对代码指定的用户值，设置ddlValue下拉的选中项
		/// </summary>
		/// <param name="strSelectValue"></param>
		private void SetDdlValue(string strSelectValue)
		{
			// Stops at the first item whose value matches; if none matches, the selection stays as
			// it was.
			foreach(ListItem item in ddlValue.Items)
			{
				if (item.Value == strSelectValue)
				{
					item.Selected = true;
					break;
				}
			}
		}

		/// <summary>
		/// 绑定从字段值下拉框中拷贝时字段来源下拉框
		/// </summary>
		private void InitialDdlField()
		{
			DbProvider objProvider = null;
			FieldArray arrFields = new FieldArray();
			EnumFlag enumFlag = EnumFlag.Init;
			try
			{
				// The list is cleared and given its blank item before the database is read, so it
				// still has that item if loading fails.
				ddlField.Items.Clear();
				ddlField.Items.Add(new ListItem("", "0"));

				objProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objProvider);
				// The rule supplies the fields that may act as copy sources, each added by name
				// with its id as the value.
				arrFields = objRule.GetFieldsForCopy();
				foreach(Field objField in arrFields)
				{
					ddlField.Items.Add(new ListItem(objField.GetFieldName(), objField.GetFieldId().ToString()));
				}	

			}
				// 页面加载时的错误不能停留在页面上
			catch(ITAException ae)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ae.Message);
				if (ae.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType 
					|| ae.GetExceptionEnum() == EnumITAException.enumTransitionNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}	
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objProvider != null)
				{
					objProvider.CloseConnection();
				}
				
				if (enumFlag == EnumFlag.SystemException)
				{
					if (m_iParentRuleId == 0)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
					}
					else
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
					}
				}
					// 不存在异常将会记在Admin.aspx跳转后的页面上
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}						
		}

		/// <summary>
		/// 设置ddlField的选中项
		/// </summary>
		/// <param name="strSelectField"></param>
		private void SetDdlField(string strSelectField)
		{
			foreach(ListItem item in ddlField.Items)
			{
				if (item.Value == strSelectField)
				{
					item.Selected = true;
					break;
				}
			}
		}

        /// <summary>
        /// 清空错误显示
        /// </summary>
		private void ClearErrorInformation()
		{
			lblErrMessage.Text = "";
		}

		private void LoadTreeData()
		{
			try
			{
				// Rules from an issue type's field configuration and rules from a workflow
				// transition use different tree nodes; only the transition node needs
				// m_iTransitionId.
				if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iFieldConfigurationId));
				}
				else
				{
					tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iTransitionId, m_iFieldConfigurationId));
				}
			}
			catch(ITAException ex)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);		
			}
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);	
			}
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load and Click handlers are
			// attached before those events fire.
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SetCopy();
		}

		/// <summary>
		/// 设置Copy值
		/// </summary>
		private void SetCopy()
		{
			DbProvider objProvider = null;
			EnumFlag enumFlag = EnumFlag.Init;		
			try
			{
				objProvider = new DbProvider();
				// The rule is loaded again from the RuleId query parameter, so each save works on
				// the stored rule rather than on page state.
				Rule objRule = new Rule(GetRuleId(), objProvider);

				// 根据具体被选中的单选按钮完成各复制方式的设置
				if (radValue.Checked)
				{
					// 如果是用户类型字段，则调用SetCopyUserId方法设置用户(组）ID
					if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
					{
						// An empty or "0" selection means no user or group was picked, which is
						// saved as user id 0.
						if (ddlValue.SelectedValue != "" && ddlValue.SelectedValue != "0")
						{
							// "U_12" splits into "U" and "12", which gives iValueId 12; a part
							// that isn't a number leaves iValueId at 0.
							string[] arrUserGroup = ddlValue.SelectedValue.Split('_');
							string strType = arrUserGroup[0].ToString();
							int iValueId = 0;
							try
							{
								iValueId = Convert.ToInt32(arrUserGroup[1].ToString());
							}
							catch(Exception)
							{}

							// Any prefix other than "U" is treated as a group.
							if (strType == "U")
							{
								objRule.SetCopyUserId(iValueId);
							}
							else
							{
								objRule.SetCopyGroupId(iValueId);
							}
						}
						// 如果没有选择值，则作为设置用户ID为0处理
						else
						{
							objRule.SetCopyUserId(0);
						}

					}
					// 如果是HTML类型字段，则编码后调用SetCopyValue方法
					else if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
					{
						// HTML text is encoded before storing; InitialCopyType decodes it when the
						// page is loaded again.
						objRule.SetCopyValue(HttpUtility.HtmlEncode(txtValue.Text));
					}
					// 如果是其它类型字段，则调用SetCopyValue方法
					else
					{
						objRule.SetCopyValue(txtValue.Text);
					}
				}
				else if (radField.Checked)
				{
					int iFromFieldId = 0;
					try
					{
						// An empty or non-numeric selection leaves iFromFieldId at 0, and the
						// check below turns that into an error shown on the page.
						iFromFieldId = Convert.ToInt32(ddlField.SelectedValue);
					}
					catch(Exception)
					{}
					if (iFromFieldId == 0)
					{
						throw new ITAException(EnumITAException.enumRuleCopyCannotCopyNone);
					}

					objRule.SetCopyFromFieldId(iFromFieldId);
				}
				else if (radClock.Checked)
				{
					objRule.SetCopyClock();
				}
				else if (radCurrentUser.Checked)
				{
                    objRule.SetCopyCurrentUser();
				}

				// Reached only when no exception was thrown, including when no radio is checked
				// and no setter ran.
				enumFlag = EnumFlag.Success;
			}	
			catch(ITAException ae)
			{
				// Business-rule errors keep the user on the page with the message so the input can
				// be corrected.
				lblErrMessage.Text = ERRORMESSAGEPREFIX + ae.Message;
				enumFlag = EnumFlag.ITAException;
			}	
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objProvider != null)
				{
					objProvider.CloseConnection();
				}
				
				if (enumFlag == EnumFlag.SystemException)
				{
					// System errors go to the error page with no return link.
					UrlHelper.RedirectErrorPage(lblErrMessage.Text);
				}
				else if (enumFlag == EnumFlag.Success)
				{
					if (m_iParentRuleId == 0)
					{
						UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
					}
					else
					{
						UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
					}
				}
			}	
		}

		/// <summary>
		/// Gives 0 when RuleId is missing, empty or not a number.
		/// </summary>
		private int GetRuleId()
		{
			int iRuleId = 0;
			// 获得rule ID
			if (UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
			{
				try
				{
					iRuleId = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
				}
				catch(Exception)
				{}
			}
			return iRuleId;
		}

		/// <summary>
        /// 获得参数
		/// </summary>
		private void GetParameter()
		{
			EnumFlag enumFlag = EnumFlag.Init;
			DbProvider objProvider = null;
			try
			{
				objProvider = new DbProvider();
				Rule objRule = new Rule(GetRuleId(), objProvider);
				// Each value read here feeds the tree, the return links and the member lists later
				// in the request.
				m_objField = objRule.GetField();
				m_iIssueTypeId = objRule.GetIssueTypeId();
				m_iFieldConfigurationId = objRule.GetFieldConfigurationId();
				m_enumFromType = objRule.GetFromType();
				m_iParentRuleId = objRule.GetParentRuleId();
				// For transition rules, the field configuration id is used to load the
				// FieldInTransition record that holds the transition id.
				if (m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
				{
					FieldInTransition objFieldInTransition = new FieldInTransition(m_iFieldConfigurationId, objProvider);
					m_iTransitionId = objFieldInTransition.GetWorkflowTransitionId();
				}
				else
				{
					m_iTransitionId = 0;
				}

				IssueType objIssueType = new IssueType(m_iIssueTypeId,objProvider);
				m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
				m_isTemplate = objIssueType.GetIsProjectTemplate();
			}
			// 页面加载时的错误不能停留在页面上
			catch(ITAException ae)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ae.Message);
				// ITAException kinds outside the "not exist" list leave only the message on the
				// label, with no redirect.
				enumFlag = EnumFlag.ITAException;
				if (ae.GetExceptionEnum() == EnumITAException.enumRuleNotExist
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType 
					|| ae.GetExceptionEnum() == EnumITAException.enumTransitionNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist 
					|| ae.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
				{
					enumFlag = EnumFlag.NotExistException;
				}
			}	
			catch(Exception sysException)
			{
				lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + sysException.Message);	
				enumFlag = EnumFlag.SystemException;
			}
			finally
			{
				if (objProvider != null)
				{
					objProvider.CloseConnection();
				}
				// If the failure came before GetParentRuleId ran, m_iParentRuleId is still 0 and
				// the return link is the rule list.
				if (enumFlag == EnumFlag.SystemException)
				{
					if (m_iParentRuleId == 0)
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
					}
					else
					{
						UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
					}
				}
					// 不存在异常将会记在Admin.aspx跳转后的页面上
				else if (enumFlag == EnumFlag.NotExistException)
				{
					UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
				}
			}									
		}

		/// <summary>
		/// Builds the query string for the rule list; for example, configuration 5 from an issue
		/// type gives "FieldConfigurationId=5&amp;IsFromIssueType=1".
		/// </summary>
		private string GetUrlParameter_withRule()
		{
			string strReturn = "";
			
			strReturn += "FieldConfigurationId=" + m_iFieldConfigurationId;
			if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
			{
				strReturn += "&IsFromIssueType=1";
			}
			else
			{
				strReturn += "&IsFromIssueType=0";
			}
			return strReturn;
		}
    }
}
