/*
 * Adds a workflow transition between two states of the issue type named by the IssueTypeId URL
 * parameter. Every request runs Initialize, which first resolves that issue type to its owning
 * project or template in GetParameter, and LoadTreeData then uses those values for the navigation
 * tree. Only the first request fills the origin dropdown; the destination dropdown is rebuilt from
 * the selected origin whenever the origin changes. Save parses both selected state ids, passes
 * them with the trimmed name to WorkflowTransitions.AddWorkflowTransition, and returns to the
 * transition list. Each database method records an outcome flag in its catch blocks and redirects
 * after closing its DbProvider in finally: not-exist errors go to Admin.aspx and other unexpected
 * errors to the error page.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// New workflow transition page.
	/// </summary>
	public class TransitionAdd : System.Web.UI.Page
	{
        /// <summary>
        /// Page title string.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblPageTitle;
        /// <summary>
        /// Error message string label.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblErrMessage;
        /// <summary>
        /// Save button.
        /// </summary>
        protected System.Web.UI.WebControls.LinkButton btnSave;
        /// <summary>
        /// Cancel button.
        /// </summary>
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        /// <summary>
        /// Origin state dropdownlist.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlOriState;
        /// <summary>
        /// Destination state dropdownlist.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlDesState;
        /// <summary>
        /// Transition name text field.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputText txtTransition;
        /// <summary>
        /// Treeview.
        /// </summary>
        protected TreeView tvwProject;

        /// <summary>
        /// Issue type Id for adding new transitiion.
        /// </summary>
        private int m_iIssueTypeId;
        /// <summary>
        /// The Project or Template Id for the issue type to add.
        /// </summary>
        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Project or project template flag.
        /// </summary>
        private bool m_isTemplate = true;
        /// <summary>
        /// Prefix.
        /// </summary>
        private string ERRORMESSAGEPREFIX = "Error adding transition: ";
        /// <summary>
        /// Prefix.
        /// </summary>
        private string ERRORPREFIX = "Error: ";

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Runs on every request, postbacks included, so the fields are reloaded before the
            // Save, Cancel or dropdown handlers read them.
            Initialize();
        }

        private void Initialize()
        {
            lblPageTitle.Text = "Add Transition";
            ClearErrorInformation();
            // Must run before LoadTreeData and InitialDdlValue, which read the m_iIssueTypeId,
            // m_iProjectOrTemplateId and m_isTemplate values set here; if it fails before reading
            // the issue type, m_isTemplate keeps its default of true.
            GetParameter();
            LoadTreeData();
            // The origin list is filled only on the first request, so a postback does not reset
            // the user's origin choice.
            if (!IsPostBack)
            {
                InitialDdlValue();
            }
        }

        /// <summary>
        /// Initial ddl control value.
        /// </summary>
        private void InitialDdlValue()
        {
            EnumFlag enumPageStatus = EnumFlag.Init;
            DbProvider db = null;
            WorkflowStateArray wfa = new WorkflowStateArray();
            try
            {
                ddlOriState.Items.Clear();
                db = new DbProvider();
                WorkflowStates workflowStates = new WorkflowStates(m_iIssueTypeId, db);
                // Candidate origin states come from GetOrigStatesForAdd for this issue type.
                wfa = workflowStates.GetOrigStatesForAdd();
                // If the start state exists, don't add an empty ddl item for the origin state.
                WorkflowTransitions wtl = new WorkflowTransitions(m_iIssueTypeId, db);
                // The blank item, with value "0", is offered only when the issue type has no start
                // transition yet; choosing it passes origin id 0 on to the destination lookup and
                // to AddWorkflowTransition.
                if (wtl.GetStartTransition() == null)
                {
                    ddlOriState.Items.Add(new ListItem("", "0"));
                }

                foreach (WorkflowState wf in wfa)
                {
                    ddlOriState.Items.Add(new ListItem(wf.GetStateName(), wf.GetWorkflowStateId().ToString()));
                }
            }
            catch (ITAException itaEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + itaEx.Message);
                if (itaEx.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumPageStatus = EnumFlag.NotExistException;
                }
            }
            catch (Exception sysEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + sysEx.Message);
                enumPageStatus = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                // The connection is closed first. Then not-exist errors go to Admin.aspx and other
                // unexpected errors to the error page, which returns to this issue type's
                // transition list.
                if (enumPageStatus == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
                else if (enumPageStatus == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + this.GetIssueTypeId());
                }
            }

            // Called after the try block so the destination list matches the origin item the
            // dropdown reports as selected, which for a freshly filled DropDownList is its first
            // item.
            RefreshDestStatusDropdownList();
        }

        /// <summary>
        /// Refresh Dst ddl control value.
        /// </summary>
        private void RefreshDestStatusDropdownList()
        {
            EnumFlag enumPageStatus = EnumFlag.Init;
            DbProvider db = null;
            WorkflowStateArray wfa = new WorkflowStateArray();
            try
            {
                // Cleared first so items from the previous origin never remain.
                ddlDesState.Items.Clear();
                db = new DbProvider();
                WorkflowStates workflowStates = new WorkflowStates(m_iIssueTypeId, db);
                string strSelectedValue = ddlOriState.SelectedValue;
                // An empty value, meaning the origin list has no items, leaves wfa as the empty
                // array, so the destination list stays empty.
                if (strSelectedValue != "")
                {
                    int sofaresult = 0;
                    try
                    {
                        // A value that cannot be converted falls back to 0, the same id the blank
                        // origin item carries; for example "5" gives 5 and "x" gives 0.
                        sofaresult = Convert.ToInt32(strSelectedValue);
                    }
                    catch (Exception exc)
                    {
                        // Do nothing.
                    }

                    wfa = workflowStates.GetDestStatesForAdd(sofaresult);
                }

                foreach (WorkflowState wf in wfa)
                {
                    ddlDesState.Items.Add(new ListItem(wf.GetStateName(), wf.GetWorkflowStateId().ToString()));
                }
            }
            catch (ITAException itaEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + itaEx.Message);
                if (itaEx.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumPageStatus = EnumFlag.NotExistException;
                }
            }
            catch (Exception sysEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + sysEx.Message);
                enumPageStatus = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (enumPageStatus == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
                else if (enumPageStatus == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + this.GetIssueTypeId());
                }
            }
        }

        /// <summary>
        /// Clear information
        /// </summary>
        private void ClearErrorInformation()
        {
            lblErrMessage.Text = "";
        }

        private void LoadTreeData()
        {
            try
            {
                // Uses the ids set by GetParameter; failures here are only shown in the label and
                // never redirect.
                tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_Workflow_Transitions, m_iProjectOrTemplateId, m_isTemplate, this.GetIssueTypeId()));
            }
            catch (ITAException itaEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + itaEx.Message);
            }
            catch (Exception sysEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + sysEx.Message);
            }
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// Wires the dropdown, button and Load handlers before base.OnInit, ahead of the Load and
        /// postback events they handle.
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
            this.ddlOriState.SelectedIndexChanged += new System.EventHandler(this.ddlOriState_SelectedIndexChanged);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            AddTransition();
        }

        private void AddTransition()
        {
            DbProvider db = null;
            EnumFlag flag = EnumFlag.Init;
            try
            {
                // An empty SelectedValue means the list had no item to select, so the missing
                // state is reported as an ITAException and the user stays on the page.
                if (ddlOriState.SelectedValue == "")
                {
                    throw new ITAException(EnumITAException.enumTransitionOrigStateNotExist);
                }
                if (ddlDesState.SelectedValue == "")
                {
                    throw new ITAException(EnumITAException.enumTransitionDestStateNotExist);
                }

                db = new DbProvider();

                int origStateId = 0;
                try
                {
                    // A conversion failure leaves the id at 0, matching the blank origin item's
                    // value.
                    origStateId = Convert.ToInt32(ddlOriState.SelectedValue);
                }
                catch (Exception exc)
                {
                    // Do nothing.
                }

                int desStateId = 0;
                try
                {
                    desStateId = Convert.ToInt32(ddlDesState.SelectedValue);
                }
                catch (Exception exc)
                {
                    // Do nothing.
                }

                // The issue type id is taken from the URL through GetIssueTypeId.
                WorkflowTransitions workflowtrans = new WorkflowTransitions(this.GetIssueTypeId(), db);
                // The name is trimmed, so "  Resolve " is passed as "Resolve".
                workflowtrans.AddWorkflowTransition(txtTransition.Value.Trim(), origStateId, desStateId);

                txtTransition.Value = "";

                flag = EnumFlag.Success;
            }
            catch (ITAException itaEx)
            {
                // An ITA error, such as an unselected state, keeps the user on this page with the
                // message; only success and unexpected errors redirect below.
                lblErrMessage.Text = ERRORMESSAGEPREFIX + itaEx.Message;
                flag = EnumFlag.ITAException;
            }
            catch (Exception sysEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + sysEx.Message);
                flag = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                if (flag == EnumFlag.Success)
                {
                    // Success returns to the transition list of the same issue type.
                    UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + m_iIssueTypeId);
                }
                else if (flag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + m_iIssueTypeId);
                }
            }
        }

        private int GetIssueTypeId()
        {
            // Returns 0 when the parameter is missing, empty or not a valid Int32; for example
            // "12" gives 12 and "abc" gives 0.
            int issuetypeid = 0;
            if (UrlHelper.GetParameter("IssueTypeId") != null && UrlHelper.GetParameter("IssueTypeId") != "")
            {
                try
                {
                    issuetypeid = Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
                }
                catch (Exception exc)
                {
                    // Do nothing.
                }
            }
            return issuetypeid;
        }

        private void GetParameter()
        {
            EnumFlag enumPageStatus = EnumFlag.Init;
            DbProvider db = null;
            try
            {
                db = new DbProvider();
                m_iIssueTypeId = GetIssueTypeId();
                // Loading the issue type yields the id of its owning project or template and
                // whether that owner is a template.
                IssueType issuetype = new IssueType(m_iIssueTypeId, db);
                m_iProjectOrTemplateId = issuetype.GetProjectOrTemplateId();
                m_isTemplate = issuetype.GetIsProjectTemplate();
            }
            catch (ITAException itaEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + itaEx.Message);
                if (itaEx.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist
                        || itaEx.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumPageStatus = EnumFlag.NotExistException;
                }
            }
            catch (Exception sysEx)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(this.ERRORPREFIX + sysEx.Message);
                enumPageStatus = EnumFlag.SystemException;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }

                // Both redirects happen after the connection is closed; not-exist cases go to
                // Admin.aspx and others to the error page.
                if (enumPageStatus == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
                else if (enumPageStatus == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + this.GetIssueTypeId());
                }
            }
        }

        private void ddlOriState_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Rebuilds the destination choices for the newly selected origin.
            RefreshDestStatusDropdownList();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Leaves without saving and returns to this issue type's transition list.
            UrlHelper.Redirect("ProjectManage/WorkflowManage/TransitionList.aspx?IssueTypeId=" + m_iIssueTypeId);
        }
	}
}
