/*
 * Lets a user view and change the default-value rule of one field, identified by the RuleId query
 * parameter. Each request first loads the rule's context (issue type, field configuration, source
 * type, transition, parent rule, project or template) into member fields, and the tree view and
 * redirect URLs are built from those fields. On the first load it then fills the user/group
 * dropdown, shows only the option rows that fit the field's data type, and preselects the rule's
 * current default. On save it writes the chosen default through the Rule object and returns to the
 * rule list, or to the parent rule's page when the rule has a parent. Every database step opens
 * its own DbProvider and closes it in a finally block, where the redirect for any error is also
 * chosen.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Page for configuring the default value rule of a field.
	/// </summary>
	public class FieldRuleDefault : System.Web.UI.Page
	{
        #region ==========Controls==========
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.RadioButton radValue;
        protected System.Web.UI.WebControls.TextBox txtValue;
        protected System.Web.UI.WebControls.DropDownList ddlValue;
        protected System.Web.UI.WebControls.RadioButton radClock;
        protected System.Web.UI.WebControls.RadioButton radCurrentUser;
 
        protected System.Web.UI.WebControls.LinkButton btnSave;
        
        /// <summary>
        /// Table rows for the three default options; InitialRadio shows or hides each row by field
        /// data type, so hiding a row also hides its radio button.
        /// </summary>
        protected HtmlTableRow tdValue;
        protected HtmlTableRow tdClock;
        protected HtmlTableRow tdCurrentUser;
        #endregion
		/// <summary>
		/// Navigation tree; LoadTreeData positions it on every request using the context that
		/// GetParameter loaded.
		/// </summary>
		protected TreeView tvwProject;
        #region ==========Members==========
        /// <summary>
        /// Context of the rule being edited, filled by GetParameter on every request from the rule
        /// and its issue type. These values drive the tree parameters and the redirect URLs.
        /// </summary>
        private int m_iIssueTypeId;
        private int m_iFieldConfigurationId;
        private Field m_objField;
        /// <summary>
        /// Owner of the issue type; m_isTemplate tells whether this id is a project template rather
        /// than a project.
        /// </summary>
        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Set only when the rule comes from a workflow transition; otherwise it is 0.
        /// </summary>
        private int m_iTransitionId;
        /// <summary>
        /// These starting values stay in place when GetParameter fails before it assigns them, so
        /// the tree is then set up as for an issue type in a template.
        /// </summary>
        private bool m_isTemplate = true;
        private EnumFieldsConfigurationFromType m_enumFromType = EnumFieldsConfigurationFromType.enumIssueType;
        /// <summary>
        /// Nonzero when the rule sits under another rule. It selects which page a successful save
        /// or an error returns to.
        /// </summary>
        private int m_iParentRuleId;
        #endregion
        #region ==========Messages==========
        /// <summary>
        /// Used only when saving fails with an ITAException. Every other error message starts with
        /// ERRORPREFIX.
        /// </summary>
        private string ERRORMESSAGEPREFIX = "Error configuring rule \"Default\": ";
		private string ERRORPREFIX = "Error: ";
        #endregion
        
        #region ==========Form Event==========
        private void Page_Load(object sender, System.EventArgs e)
		{
		    // Wired in InitializeComponent. On a postback this runs before btnSave_Click, so the
		    // member fields are filled by the time SetDefault runs.
		    Initialize();
		}
        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            // Clears any message left in view state by an earlier request, so only errors from
            // this request are shown.
            ClearErrorInformation();

            // Must run before LoadTreeData and before the redirects, because both read the member
            // fields that this call fills.
            GetParameter();
            LoadTreeData();
            // Controls are filled only on the first request. On a postback they keep the values
            // the user posted, which SetDefault then reads.
            if (!this.IsPostBack)
            {
                // Must run before InitialValueType, because InitialDefaultType preselects a user
                // or group by searching the dropdown items this call adds.
                InitialDdlValue();
                InitialTitle();
                InitialValueType();

            }
        }
        /// <summary>
        /// Initial page title.
        /// </summary>
        private void InitialTitle()
        {
            DbProvider objDb = null;
            try
            {
                objDb = new DbProvider();
                // m_objField was set by GetParameter; the title is HTML-encoded because field
                // names are shown as text in a label.
                this.lblPageTitle.Text = HttpUtility.HtmlEncode("Default Rule of Field \"" + m_objField.GetFieldName() + "\"");
            }
            catch (ITAException objFieldE)
            {
                lblErrMessage.Text = ERRORPREFIX + objFieldE.Message;
            }
            catch (Exception objE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objE.Message);
            }
            finally
            {
                if (objDb != null)
                {
                    objDb.CloseConnection();
                }
            }
        }
        /// <summary>
        /// Initial value type of rule.
        /// </summary>
        private void InitialValueType()
        {
            DbProvider objDb = null;
            EnumFlag enumFlag = EnumFlag.Init;
            try
            {
                objDb = new DbProvider();
                // Reloads the rule from the RuleId query parameter. The data type chooses which
                // rows are visible, and the stored default type chooses which radio button is
                // checked.
                Rule objRule = new Rule(GetRuleId(), objDb);
                InitialRadio(objRule.GetField().GetFieldDataType());
                InitialDefaultType(objRule);
            }
            catch (ITAException objRuleE)
            {
                lblErrMessage.Text = ERRORPREFIX + objRuleE.Message;
                // A missing rule, field, transition, issue type, project or template sends the
                // user to Admin.aspx. Other ITAExceptions only show the message and leave the page
                // in place.
                if (objRuleE.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
                    objRuleE.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception objE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objE.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDb != null)
                {
                    objDb.CloseConnection();
                }
                // The redirect is chosen after the connection is closed. An unexpected exception
                // returns to the rule list when there is no parent rule, and otherwise to the
                // parent rule's configuration page.
                if (enumFlag == EnumFlag.SystemException)
                {
                    if (this.m_iParentRuleId == 0)
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
                    }
                    else
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
                    }
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
        /// <summary>
        /// Load tree data.
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                // Rules from an issue type's field configuration and rules from a workflow
                // transition sit under different tree nodes. The transition node also needs
                // m_iTransitionId.
                if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
                {
                    TreeViewParameter par = new TreeViewParameter(
                            EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field,
                            m_iProjectOrTemplateId,
                            m_isTemplate,
                            m_iIssueTypeId,
                            m_iFieldConfigurationId);

                    tvwProject.SetTreeViewParameter(par);
                }
                else
                {
                    TreeViewParameter par = new TreeViewParameter(
                                   EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field,
                                   m_iProjectOrTemplateId,
                                   m_isTemplate,
                                   m_iIssueTypeId,
                                   m_iTransitionId,
                                   m_iFieldConfigurationId);

                    tvwProject.SetTreeViewParameter(par);
                }
            }
            catch (ITAException ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
            catch (Exception ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // InitializeComponent wires the Load and Click handlers before the base class raises
            // Init.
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
        /// <summary>
        /// Initial default type of rule.
        /// </summary>
        /// <param name="objRule"></param>
        private void InitialDefaultType(Rule objRule)
        {
            // User fields take their value from the user/group dropdown; all other types use the
            // free-text box.
            if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
            {
                this.txtValue.Visible = false;
                this.ddlValue.Visible = true;
            }
            else
            {
                this.txtValue.Visible = true;
                this.ddlValue.Visible = false;
            }
            // A stored user or group default checks the same "value" radio button as a text
            // constant; only the dropdown selection tells the two apart.
            switch (objRule.GetDefaultType())
            {
                case EnumDefaultType.enumStringValue:
                    this.radValue.Checked = true;
                    if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        // HTML defaults are stored encoded (SetDefault encodes them), so they are
                        // decoded here for editing. For example, a stored "&lt;b&gt;" appears as
                        // "<b>".
                        this.txtValue.Text = HttpUtility.HtmlDecode(objRule.GetConstantValue());
                    }
                    else
                    {
                        this.txtValue.Text = objRule.GetConstantValue();
                    }
                    break;
                case EnumDefaultType.enumUserId:
                    this.radValue.Checked = true;
                    // Builds the same "U_<id>" / "G_<id>" key that InitialDdlValue gives each
                    // item. For example, user id 12 selects the item "U_12".
                    SetDdlValue("U_" + objRule.GetConstantUserOrGroupId());
                    break;
                case EnumDefaultType.enumGroupId:
                    this.radValue.Checked = true;
                    SetDdlValue("G_" + objRule.GetConstantUserOrGroupId().ToString());
                    break;
                case EnumDefaultType.enumClock:
                    this.radClock.Checked = true;
                    break;
                case EnumDefaultType.enumCurrentUser:
                    this.radCurrentUser.Checked = true;
                    break;
            }
        }
        /// <summary>
        /// Initial radio.
        /// </summary>
        /// <param name="enumFieldDataType"></param>
        private void InitialRadio(EnumFieldDataType enumFieldDataType)
        {
            // All three rows start visible, so a data type not listed in the switch offers all
            // three options.
            this.tdValue.Visible = true;
            this.tdClock.Visible = true;
            this.tdCurrentUser.Visible = true;

            switch (enumFieldDataType)
            {
                // User fields can take a fixed user/group or the current user, but not the clock.
                case EnumFieldDataType.enumUser:
                    this.tdClock.Visible = false;
                    break;
                case EnumFieldDataType.enumString:
                // Plain value types can only take a constant value.
                case EnumFieldDataType.enumInteger:
                case EnumFieldDataType.enumDecimal:
                case EnumFieldDataType.enumHTML:
                case EnumFieldDataType.enumPlainText:
                    this.tdClock.Visible = false;
                    this.tdCurrentUser.Visible = false;
                    break;
                case EnumFieldDataType.enumDateTime:
                // Date types can only default to the clock.
                case EnumFieldDataType.enumDate:
                    this.tdValue.Visible = false;
                    this.tdCurrentUser.Visible = false;
                    break;
            }
        }
        /// <summary>
        /// Initial value dropdownlist.
        /// </summary>
        private void InitialDdlValue()
        {
            DbProvider objDb = null;
            UserArray arrUsers = null;
            GroupArray arrGroups = null;
            string strUserName = "";
            string strUserValue = "";
            string strGroupName = "";
            string strGroupValue = "";

            EnumFlag enumFlag = EnumFlag.Init;
            try
            {
                objDb = new DbProvider();
                IssueType objIssueType = new IssueType(m_iIssueTypeId, objDb);
                // The dropdown lists the members of the issue type's owner, which is a project or
                // a project template.
                if (!objIssueType.GetIsProjectTemplate())
                {
                    Project objProject = new Project(objIssueType.GetProjectOrTemplateId(), objDb);
                    arrUsers = objProject.GetProjectMemberUsers();
                    arrGroups = objProject.GetProjectMemberGroups();
                }
                else
                {
                    ProjectTemplate objProjectTemplate = new ProjectTemplate(objIssueType.GetProjectOrTemplateId(), objDb);
                    arrUsers = objProjectTemplate.GetProjectTemplateMemberUsers();
                    arrGroups = objProjectTemplate.GetProjectTemplateMemberGroups();

                }
                ddlValue.Items.Clear();
                // The blank item with value "0" means no selection; SetDefault stores user id 0
                // when it is chosen.
                ddlValue.Items.Add(new ListItem("",  "0"));
                // Groups are listed before users. Each item's value puts a type letter before the
                // id, for example "G_3" or "U_12", and SetDefault splits on '_' to read it back.
                foreach (Group objGroup in arrGroups)
                {
                    strGroupName = objGroup.GetName() + "(Group)";
                    strGroupValue = "G_" + objGroup.GetGroupId().ToString();
                    ddlValue.Items.Add( new ListItem (strGroupName, strGroupValue));
                }
                foreach (User objUser in arrUsers)
                {
                    strUserName = objUser.GetUserName() + "(User)";
                    strUserValue = "U_" + objUser.GetUserId().ToString();
                    ddlValue.Items.Add( new ListItem (strUserName, strUserValue));
                }
            }
            catch (ITAException objUserE)
            {
                lblErrMessage.Text = ERRORPREFIX + objUserE.Message;
                if (objUserE.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
                    objUserE.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception objE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objE.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDb != null)
                {
                    objDb.CloseConnection();
                }
                // Uses the same error handling and redirects as InitialValueType.
                if (enumFlag == EnumFlag.SystemException)
                {
                    if (this.m_iParentRuleId == 0)
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
                    }
                    else
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
                    }
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
        /// <summary>
        /// Set dropdownlist select value.
        /// </summary>
        /// <param name="strSelectValue"></param>
        private void SetDdlValue(string strSelectValue)
        {
            // Selects the first item whose value matches exactly. If nothing matches, for example
            // because the stored user is no longer a member, the selection is left as it is.
            foreach (ListItem li in this.ddlValue.Items)
            {
                if (li.Value == strSelectValue)
                {
                    li.Selected = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Clear error infomation.
        /// </summary>
        private void ClearErrorInformation()
        {
            // Only the error label is cleared; lblMessage is never written in this class.
            lblErrMessage.Text = "";
        }
		#endregion
        #region ==========Events==========
        private void btnSave_Click(object sender, System.EventArgs e)
        {
            // Saving happens only on this postback; the rule is loaded again rather than kept from
            // Page_Load.
            SetDefault();
        }
        #endregion

        /// <summary>
        /// Set default value.
        /// </summary>
        private void SetDefault()
        {
            DbProvider objDb = null;
            EnumFlag enumFlag = EnumFlag.Init;
            try
            {
                objDb = new DbProvider();
                Rule objRule = new Rule(GetRuleId() , objDb);
                // Only one branch applies, chosen by which radio button is checked. If none is
                // checked, nothing is written but the save still counts as successful and the page
                // redirects.
                if (radValue.Checked)
                {
                    if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                    {
                        // A blank or "0" selection stores user id 0 as the default.
                        if (ddlValue.SelectedValue != "" && ddlValue.SelectedValue != "0")
                        {

                            // For example, "G_3" splits into "G" and "3" and stores group 3 as the
                            // default.
                            string[] arrValue = ddlValue.SelectedValue.Split('_');
                            string strDefaultType = (arrValue[0]).ToString();
                            int iUserOrGroupId = 0;

                            try
                            {
                                // A non-numeric or missing id part leaves the id at 0.
                                iUserOrGroupId = Convert.ToInt32(arrValue[1].ToString());
                            }
                            catch (Exception)
                            {
                            }
                            // Any prefix other than "U" is treated as a group.
                            if (strDefaultType == "U")
                            {
                                objRule.SetDefaultUserId(iUserOrGroupId);
                            }
                            else
                            {
                                objRule.SetDefaultGroupId(iUserOrGroupId);
                            }

                        }
                        else
                        {
                            objRule.SetDefaultUserId(0);
                        }
                    }
                    else if (objRule.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        // Encoded here and decoded in InitialDefaultType, so HTML text goes
                        // through the round trip unchanged.
                        objRule.SetDefaultValue(HttpUtility.HtmlEncode(txtValue.Text));
                    }
                    else
                    {
                        objRule.SetDefaultValue(txtValue.Text);
                    }
                }//clock
                else if (radClock.Checked)
                {
                    objRule.SetDefaultClock();
                }
                else if (radCurrentUser.Checked)
                {
                    objRule.SetDefaultCurrentUser();
                }
                // Reached only when no setter threw. It is the only case that leaves the page
                // normally.
                enumFlag = EnumFlag.Success;
            }
            catch (ITAException objCopyE)
            {
                // A business error stays on this page with its message, so the user can correct
                // the input and save again.
                lblErrMessage.Text = ERRORMESSAGEPREFIX + objCopyE.Message;
                enumFlag = EnumFlag.ITAException;
            }
            catch (Exception objE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objE.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDb != null)
                {
                    objDb.CloseConnection();
                }
                // An unexpected exception goes to the error page with no return page given.
                if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text);
                }
                // After a save, the user returns to the same page that the error redirects use.
                if (enumFlag == EnumFlag.Success)
                {
                    if (this.m_iParentRuleId == 0)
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
        /// Get ruleId from querystring.
        /// </summary>
        /// <returns></returns>
        private int GetRuleId()
        {
            // A missing, empty or non-numeric RuleId gives 0. The parameter is parsed again on
            // every call, which happens up to three times per request.
            int iRuleId = 0;
            if (UrlHelper.GetParameter("RuleId") != null &&
                UrlHelper.GetParameter("RuleId") != "")
            {
                try
                {
                    iRuleId = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
                }
                catch (Exception)
                {
                }
            }
            return iRuleId;
        }
        /// <summary>
        /// Get IssueTypeId, ProjectId and isTemplate parameter from DataProvider.
        /// </summary>
        private void GetParameter()
        {
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider objDb = null;
            try
            {
                objDb = new DbProvider();

                Rule objRule = new Rule(GetRuleId(), objDb);
                // All context comes from the rule itself; the query string supplies only RuleId.
                m_objField = objRule.GetField();
                m_iIssueTypeId = objRule.GetIssueTypeId();
                m_iFieldConfigurationId = objRule.GetFieldConfigurationId();
                m_enumFromType = objRule.GetFromType();
                m_iParentRuleId = objRule.GetParentRuleId();
                // For transition rules, m_iFieldConfigurationId is used as the FieldInTransition
                // id to find the transition; issue-type rules have no transition.
                if (this.m_enumFromType == EnumFieldsConfigurationFromType.enumWorkflowTransition)
                {
                    FieldInTransition objFieldInTransition = new FieldInTransition(this.m_iFieldConfigurationId, objDb);
                    this.m_iTransitionId = objFieldInTransition.GetWorkflowTransitionId();
                }
                else
                {
                    this.m_iTransitionId = 0;
                }

                // The issue type tells which project or template owns the rule. It feeds the tree
                // view, and InitialDdlValue reads it again to build the member list.
                IssueType objIssueType = new IssueType(m_iIssueTypeId, objDb);
                m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
                m_isTemplate = objIssueType.GetIsProjectTemplate();
            }
            catch (ITAException objIssueTypeE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objIssueTypeE.Message);
                enumFlag = EnumFlag.ITAException;
                // The same error classes as elsewhere lead to Admin.aspx. Any other ITAException
                // is shown while the page goes on with whatever fields were already assigned.
                if (objIssueTypeE.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
                    objIssueTypeE.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception objE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objE.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDb != null)
                {
                    objDb.CloseConnection();
                }
                // If the rule failed to load, m_iParentRuleId is still 0, so an unexpected
                // exception then returns to the rule list.
                if (enumFlag == EnumFlag.SystemException)
                {
                    if (this.m_iParentRuleId == 0)
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
                    }
                    else
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx?RuleId=" + m_iParentRuleId);
                    }
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
        /// <summary>
        /// Get url parameter string that included FieldConfigurationId,FromType.
        /// </summary>
        /// <returns></returns>
        private string GetUrlParameter_withRule()
        {
            // Builds the query string for the rule list. For example, configuration 7 from an
            // issue type gives "FieldConfigurationId=7&IsFromIssueType=1", and from a transition
            // gives "FieldConfigurationId=7&IsFromIssueType=0".
            string strUrlParameter = "";
            strUrlParameter += "FieldConfigurationId=" + this.m_iFieldConfigurationId;
            if (this.m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
            {
                strUrlParameter += "&IsFromIssueType=1";
            }
            else
            {
                strUrlParameter += "&IsFromIssueType=0";
            }

            return strUrlParameter;
        }
	}
}
