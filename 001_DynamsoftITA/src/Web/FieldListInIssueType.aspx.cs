/*
 * Shows either the fields attached to an issue type or the field rules of one workflow transition,
 * and lets the user attach one more field picked from a dropdown of fields not yet attached. A
 * nonzero TransitionId query parameter selects transition mode; otherwise the page works on the
 * issue type itself. Each request resolves the issue type id, loads its project or template id and
 * template flag, configures the tree, and rebuilds the grid. The dropdown and title are filled
 * only on the first request. Each data step opens its own DbProvider, closes it in finally, and
 * turns "not exist" errors into a redirect to Admin.aspx and other failures into a redirect back
 * to the issue type management page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
    public class FieldListInIssueType : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Label lblPageTitle;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.LinkButton btnAdd;
        /// <summary>
        /// Its Source is replaced on every request by InitGrid with the rows for the current mode,
        /// sorted by txtSortExpression.
        /// </summary>
        protected ITAGrid grdIssueType;
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        /// <summary>
        /// Its text is passed unchanged as the sort expression to both populate classes, so the
        /// sort chosen on the client survives postbacks.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.DropDownList ddlFields;
        protected System.Web.UI.WebControls.TextBox Key;
        protected System.Web.UI.WebControls.CheckBox chklRequired;
        protected System.Web.UI.WebControls.CheckBox chklReadOnly;
        protected System.Web.UI.WebControls.CheckBox chklServerDefault;
        protected System.Web.UI.WebControls.CheckBox chklEmpty;
        protected System.Web.UI.WebControls.CheckBox chklCopy;
        protected System.Web.UI.WebControls.CheckBox chklDefault;
        protected System.Web.UI.WebControls.CheckBox chklAllowedValues;
        protected System.Web.UI.WebControls.CheckBox chklWhen;
        protected System.Web.UI.WebControls.CheckBox chklWhennot;
        protected TreeView tvwProject;
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.HtmlControls.HtmlTableRow tdMessage;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divTips;
        /// <summary>
        /// HTML snippet built in Initialize with two links, one to the field list page and one to
        /// the help page; it is protected so the markup can emit it.
        /// </summary>
        protected string strQuickGuideContent;
        /// <summary>
        /// Set by GetParameter from the issue type; used for the tree parameters and the error
        /// redirect URL, and stays 0 if that lookup fails.
        /// </summary>
        private int m_iProjectOrTemplateId;
        private int m_iIssueTypeId;

        /// <summary>
        /// Holds true until GetParameter overwrites it with the issue type's template flag.
        /// </summary>
        private bool m_isTemplate = true;
        /// <summary>
        /// Used only when adding a field fails with an ITAException, followed by ": " and the
        /// exception message.
        /// </summary>
        private string ERRORMESSAGEPREFIX = "Error adding field ";
        private string ERRORPREFIX = "Error: ";

        /// <summary>
        /// Every request, including postbacks raised by the Add button, runs the full
        /// initialization before any click handler.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Order matters: the issue type id must be known before GetParameter, which builds an
        /// IssueType from m_iIssueTypeId, and GetParameter must run before LoadTreeData, because
        /// the tree parameters use the project id and template flag it sets.
        /// </summary>
        private void Initialize()
        {
            ClearErrorInformation();
            String strAppPath = UrlHelper.GetApplicationPath() + "/";
            String strHelpPage = strAppPath + "Help/index.htm?Page=7";
            String strFieldListPage = strAppPath + "FieldManage/FieldList.aspx";
            strQuickGuideContent = "If you want to add a custom field which is not in the Add dropdown list to the Fields Management, you can add the custom field first by clicking <a href=\""
                + strFieldListPage + "\">here</a>. <br>" + "Click <a href=\"" + strHelpPage + "\" target=\"_blank\">here</a> for more information.";

            // Comes from the IssueTypeId query parameter or, failing that, from the transition
            // named by TransitionId.
            m_iIssueTypeId = this.GetIssueTypeId();
            this.GetParameter();

            this.LoadTreeData();

            // On a postback the dropdown keeps its items and the user's selection; refilling it
            // here would clear them before btnAdd_Click reads SelectedValue.
            if (!this.IsPostBack)
            {
                this.InitialDropDownList();
                InitialTitle();
            }
            // The grid is rebuilt on every request, then again by btnAdd_Click after an add, so
            // the new row appears.
            InitGrid();
        }

        /// <summary>
        /// In issue type mode the title is fixed, the message row is hidden and the tips are shown;
        /// in transition mode the title carries the transition name and the visibility is reversed.
        /// </summary>
        private void InitialTitle()
        {
            DbProvider db = null;
            EnumFlag enumFlag = EnumFlag.Init;

            try
            {
                db = new DbProvider();
                if (this.IsFromIssueType())
                {
                    lblPageTitle.Text = HttpUtility.HtmlEncode("Fields Management");
                    tdMessage.Visible = false;
                    divTips.Visible = true;
                }
                else
                {
                    // Looks up the transition named by the TransitionId query parameter.
                    WorkflowTransition workflowTransition = new WorkflowTransition(this.GetTransitionId(), db);
                    lblPageTitle.Text = HttpUtility.HtmlEncode("Field Rules in Transition \"" + workflowTransition.GetTransitionName() + "\"");
                    tdMessage.Visible = true;
                    divTips.Visible = false;
                }

            } 
                //捕获自定义异常
                    catch (ITAException e)
                    {
                        lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + e.Message);
                        // Only these "not exist" kinds lead to a redirect; any other ITAException
                        // just leaves its message in the label and the page keeps rendering.
                        if (e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                        {
                            enumFlag = EnumFlag.NotExistException;
                        }
                    }
                        //捕获系统异常
                    catch (System.Exception e)
                    {
                        lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + e.Message);
                        enumFlag = EnumFlag.SystemException;
                    }
            finally
            {
                // The connection is closed before any redirect is attempted, on success and
                // failure alike.
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    // For example, project or template 5, template flag false and issue type 12
                    // give
                    // "...IssueTypeManage.aspx?ProjectOrTemplateId=5&IsTemplate=False&IssueTypeId=12",
                    // because bool.ToString yields "False".
                    string issueTypePage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx?ProjectOrTemplateId=" + this.m_iProjectOrTemplateId + "&IsTemplate=" + this.m_isTemplate + "&IssueTypeId=" + this.m_iIssueTypeId;
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, issueTypePage);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        /// <summary>
        /// Fills the dropdown with the fields that can still be added: those not in the issue type,
        /// or those not in the transition, depending on the mode.
        /// </summary>
        private void InitialDropDownList()
        {
            ddlFields.Width = 200;
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider db = null;
            FieldArray fieldArray = null;
            try
            {
                // The list is cleared first because this method also runs after each add, and the
                // old items would otherwise be repeated.
                ddlFields.Items.Clear();

                db = new DbProvider();
                if (this.IsFromIssueType())
                {
                    FieldsInIssueType fieldsInIssueType = new FieldsInIssueType(this.GetIssueTypeId(), db);
                    fieldArray = fieldsInIssueType.GetFieldsNotInIssueType();
                }
                else
                {
                    FieldsInTransition fieldsInTransition = new FieldsInTransition(this.GetTransitionId(), this.GetIssueTypeId(), db);
                    fieldArray = fieldsInTransition.GetFieldsNotInTransition();
                }

                // Sorts by the value GetFieldName returns, so the dropdown text reads in name
                // order.
                fieldArray.Sort(typeof(Field), "GetFieldName", true);

                foreach (Field field in fieldArray)
                {
                    // Text is the field name and value is the field id as a decimal string, for
                    // example id 7 becomes "7"; AddFieldConfigure parses this value back.
                    ddlFields.Items.Add(new ListItem(field.GetFieldName(), field.GetFieldId().ToString()));
                }
            }
    //捕获自定义异常
            catch (ITAException e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                // This list is wider than the one in InitialTitle: it also treats a missing field,
                // in the issue type or transition, as a reason to leave for Admin.aspx.
                if (e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
                    || e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
                    || e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
            }
    //捕获系统异常
            catch (System.Exception e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    string issueTypePage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx?ProjectOrTemplateId=" + this.m_iProjectOrTemplateId + "&IsTemplate=" + this.m_isTemplate + "&IssueTypeId=" + this.m_iIssueTypeId;
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, issueTypePage);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
        /// <summary>
        /// Builds the grid source for the current user, using the issue type populate class or the
        /// transition populate class by mode.
        /// </summary>
        private void InitGrid()
        {
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider db = null;
            try
            {
                db = new DbProvider();

                User user = AccountController.GetCurrentUser();


                if (this.IsFromIssueType())
                {
                    FieldInIssueTypePopulate fieldsInIssueTypePopulate = new FieldInIssueTypePopulate(user, this.GetIssueTypeId(), db);
                    // The populate object receives the raw sort text; an empty box passes an empty
                    // string.
                    this.grdIssueType.Source = fieldsInIssueTypePopulate.GetFieldsInIssueType(txtSortExpression.Text);
                }
                else
                {
                    FieldInTransitionPopulate fieldInTransitionPopulate = new FieldInTransitionPopulate(user, this.GetIssueTypeId(), this.GetTransitionId(), db);
                    this.grdIssueType.Source = fieldInTransitionPopulate.GetFieldsInTransition(txtSortExpression.Text);
                }

            }
    //捕获自定义异常
            catch (ITAException e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                if (e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
                    || e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType
                    || e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                    || e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
            }
    //捕获系统异常
            catch (System.Exception e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    string issueTypePage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx?ProjectOrTemplateId=" + this.m_iProjectOrTemplateId + "&IsTemplate=" + this.m_isTemplate + "&IssueTypeId=" + this.m_iIssueTypeId;
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, issueTypePage);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        #region Event
        
        private void ClearErrorInformation()
        {
            lblErrMessage.Text = "";
        }
        /// <summary>
        /// Points the tree at the field configuration node of the issue type or at the field rules
        /// node of the transition. Errors here only fill the label and never redirect.
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                if (this.IsFromIssueType())
                {
                    tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure, m_iProjectOrTemplateId, m_isTemplate, this.GetIssueTypeId()));
                }
                else
                {

                    // The transition form also carries the transition id and a trailing 0.
                    tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules, m_iProjectOrTemplateId, m_isTemplate, this.GetIssueTypeId(), this.GetTransitionId(), 0));
                }
            }
            catch (ITAException e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
            }
            catch (System.Exception e)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
            }
        }
        #endregion

        #region Web 窗体设计器生成的代码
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
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// After the add, the dropdown is rebuilt so the added field drops out of it, the grid is
        /// reloaded to show it, and the tree is rebound.
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            ClearErrorInformation();
            AddFieldConfigure();

            this.InitialDropDownList();
            InitGrid();
            this.tvwProject.ReBind();
        }

        /// <summary>
        /// Attaches the selected field to the issue type or transition. Nothing happens when the
        /// selection is "0", empty or null.
        /// </summary>
        private void AddFieldConfigure()
        {
            DbProvider db = null;
            int fieldId = 0;
            EnumFlag enumFlag = EnumFlag.Init;
            try
            {
                if (ddlFields.SelectedValue != "0" && ddlFields.SelectedValue != "" && ddlFields.SelectedValue != null)
                {
                    try
                    {
                        // If parsing fails, fieldId stays 0 and the add call below still runs with
                        // 0.
                        fieldId = System.Convert.ToInt32(ddlFields.SelectedValue);
                    }
                    catch (System.Exception) { }

                    db = new DbProvider();
                    if (this.IsFromIssueType())
                    {
                        FieldsInIssueType fieldsInIssueType = new FieldsInIssueType(this.GetIssueTypeId(), db);
                        fieldsInIssueType.AddFieldInIssueType(fieldId);
                    }
                    else
                    {
                        FieldsInTransition fieldsInTransition = new FieldsInTransition(this.GetTransitionId(), this.GetIssueTypeId(), db);
                        fieldsInTransition.AddFieldInTransition(fieldId);
                    }

                    // Success and plain ITAException both fall through the finally block without a
                    // redirect, so the page re-renders.
                    enumFlag = EnumFlag.Success;
                }
            }
            //捕获自定义异常
                    catch (ITAException e)
                    {
                        // An ITAException other than the two "field not exist" kinds keeps the
                        // user on the page with this message in the label.
                        lblErrMessage.Text = ERRORMESSAGEPREFIX + ": " + e.Message;
                        enumFlag = EnumFlag.ITAException;
                       if (e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion
                            || e.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType)
                        {
                            enumFlag = EnumFlag.NotExistException;
                        }
                    }
            //捕获系统异常
                    catch (System.Exception e)
                    {
                        lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                        enumFlag = EnumFlag.SystemException;
                    }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    string issueTypePage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx?ProjectOrTemplateId=" + this.m_iProjectOrTemplateId + "&IsTemplate=" + this.m_isTemplate + "&IssueTypeId=" + this.m_iIssueTypeId;
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, issueTypePage);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        /// <summary>
        /// Parses the IssueTypeId query parameter, where a non-numeric value yields 0 without an
        /// error. When the parameter is missing or empty, it loads the transition from TransitionId
        /// and returns that transition's issue type. It is called several times per request, and
        /// each call on the fallback path opens a new connection.
        /// </summary>
        private int GetIssueTypeId()
        {
            int iIssueTypeId = 0;
            if (UrlHelper.GetParameter("IssueTypeId") != null
                && UrlHelper.GetParameter("IssueTypeId") != "")
            {
                try
                {
                    iIssueTypeId = System.Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
                }
                catch (System.Exception) { }
            }
            else
            {
                EnumFlag enumFlag = EnumFlag.Init;
                DbProvider db = null;
                try
                {
                    db = new DbProvider();
                    WorkflowTransition workflowTransition = new WorkflowTransition(this.GetTransitionId(), db);
                    iIssueTypeId = workflowTransition.GetIssueTypeId();

                }
                //捕获自定义异常
                            catch (ITAException e)
                            {
                                lblErrMessage.Text = ERRORPREFIX + e.Message;
                                enumFlag = EnumFlag.ITAException;
                                if (e.GetExceptionEnum() == EnumITAException.enumTransitionNotExist
                                    || e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                                    || e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                                    || e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                                    || e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                                {
                                    enumFlag = EnumFlag.NotExistException;
                                }
                            }
                            //捕获系统异常
                            catch (System.Exception e)
                            {
                                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                                enumFlag = EnumFlag.SystemException;
                                throw e;
                            }
                finally
                {
                    if (db != null)
                    {
                        db.CloseConnection();
                    }

                    if (enumFlag == EnumFlag.SystemException)
                    {
                        // On the first call from Initialize, m_iIssueTypeId has not been assigned
                        // yet, so this URL carries 0 for the issue type, and the project id and
                        // flag still hold their defaults.
                        string issueTypePage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx?ProjectOrTemplateId=" + this.m_iProjectOrTemplateId + "&IsTemplate=" + this.m_isTemplate + "&IssueTypeId=" + this.m_iIssueTypeId;
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, issueTypePage);
                    }
                    else if (enumFlag == EnumFlag.NotExistException)
                    {
                        UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                    }
                }

            }
            return iIssueTypeId;
        }

        /// <summary>
        /// A missing, empty or non-numeric TransitionId gives 0.
        /// </summary>
        private int GetTransitionId()
        {
            int iTransitionId = 0;
            if (UrlHelper.GetParameter("TransitionId") != null && UrlHelper.GetParameter("TransitionId") != "")
            {
                try
                {
                    iTransitionId = System.Convert.ToInt32(UrlHelper.GetParameter("TransitionId"));
                }
                catch (System.Exception) { }
            }
            return iTransitionId;
        }

        /// <summary>
        /// For example, TransitionId=abc parses to 0, so the page treats the request as issue type
        /// mode.
        /// </summary>
        private bool IsFromIssueType()
        {
            bool isReturn = true;
            if (this.GetTransitionId() == 0)
            {
                isReturn = true;
            }
            else
            {
                isReturn = false;
            }
            return isReturn;
        }

        /// <summary>
        /// Copies the owning project or template id and the template flag of m_iIssueTypeId into
        /// fields that the tree and error URLs use later.
        /// </summary>
        private void GetParameter()
        {
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider db = null;
            try
            {
                db = new DbProvider();
                IssueType issueType = new IssueType(m_iIssueTypeId, db);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();

            }
            //捕获自定义异常
                    catch (ITAException e)
                    {
                        lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                        if (e.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                            || e.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                        {
                            enumFlag = EnumFlag.NotExistException;
                        }
                    }
                    //捕获系统异常
                    catch (System.Exception e)
                    {
                        lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + e.Message);
                        enumFlag = EnumFlag.SystemException;
                    }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    string issueTypePage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx?ProjectOrTemplateId=" + this.m_iProjectOrTemplateId + "&IsTemplate=" + this.m_isTemplate + "&IssueTypeId=" + this.m_iIssueTypeId;
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, issueTypePage);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }
    }
}
