/*
 * Handles a page that lists the rules of one field and lets them be switched on or off, either for
 * an issue type or for a workflow transition; the IsFromIssueType query value picks which. Every
 * request runs Initialize, which reads the FieldConfigurationId query value, loads the ids and the
 * field, then fills the tree, the title and the rule grid. A checkbox postback from the grid runs
 * SetRuleIsActive. It parses the grid's checkbox string, creates rules that have no id yet or
 * toggles existing ones through one shared DbProvider, and then rebuilds the grid. The methods
 * that open a DbProvider close it in finally and write failures to lblErrMessage. Not-found
 * errors, and some system errors, go to UrlHelper.RedirectErrorPage together with a return page.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
    public class FieldRuleList : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET binds these protected control fields to the markup controls with the same ids,
        /// so renaming one here also means renaming the id in the page markup.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.TextBox Key;
        protected ITAGrid grdRule;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected TreeView tvwProject;
        protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
        protected HtmlGenericControl NoteMessageTitle;
        protected HtmlGenericControl NoteMessage;
        protected HtmlGenericControl StateNote;
        protected HtmlGenericControl StateMessage;
        protected HtmlTableRow trGrid;
        protected HtmlTableRow trQuickGuide;
        protected HtmlTableRow trState;

        /// <summary>
        /// Both prefixes hold the same text; ERRORMESSAGEPREFIX is used only where SetRuleIsActive
        /// reports an ITAException.
        /// </summary>
        private string ERRORMESSAGEPREFIX = "Error: ";
        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// Filled by GetParameter from the field configuration. It is also put into the return URL
        /// for system-error redirects, so it stays 0 if GetParameter fails before assigning it.
        /// </summary>
        public int m_iIssueTypeId;
        /// <summary>
        /// Starts as true but is replaced by GetParameter with the issue type's template flag; the
        /// tree view reads it.
        /// </summary>
        private bool m_isTemplate = true;
        /// <summary>
        /// Id of the project or template that owns the issue type, taken from IssueType in
        /// GetParameter and passed to the tree view.
        /// </summary>
        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Set to 0 for issue-type pages; for transition pages it comes from FieldInTransition and
        /// is needed only by the transition tree node.
        /// </summary>
        private int m_iTransitionId;

        /// <summary>
        /// the object of field 
        /// </summary>
        private Field m_objField = null;

        /// <summary>
        /// Runs on every request, postbacks included, so the ids and m_objField are filled in again
        /// before ASP.NET raises the grid's checkbox event, which comes after Load.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            Initialize();
            // Event subscriptions do not survive between requests because the page object is
            // rebuilt each time, so the grid's postback mode and the CheckBoxClick handler are set
            // up again on every load.
            grdRule.IsPostBackCheckBoxClick = true;
            grdRule.CheckBoxClick += new EventHandler(SetRuleIsActive);
        }

        /// <summary>
        /// The order matters: GetParameter must run first, because LoadTreeData, InitialTitle and
        /// the branch below read m_objField, m_iIssueTypeId, m_iTransitionId and the project fields
        /// that it sets.
        /// </summary>
        private void Initialize()
        {
            try
            {
                ClearErrorInformation();
                GetParameter();
                LoadTreeData();
                InitialTitle();
                
                // Chooses between three layouts: the rule grid when the field accepts rules, a
                // state message for one specific field id, or an error for any other field.
                if (m_objField.GetCanAddRules())
                {
                    InitGrid();
                    trGrid.Visible = true;
                    trQuickGuide.Visible = true;
                    trState.Visible = false;
                }
                else if (m_objField.GetFieldId() == 4)
                {
                    // Reached when the field can't take rules and GetFieldId returns 4. The grid
                    // and the quick guide are hidden and the state row is shown instead.
                    trGrid.Visible = false;
                    trQuickGuide.Visible = false;
                    trState.Visible = true;
                }
                else
                {
                    // This goes to the ITAException catch below, so the message appears in
                    // lblErrMessage and the page shows no layout change.
                    throw new ITAException(EnumITAException.enumFieldsFieldCannotAddRule);
                }
                
            }
            catch (ITAException eX)
            {
                // Here errors are only shown on the page. Redirects for missing objects are made
                // inside the called methods.
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
            }
            catch (Exception eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
            }
        }

        /// <summary>
        /// Builds the page title from the field's data type text and name, and shows or hides the
        /// note block. It opens its own DbProvider and resolves the field again from the URL id.
        /// </summary>
        private void InitialTitle()
        {
            EnumFlag iFlag = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();
                       
                if (IsFromIssueType())
                {
                    FieldInIssueType objFieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), objDbProvider);
                    // HtmlEncode wraps everything except the closing quote. For a field named
                    // Status the label reads: All Rules of "<type text>" Field "Status".
                    lblPageTitle.Text = HttpUtility.HtmlEncode("All Rules of \"" + objFieldInIssueType.GetField().EnumFieldDataTypeToString() + "\" Field \"" + objFieldInIssueType.GetField().GetFieldName()) + "\"";
                    // For issue-type fields the note is hidden when the data type is Date,
                    // DateTime or HTML and shown for every other type.
                    if (objFieldInIssueType.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
                        objFieldInIssueType.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime ||
                        objFieldInIssueType.GetField().GetFieldDataType() == EnumFieldDataType.enumHTML)
                    {
                        NoteMessageTitle.Visible = false;
                        NoteMessage.Visible = false;
                    }
                    else
                    {
                        NoteMessageTitle.Visible = true;
                        NoteMessage.Visible = true;
                    }
                }
                else
                {
                    FieldInTransition objfieldInTransition = new FieldInTransition(GetFieldConfigurationId(), objDbProvider);
                    lblPageTitle.Text = HttpUtility.HtmlEncode("All Rules of \"" + objfieldInTransition.GetField().EnumFieldDataTypeToString() + "\" Field \"" + objfieldInTransition.GetField().GetFieldName()) + "\"";
                    // For transition fields the note is always hidden, whatever the data type.
                    NoteMessageTitle.Visible = false;
                    NoteMessage.Visible = false;
                }
            }
            catch (ITAException iEX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + iEX.Message);
                // Any of these not-found codes sets NotExistException, so finally sends the user
                // to Admin.aspx. Other ITAExceptions and general exceptions only set the label
                // here.
                if (iEX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    iEX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    iEX.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    iEX.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    iEX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    iEX.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
                    iEX.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
                    iEX.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    iFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
            }
            finally
            {
                // The connection is closed before any redirect so it is released even when the
                // request ends in the error page.
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (iFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
                else if (iFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?IssueTypeId=" + m_iIssueTypeId);
                }
            }
        }

        /// <summary>
        /// Loads the rule list for the current field into grdRule. A RulePopulate is built for the
        /// current user and the URL's field configuration id, marked as coming from an issue type
        /// or a workflow transition. It is called from Initialize and again after each checkbox
        /// update.
        /// </summary>
        private void InitGrid()
        {
            EnumFlag iFlag = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();
                           
                User objUser = AccountController.GetCurrentUser();
                if (IsFromIssueType())
                {
                    RulePopulate ruleIssueType = new RulePopulate(objUser, GetFieldConfigurationId(), EnumFieldsConfigurationFromType.enumIssueType, objDbProvider);
                    // The sort expression comes from the txtSortExpression text box, so the grid
                    // keeps the sort order the page posted.
                    grdRule.Source = ruleIssueType.GetRules(txtSortExpression.Text);
                }
                else
                {
                    RulePopulate ruleTransition = new RulePopulate(objUser, GetFieldConfigurationId(), EnumFieldsConfigurationFromType.enumWorkflowTransition, objDbProvider);
                    grdRule.Source = ruleTransition.GetRules(txtSortExpression.Text);
                }
            }
            catch (ITAException eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
                // Same not-found list as in InitialTitle plus enumRuleNotExist; any of these sends
                // the user to Admin.aspx.
                if (eX.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    eX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    eX.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    iFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
                // Unlike InitialTitle, a general failure here redirects back to the issue type's
                // field list, using m_iIssueTypeId in the query.
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (iFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
                else if (iFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?IssueTypeId=" + m_iIssueTypeId);
                }
            }
        }

        /// <summary>
        /// clear error information
        /// </summary>
        private void ClearErrorInformation()
        {
            // Called at the start of Initialize and of SetRuleIsActive. On a checkbox postback
            // this wipes any message Initialize wrote during the same request.
            lblErrMessage.Text = "";
        }

        /// <summary>
        /// Get is Template
        /// </summary>
        /// <returns></returns>
        private bool GetIsTemplate()
        {
            // Only the exact, case-sensitive text "True" gives true; "true", "1", an empty value
            // or a missing parameter all give false.
            if (UrlHelper.GetParameter("IsTemplate") == "True")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// load the tree data
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                // Issue-type pages use the field-configure node with project/template id, template
                // flag, issue type id and field configuration id.
                if (IsFromIssueType())
                {
                    tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, GetFieldConfigurationId()));
                }
                else
                {
                    // Transition pages use the transition field-rules node, which also needs
                    // m_iTransitionId between the issue type id and the field configuration id.
                    tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iTransitionId, GetFieldConfigurationId()));
                }
            }
            catch (ITAException eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
            }
            catch (Exception eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent wires Page_Load to the Load event before base.OnInit runs, so the
        /// handler is in place for the page lifecycle.
        /// </summary>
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Applies one checkbox change. iRuleType selects the kind of rule and is used only when
        /// creating one; iRuleId identifies an existing stored rule. Both share the caller's
        /// DbProvider.
        /// </summary>
        private void SetRule(int iRuleType, int iRuleId, bool isActive, DbProvider objDbProvider)
        {
            // An id of 0 means no rule of this type exists yet. It is created only when the box
            // was checked; unchecking a rule that doesn't exist does nothing.
            if (iRuleId == 0)
            {
                if (isActive)
                {
                    AddRule(iRuleType, objDbProvider);
                }
            }
            else
            {
                // For an existing rule, the rule is loaded by id and SetIsActive picks the setter
                // from the rule's stored type, so iRuleType is ignored on this path.
                Rule objRule = new Rule(iRuleId, objDbProvider);
                SetIsActive(objRule, isActive);
            }
        }

        /// <summary>
        /// Handles a grid checkbox postback. Every change is applied with one DbProvider, the
        /// connection is closed, and the grid is always reloaded so it shows the stored state.
        /// </summary>
        private void SetRuleIsActive(object sender, EventArgs e)
        {
            ClearErrorInformation();
            DbProvider objDbProvider = null;
            EnumFlag iFlag = EnumFlag.Init;
            try
            {
                objDbProvider = new DbProvider();
                
                
                if (grdRule.GetCheckBoxValue() != "")
                {
                    string strCheckBoxValue = grdRule.GetCheckBoxValue();
                    // Entries are separated by commas, and each has the form type#id|state. For
                    // "3#0|true,5#17|false" the loop calls SetRule(3, 0, true) to create a type-3
                    // rule and SetRule(5, 17, false) to deactivate rule 17.
                    String[] strCheckBoxValueArray = strCheckBoxValue.Split(',');
                    foreach (string singleCheckBoxValue in strCheckBoxValueArray)
                    {
                        String[] oldCustomCheckBoxValueArray = singleCheckBoxValue.Split('|');
                        bool isValueSelected = false;
                        // Only the lowercase text "true" counts as checked; anything else is
                        // treated as unchecked. An entry without a '|' part throws, and the
                        // general catch below handles it.
                        if (oldCustomCheckBoxValueArray[1].ToString() == "true")
                        {
                            isValueSelected = true;
                        }
                        String[] CheckBoxValueArray = oldCustomCheckBoxValueArray[0].Split('#');
                        int id1 = 0;
                        try
                        {
                            // A type or id part that is not a number, or is missing, falls back to
                            // 0. A bad id therefore goes down the create-new-rule path in SetRule.
                            id1 = Convert.ToInt32(CheckBoxValueArray[0].ToString());
                        }
                        catch (Exception)
                        {

                        }
                        int id2 = 0;
                        try
                        {
                            id2 = Convert.ToInt32(CheckBoxValueArray[1].ToString());
                        }
                        catch (Exception)
                        {

                        }
                        // Entries are applied one by one. If a later entry throws, the entries
                        // before it have already been applied.
                        SetRule(id1, id2, isValueSelected, objDbProvider);
                    }

                }
                // Reached only after every entry was applied without an exception.
                iFlag = EnumFlag.Success;
            }
            catch (ITAException iEX)
            {
                // Rule errors are shown on the page without a redirect, and the grid is still
                // reloaded below.
                lblErrMessage.Text = ERRORMESSAGEPREFIX + iEX.Message;
                iFlag = EnumFlag.ITAException;
            }
            catch (Exception eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (iFlag == EnumFlag.SystemException)
                {
                    // Only general exceptions redirect to the error page. A success or an
                    // ITAException stays on this page.
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text);
                }
                // Clears the posted checkbox text box and rebuilds the grid from the database, so
                // the display matches what was saved even after an error.
                checkBoxValue.Text = "";
                InitGrid();
            }
        }

        /// <summary>
        /// Loads the rule collection of the current field. Depending on IsFromIssueType it builds a
        /// FieldInIssueType or a FieldInTransition from the URL's configuration id on the given
        /// provider. A new object is built on each call, once per created rule.
        /// </summary>
        private Rules GetRules(DbProvider objDbProvider)
        {
            Rules objRules = null;
            if (IsFromIssueType())
            {
                FieldInIssueType objFieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), objDbProvider);
                objRules = objFieldInIssueType.GetFieldRules();
            }
            else
            {
                FieldInTransition objFieldInTransition = new FieldInTransition(GetFieldConfigurationId(), objDbProvider);
                objRules = objFieldInTransition.GetFieldRules();
            }
            return objRules;
        }

        /// <summary>
        /// Creates a new rule of the given type with starting values chosen by the field's data
        /// type. A number that matches none of the cases below adds nothing.
        /// </summary>
        private void AddRule(int iRuleType, DbProvider objDbProvider)
        {
            Rules objRules = GetRules(objDbProvider);
            switch ((EnumFieldRuleType)iRuleType)
            {
                case EnumFieldRuleType.enumAllowValues:
                    if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                    {
                        // User fields get a user-or-group allowed-values rule instead of a plain
                        // value list. The return skips the break, which has the same effect.
                        objRules.AddAllowedUserOrGroupRule(true, false);
                        return;
                    }
                    objRules.AddAllowedValuesRule();
                    break;
                case EnumFieldRuleType.enumCopy:
                    if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                    {
                        // User fields copy from user 0; the return leaves before the data-type
                        // checks below.
                        objRules.AddCopyRuleFromUser(0);
                        return;
                    }
                    // Date and DateTime fields copy from the clock. Integer and Decimal fields
                    // start with the value "0", and every other type starts with an empty value.
                    if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
                        objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
                    {
                        objRules.AddCopyRuleFromClock();
                    }
                    else if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumInteger ||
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
                    // Defaults follow the same pattern as copy rules: user 0 for user fields, the
                    // clock for dates, "0" for numbers, and an empty value otherwise.
                    if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumUser)
                    {
                        objRules.AddDefaultRuleFromUser(0);
                    }
                    else if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
                        objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
                    {
                        objRules.AddDefaultRuleFromClock();
                    }

                    else if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumInteger ||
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
                    // Date and DateTime fields get a clock server default. Every other data type
                    // gets the current-user server default.
                    if (objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDate ||
                        objRules.GetField().GetFieldDataType() == EnumFieldDataType.enumDateTime)
                    {
                        objRules.AddServerDefaultRule(EnumServerDefaultType.enumClock);
                    }
                    else
                    {
                        objRules.AddServerDefaultRule(EnumServerDefaultType.enumCurrentUser);
                    }
                    break;
                case EnumFieldRuleType.enumWhen:
                    objRules.AddWhenRule();
                    break;
                case EnumFieldRuleType.enumWhenNot:
                    objRules.AddWhenNotRule();
                    break;
            }
        }

        private void SetIsActive(Rule objRule, bool isActive)
        {
            // Picks the type-specific activation setter from the rule's stored type. A type not
            // listed here leaves the rule unchanged.
            switch (objRule.GetRuleType())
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
                case EnumFieldRuleType.enumWhen:
                    objRule.SetWhenIsActive(isActive);
                    break;
                case EnumFieldRuleType.enumWhenNot:
                    objRule.SetWhenNotIsActive(isActive);
                    break;
            }
        }

        /// <summary>
        /// Get fieldConfigurationId from url
        /// </summary>
        /// <returns></returns>
        private int GetFieldConfigurationId()
        {
            // Reads FieldConfigurationId from the URL on each call. It returns 0 when the value is
            // missing, empty, not numeric or too large for an int; for example "12" gives 12 and
            // "abc" gives 0.
            int iFieldConfigurationId = 0;
            if (UrlHelper.GetParameter("FieldConfigurationId") != null && UrlHelper.GetParameter("FieldConfigurationId") != "")
            {
                try
                {
                    iFieldConfigurationId = Convert.ToInt32(UrlHelper.GetParameter("FieldConfigurationId"));
                }
                catch (Exception)
                {

                }
            }
            return iFieldConfigurationId;
        }

        /// <summary>
        /// Get IssueTypeId and Workflow id to GetIssueType object
        /// </summary>
        private void GetParameter()
        {
            // Resolves the page's context from the URL: the issue type id, the transition id, the
            // field, and then the owning project or template and its template flag. Later steps in
            // Initialize rely on these fields.
            EnumFlag iFlag = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();
                
                
                if (IsFromIssueType())
                {
                    FieldInIssueType objFieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), objDbProvider);
                    m_iIssueTypeId = objFieldInIssueType.GetIssueTypeId();
                    // Issue-type pages have no transition, so 0 marks it as unused.
                    m_iTransitionId = 0;
                    m_objField = objFieldInIssueType.GetField();
                }
                else
                {
                    FieldInTransition objFieldInTransition = new FieldInTransition(GetFieldConfigurationId(), objDbProvider);
                    m_iIssueTypeId = objFieldInTransition.GetIssueTypeId();
                    m_iTransitionId = objFieldInTransition.GetWorkflowTransitionId();
                    m_objField = objFieldInTransition.GetField();
                }
                // The issue type is loaded only to learn the owning project or template id and
                // whether that owner is a template.
                IssueType objIssueType = new IssueType(m_iIssueTypeId, objDbProvider);
                m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
                m_isTemplate = objIssueType.GetIsProjectTemplate();
            }
            catch (ITAException eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
                iFlag = EnumFlag.ITAException;
                if (eX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    eX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    eX.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
                    eX.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    iFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception eX)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode( ERRORPREFIX + eX.Message);
                iFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (iFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
                else if (iFlag == EnumFlag.SystemException)
                {
                    // If the failure happened before m_iIssueTypeId was set, this return URL
                    // carries IssueTypeId=0.
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?IssueTypeId=" + m_iIssueTypeId);
                }
            }
        }

        /// <summary>
        /// Get IsFromIssueTyp
        /// </summary>
        /// <returns></returns>
        private bool IsFromIssueType()
        {
            //the page is from issueType is true, is from workflow transition is false
            bool isFromIssueType = true;
            // Defaults to the issue-type mode when the value is missing, empty or not numeric. "1"
            // gives true, and any other integer, such as "0" or "2", selects transition mode.
            if (UrlHelper.GetParameter("IsFromIssueType") != null && UrlHelper.GetParameter("IsFromIssueType") != "")
            {
                try
                {
                    int isheFromIssueType = Convert.ToInt32(UrlHelper.GetParameter("IsFromIssueType"));
                    if (isheFromIssueType == 1)
                    {
                        isFromIssueType = true;
                    }
                    else
                    {
                        isFromIssueType = false;
                    }
                }
                catch (Exception)
                {

                }
            }
            return isFromIssueType;
        }
    }
}
