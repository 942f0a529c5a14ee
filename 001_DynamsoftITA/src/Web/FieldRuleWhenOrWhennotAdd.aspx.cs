/*
 * Serves the page that adds a "When" or "WhenNot" condition to an existing field rule named by the
 * RuleId query parameter. On every request GetParameter loads that rule through Rule and IssueType
 * and fills the page fields (field, issue type, field configuration, project or template, rule
 * kind). The tree, error prefix, title and field list then read those fields. Saving builds a
 * Rules object from the same values and adds the condition chosen by the rule kind. Each database
 * step opens its own DbProvider and closes it in finally before choosing a redirect from an
 * outcome flag.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;

namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// class name : FieldRuleWhenOrWhennotAdd
    /// function description ：this class is for fieldRuleWhenOrWhennotAdd
    /// version : ITA v1.0.1.
    /// </summary>
    public class FieldRuleWhenOrWhennotAdd : System.Web.UI.Page
    {
        protected Label lblPageTitle;
        protected Label lblErrMessage;
        protected LinkButton btnSave;
        protected HtmlInputText txtValue;
        protected DropDownList ddlField;
        protected LinkButton btnCancel;
        protected TreeView tvwProject;

        /// <summary>
        /// Is When or WhenNot
        /// </summary>
        private bool m_isWhen = true;
        /// <summary>
        /// Is the current project or template
        /// </summary>
        private bool m_isTemplate = true;
        /// <summary>
        /// the error message prefix string
        /// </summary>
        private string ERRORMESSAGEPREFIX = "";
        /// <summary>
        /// the error message prefix string
        /// </summary>
        private string ERRORPREFIX = "Error: ";
        /// <summary>
        /// the page load event
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            Initialize();
        }
        /// <summary>
        /// Initialize 
        /// </summary>
        private void Initialize()
        {
            // Order matters: GetParameter sets the values that LoadTreeData, InitialErrorMessage
            // and InitialTitle read, so it runs first. The tree and error prefix are rebuilt on
            // every request, postbacks included. The title and field list are filled only on the
            // first request.
            ClearErrorInformation();
            GetParameter();
            LoadTreeData();
            InitialErrorMessage();
            if (!IsPostBack )
            {
                InitialTitle();
                InitialDdlField();
            }            
        }
        /// <summary>
        /// Initial dropdownlist field
        /// </summary>
        private void InitialDdlField()
        {
            // Outcome flag read in finally to pick a redirect. It stays Init on success and on
            // ITAExceptions outside the not-exist list, and in those cases the page is shown with
            // any message.
            EnumFlag m_eResultFlag = EnumFlag.Init;
            DbProvider m_objDataBase = null;
            FieldArray fieldArray = new FieldArray();
            try
            {
                //initial dropdownlist
                ddlField.Items.Clear();
                // Blank first entry with value "0". AddCondition converts the selected value to
                // int, so this entry sends 0 as the condition field id.
                ddlField.Items.Add(new ListItem("", "0"));

                m_objDataBase = new DbProvider();
                Rule rule = new Rule(GetRuleId(), m_objDataBase);

                // The rule supplies the fields that may be offered. Each becomes an item showing
                // the field name, with the field id as its value.
                fieldArray = rule.GetFieldsForWhenOrWhennot();
                foreach (Field field in fieldArray)
                {
                    ddlField.Items.Add(new ListItem(field.GetFieldName(), field.GetFieldId().ToString()));
                }

            }
            catch (ITAException exc)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exc.Message);
                // These codes mean the rule, or something it depends on, no longer exists. They
                // lead to the error page with Admin.aspx as the return page.
                if (exc.GetExceptionEnum() == EnumITAException.enumRuleNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
                    || exc.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
                    || exc.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    m_eResultFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception exc)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exc.Message);
                m_eResultFlag = EnumFlag.SystemException;
            }
            finally
            {
                // The connection is closed before either redirect is issued.
                if (m_objDataBase != null)
                {
                    m_objDataBase.CloseConnection();
                }
                if (m_eResultFlag == EnumFlag.SystemException)
                {
                    // Unexpected exceptions send the user back to the rule's condition page,
                    // keeping the same RuleId.
                    UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + GetRuleId());
                }
                else if (m_eResultFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        /// <summary>
        /// Inital title
        /// </summary>
        private void InitialTitle()
        {
            if (m_isWhen)
            {
                // m_objField was loaded by GetParameter earlier in this request. The whole title,
                // field name included, is HTML-encoded before it goes into the label.
                lblPageTitle.Text = HttpUtility.HtmlEncode("Add \"When\" Rule to Field \"" + m_objField.GetFieldName() + "\"");
            }
            else
            {
                lblPageTitle.Text = HttpUtility.HtmlEncode("Add \"WhenNot\" Rule to Field \"" + m_objField.GetFieldName() + "\"");
            }
             
        }
        /// <summary>
        /// Initial error message string
        /// </summary>
        private void InitialErrorMessage()
        {
            // Sets the prefix AddCondition puts before ITAException messages. It follows the rule
            // kind that GetParameter read.
            if (m_isWhen)
            {
                ERRORMESSAGEPREFIX = "Error adding when condition: ";
            }
            else
            {
                ERRORMESSAGEPREFIX = "Error adding whennnot condition: ";
            }
        }
        /// <summary>
        /// Clear error information
        /// </summary>
        private void ClearErrorInformation()
        {
            lblErrMessage.Text = "";
        }

         //the issueType id
        private int m_iIssueTypeId;
        //the field configuration id
        private int m_iFieldConfigurationId;
        // the Field
        private Field m_objField;
        //the project or template id
        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Load tree data
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                // Points the tree at this field under its field configuration, issue type and
                // project or template, using the ids GetParameter loaded for this request.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field,
                    m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iFieldConfigurationId));
            }
            catch (ITAException exc)
            {
                lblErrMessage.Text = "Error: " + exc.Message;
            }
            catch (System.Exception exc)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exc.Message);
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
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        /// <summary>
        /// Save button click event
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void btnSave_Click(object sender, System.EventArgs e)
        {           
            // Page_Load runs before this handler, so the values GetParameter loads are already set
            // when AddCondition reads them.
            AddCondition();
        }

        /// <summary>
        /// Cancel button click event
        /// </summary>
        /// <param name="sender">the object</param>
        /// <param name="e">the event</param>
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + GetRuleId());
        }

        /// <summary>
        /// Add condition
        /// </summary>
        private void AddCondition()
        {
            // Opens its own connection, separate from the ones used in GetParameter and
            // InitialDdlField, and closes it in finally.
            DbProvider m_objDataBase = null;
            EnumFlag m_eResultFlag = EnumFlag.Init;
            try
            {
                m_objDataBase = new DbProvider();
                int m_iConditionValueId = 0;
                // A selected value that cannot be converted leaves the id at 0 instead of failing
                // the save.
                try { 
                    m_iConditionValueId = Convert.ToInt32(ddlField.SelectedValue); 
                }
                catch (Exception) 
                { 
                }
                
                // The Rules object is scoped to the field configuration, issue type, field and
                // rule loaded for this request. The condition value is the text box content with
                // surrounding spaces trimmed.
                Rules rules = new Rules(m_iFieldConfigurationId, m_iIssueTypeId, m_objField.GetFieldId(), GetRuleId(),
                    true, EnumFieldsConfigurationFromType.enumIssueType , m_objDataBase);
                // The rule kind read by GetParameter chooses between the When and WhenNot add
                // calls.
                if (m_isWhen)
                {
                    rules.AddWhenRule(m_iConditionValueId, txtValue.Value.Trim());
                }
                else
                {
                    rules.AddWhenNotRule(m_iConditionValueId, txtValue.Value.Trim());
                }

                m_eResultFlag = EnumFlag.Success;
            }
            catch (ITAException exc)
            {
                // Business errors leave the ITAException flag set, which triggers no redirect, so
                // the user stays on this page with the message.
                lblErrMessage.Text = ERRORMESSAGEPREFIX + exc.Message;
                m_eResultFlag = EnumFlag.ITAException;
            }
            catch (Exception exc)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exc.Message);
                m_eResultFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (m_objDataBase != null)
                {
                    m_objDataBase.CloseConnection();
                }
                // Success returns to the rule's condition page. Unexpected errors go to the error
                // page with no return page given.
                if (m_eResultFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text);
                }
                else if (m_eResultFlag == EnumFlag.Success)
                {
                    UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + GetRuleId());
                }
            }
        }

        /// <summary>
        /// Get the rule id
        /// </summary>
        /// <returns>the rule id</returns>
        private int GetRuleId()
        {
            int m_iRuleId = 0;
            // A missing or empty RuleId gives 0, and a value that does not parse as an int also
            // gives 0. For example, RuleId=12 gives 12 and RuleId=abc gives 0. The query is read
            // again on each call.
            if (UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
            {
                try
                {
                    m_iRuleId = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
                }
                catch (Exception)
                { 
                }                
            }
            return m_iRuleId;
        }

        /// <summary>
        /// Loads the rule named by RuleId and copies out its field, issue type, field configuration
        /// and kind. It then reads the issue type's owning project or template id and whether that
        /// owner is a template.
        /// </summary>
        private void GetParameter()
        {
            EnumFlag m_eResultFlag = EnumFlag.Init;
            DbProvider m_objDataBase = null;
            try
            {
                m_objDataBase = new DbProvider();
                Rule rule = new Rule(GetRuleId(), m_objDataBase);
                m_objField = rule.GetField();
                m_iIssueTypeId = rule.GetIssueTypeId();
                m_iFieldConfigurationId = rule.GetFieldConfigurationId();
                // Any rule type other than enumWhen is treated as WhenNot.
                if (rule.GetRuleType() == EnumFieldRuleType.enumWhen)
                {
                    m_isWhen = true;
                }
                else
                {
                    m_isWhen = false;
                }

                IssueType issueType = new IssueType(m_iIssueTypeId, m_objDataBase);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();

            }
            catch (ITAException exc)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exc.Message);
                m_eResultFlag = EnumFlag.ITAException;
                // ITAExceptions outside this not-exist list keep the ITAException flag, which
                // triggers no redirect, so the rest of Initialize still runs with the message
                // shown.
                if (exc.GetExceptionEnum() == EnumITAException.enumRuleNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
                    || exc.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
                    || exc.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || exc.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    m_eResultFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception exc)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + exc.Message);
                m_eResultFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (m_objDataBase != null)
                {
                    m_objDataBase.CloseConnection();
                }
                if (m_eResultFlag == EnumFlag.SystemException)
                {
                    UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + GetRuleId());
                }
                else if (m_eResultFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
    }
}
