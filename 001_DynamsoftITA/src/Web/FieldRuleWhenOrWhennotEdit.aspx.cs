/*
 * Lets a user edit the constant value of one When or WhenNot field rule, picked by the RuleId
 * query parameter. Every request first loads the rule to learn its field, issue type, parent rule,
 * field configuration and whether it is a When rule. It then uses those values to set the project
 * tree and the error prefix. Only the first request fills the title and the text boxes. Save
 * writes the trimmed value back through Rule and returns to the parent rule's list page; Cancel
 * returns there without saving.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;

namespace Dynamsoft.ITA.Web
{
	public class FieldRuleWhenOrWhennotEdit : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblPageTitle;
		protected System.Web.UI.WebControls.Label lblErrMessage;

        protected System.Web.UI.WebControls.LinkButton btnSave;

        protected System.Web.UI.HtmlControls.HtmlInputText txtValue;
        protected System.Web.UI.HtmlControls.HtmlInputText txtField;
        protected System.Web.UI.WebControls.LinkButton btnCancel;
        protected TreeView tvwProject;
        /// <summary>
        /// Set from the rule's type in GetParameter and used to choose the title wording and the
        /// error prefix; the default of true holds only until GetParameter reads the rule.
        /// </summary>
        private bool m_isWhen = true;
        private bool m_isTemplate = true;

        private int m_iIssueTypeId = 0;
        private int m_iFieldConfigurationId = 0;
        /// <summary>
        /// Id of the rule this condition belongs to, which every return URL carries as RuleId. If
        /// GetParameter fails before reading it, the page returns to RuleId=0.
        /// </summary>
        private int m_iParentRuleId = 0;

        private Field m_objField;
        private int m_iProjectOrTemplateId;
        /// <summary>
        /// Filled by InitialErrorMessage with a When or WhenNot wording and put in front of
        /// messages from rule updates that fail with an ITAException.
        /// </summary>
        private string ERRORMESSAGEPREFIX = "";
        private string ERRORPREFIX = "Error: ";
		private void Page_Load(object sender, System.EventArgs e)
		{
            //得到参数值
            Initialize();
		}

        /// <summary>
        /// Runs on every request, postbacks included, because the values read from the rule live
        /// only in this page instance and Save and Cancel need them again to build their redirects.
        /// GetParameter must run first, since the tree, the error prefix and the title all read
        /// what it stores.
        /// </summary>
        private void Initialize()
        {
            //清空错误信息
            ClearErrorInformation();

            //首先得到参数
            GetParameter();

            //装载树
            LoadTreeData();

            InitialErrorMessage();

            //不能修改
            txtField.Disabled = true;

            // The title and text boxes are filled only on the first request, so on a postback
            // txtValue keeps the value the user typed instead of being reset from the database.
            if (!IsPostBack)
            {
                //初始化标题
                InitialTitle();

                //初始化数据
                InitialData();
            }
        }

        /// <summary>
        /// Reads the rule again on its own connection, looks up the name of the condition field by
        /// the id the rule stores, and shows that name with the rule's constant value. An
        /// ITAException that reports a missing rule, field, transition, issue type, project or
        /// template sends the user to the error page with Admin.aspx as the return target. Any
        /// other exception returns to the parent rule's list, and the remaining ITA errors only
        /// show their message.
        /// </summary>
        private void InitialData()
        {
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider dp = null;

            try
            {
                dp = new DbProvider();

                Rule objRule = new Rule(GetRuleId(), dp);

                int iConditionFieldId = objRule.GetConditionFieldId();
                Field objConditionField = new Field(iConditionFieldId, dp);

                string strFieldName = objConditionField.GetFieldName();

                string strInfo = objRule.GetConstantValue();

                txtField.Value = strFieldName;
                txtValue.Value = strInfo;
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                if (ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist || 
                    ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion  ||
                    ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    ex.GetExceptionEnum() == EnumITAException.enumTransitionNotExist             ||
                    ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist              ||
                    ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist            ||
                    ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist				||
		            ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist      ||
		            ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                }
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                // The connection is closed before any redirect, so it is released even when the
                // page leaves from here.
                if (dp != null)
                {
                    dp.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
                }
                else if (enumFlag  == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }
            }
        }

        /// <summary>
        /// 初始化Title
        /// </summary>
        private void InitialTitle()
        {
            //初始化标题和提示信息
            if (m_isWhen)
            {
                // m_objField is the field that owns the rule, not the condition field shown in
                // txtField.
                lblPageTitle.Text = HttpUtility.HtmlEncode("Edit \"When\" Rule of Field \"" + m_objField.GetFieldName() + "\"");
            }
            else
            {
                lblPageTitle.Text = HttpUtility.HtmlEncode("Edit \"WhenNot\" Rule of Field \"" + m_objField.GetFieldName() + "\"");
            }
        }

        /// <summary>
        /// 初始化错误信息
        /// </summary>
        private void InitialErrorMessage()
        {
            if (m_isWhen)
            {
                ERRORMESSAGEPREFIX = "Error editing when condition: ";
            }
            else
            {
                ERRORMESSAGEPREFIX = "Error editing whennnot condition: ";
            }
        }

        /// <summary>
        /// 清空错误信息
        /// </summary>
        private void ClearErrorInformation()
        {
            lblErrMessage.Text = "";
        }

        /// <summary>
        /// 装载数
        /// </summary>
        private void LoadTreeData()
        {
            //设置弹出树信息
            //得到传递参数
            TreeViewParameter currPara = new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field,
                                                               m_iProjectOrTemplateId,
                                                               m_isTemplate,
                                                               m_iIssueTypeId,
                                                               m_iFieldConfigurationId);

            // The tree opens at the field-configuration field level of the owning project or
            // template. A failure here only shows its message and does not stop the rest of the
            // page.
            try
            {
                tvwProject.SetTreeViewParameter(currPara);
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = "Error: " + ex.Message;
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }
        }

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
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            UpdateCondition();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Cancel discards the edit and goes back to the parent rule's list without touching
            // the database.
            UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
        }

        //修改条件
        private void UpdateCondition()
        {
            DbProvider dp = null;
            EnumFlag enumFlag = EnumFlag.Init;

            // Rebuilds the rule from RuleId and stores the trimmed value whatever the rule's type.
            // Only a completed update sets Success and leads back to the list. An ITAException
            // keeps the user on this page, with the When or WhenNot prefix, so the value can be
            // corrected, while any other exception goes to the general error page.
            try
            {
                dp = new DbProvider();

                Rule objRule = new Rule(GetRuleId(), dp);

                if (m_isWhen)
                {
                    // Leading and trailing spaces are removed, so " 10 " is stored as "10".
                    objRule.SetRuleConstantValue(txtValue.Value.Trim());
                }
                else
                {
                    objRule.SetRuleConstantValue(txtValue.Value.Trim());
                }
                enumFlag = EnumFlag.Success;
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = ERRORMESSAGEPREFIX + ex.Message;
                enumFlag = EnumFlag.ITAException;
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (dp != null)
                {
                    dp.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text);
                }
                else if (enumFlag == EnumFlag.Success)
                {
                    UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
                } 
            }
        }

        //得到参数RuleId
        private int GetRuleId()
        {
            // Returns 0 when RuleId is missing, empty or not a valid Int32, for example "abc" or
            // "99999999999"; the Rule constructor then receives 0.
            int iRuleId = 0;
            if (UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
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

        //得到规则的字段、IssueType、ParentRuleId、FieldConfigurationId以及ProjectOrTemplateId，用于显示树形视图
        private void GetParameter()
        {
            // Loads the rule once and fills the fields that the tree, the title and the redirects
            // need. It then reads the rule's issue type to learn the owning project or template id
            // and whether that owner is a template. Errors are handled as in InitialData, but a
            // system error redirects with whatever m_iParentRuleId held when the failure happened.
            EnumFlag enumFlag = EnumFlag.Init;
            DbProvider dp = null;
            try
            {
                dp = new DbProvider();

                Rule objRule = new Rule(GetRuleId(), dp);

                m_objField = objRule.GetField();
                m_iIssueTypeId = objRule.GetIssueTypeId();
                m_iParentRuleId = objRule.GetParentRuleId();
                m_iFieldConfigurationId = objRule.GetFieldConfigurationId();

                // Any rule type other than enumWhen is treated as WhenNot.
                if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen)
                {
                    m_isWhen = true;
                }
                else
                {
                    m_isWhen = false;
                }

                IssueType objIssueType = new IssueType(m_iIssueTypeId, dp);
                m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
                m_isTemplate = objIssueType.GetIsProjectTemplate();
            }
            catch (ITAException ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumFlag = EnumFlag.ITAException;

                if (ex.GetExceptionEnum() == EnumITAException.enumRuleNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInTranstion ||
                    ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExistInIssueType ||
                    ex.GetExceptionEnum() == EnumITAException.enumTransitionNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumFieldsFieldNotExist ||
                    ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist ||
		            ex.GetExceptionEnum() == EnumITAException.enumProjectOrTemplateNotExist ||
		            ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    enumFlag = EnumFlag.NotExistException;
                } 
            }
            catch (Exception ex)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumFlag = EnumFlag.SystemException;
            }
            finally
            {
                if (dp != null)
                {
                    dp.CloseConnection();
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx?RuleId=" + m_iParentRuleId);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(lblErrMessage.Text, "Admin.aspx");
                }  
            }
        }
	}
}
