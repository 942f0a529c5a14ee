/*
 * Shows the conditions of one When or WhenNot field rule in a grid, next to a project tree. The
 * RuleId query parameter drives everything. GetParameter loads the rule's field, issue type, field
 * configuration and project or template into the page fields, which LoadTreeData, InitialTitle and
 * GetUrlParameter_withRule then read. The title is set only on the first load, and the grid is
 * rebuilt on every request. Each data step opens its own DbProvider and closes it in finally. It
 * then redirects: system errors go to the rule list, and "not exist" errors go to an error page
 * that links to Admin.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;
using Rule = Dynamsoft.ITA.Business.Rule;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Web;
namespace Dynamsoft.ITA.Web
{
	public partial class  FieldRuleWhenOrWhenNot : Page
	{
        /// <summary>
        /// Set by GetParameter from the rule; it stays 0 if loading fails.
        /// </summary>
        private int m_iIssueTypeId;
        /// <summary>
        /// Set by GetParameter; it is written into every return URL built by
        /// GetUrlParameter_withRule.
        /// </summary>
        private int m_iFieldConfigurationId = 0;

        /// <summary>
        /// Rule's field, set by GetParameter and read by InitialTitle for the page title.
        /// </summary>
        private Field m_objField;
        private int m_iProjectOrTemplateId = 0;
        /// <summary>
        /// Defaults to true until GetParameter reads the issue type.
        /// </summary>
        private bool m_isTemplate = true;
        /// <summary>
        /// Decides the IsFromIssueType flag in return URLs; the default produces "1".
        /// </summary>
        private EnumFieldsConfigurationFromType m_enumFromType = EnumFieldsConfigurationFromType.enumIssueType;
		private string ERRORMESSAGEPREFIX = "Error: ";
		/// <summary>
		/// Prepended to exception messages before they are HTML-encoded into lblErrMessage.
		/// </summary>
		private string ERRORPREFIX = "Error: ";

        protected Label lblPageTitle;

        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.Label lblErrMessage;
        
        protected System.Web.UI.WebControls.TextBox txtCurrentPageIndex;
        /// <summary>
        /// Sort expression passed to GetWhenOrWhennot each time the grid is built; as a posted
        /// TextBox it keeps its value across postbacks.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtSortExpression;
        protected System.Web.UI.WebControls.TextBox txtCurrentGridRowAndColumn;
        protected System.Web.UI.WebControls.TextBox checkBoxValue;
        protected System.Web.UI.WebControls.TextBox oldcheckBoxValue;
        protected System.Web.UI.WebControls.TextBox Key;
        protected HtmlTableRow tdValue;
        /// <summary>
        /// Its Source is replaced on every request by InitGrid.
        /// </summary>
        protected ITAGrid grdWhen;
        protected HtmlTableRow tdUser;
        protected Label lblWhenMessage;

        protected TreeView tvwProject;
        protected Label lblWhennotMessage;

        protected HtmlGenericControl NoteMessageTitle;
        protected HtmlGenericControl NoteMessage_When;
        protected HtmlGenericControl NoteMessage_WhenNot;
        
        protected HtmlAnchor btnReturn;
        protected HtmlAnchor btnAdd;

#region Page Event
        private void Page_Load(object sender, System.EventArgs e)
        {
            Initialize();            
        }
#endregion

#region Initialize
       
        /// <summary>
        /// Order matters. The error label is cleared first, and GetParameter must run before
        /// LoadTreeData and InitialTitle because they read the fields it sets. The title is set
        /// only on the first load, while the grid is rebuilt on every request.
        /// </summary>
        private void Initialize()
        {
            ClearErrorInformation();
            GetParameter();
            LoadTreeData();
            
            if (!this.IsPostBack)
            {
                InitialTitle();
            }

            InitGrid();
        }
        
        /// <summary>
        /// Reloads the rule only to choose between "When" and "WhenNot" wording. The field name is
        /// HTML-encoded together with the quotes around it.
        /// </summary>
        private void InitialTitle()
        {
            EnumFlag enumResult = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();
                Rule objRule = new Rule(GetRuleId(), objDbProvider);
                if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen)
                {
                    this.lblPageTitle.Text = HttpUtility.HtmlEncode("When Rule of Field \"" + m_objField.GetFieldName() + "\"");
                }
                else
                {
                    this.lblPageTitle.Text = HttpUtility.HtmlEncode("WhenNot Rule of Field \"" + m_objField.GetFieldName() + "\"");
                }
            }
            catch (ITAException ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                // These nine "not exist" codes send the user to the generic error page. Any other
                // ITAException leaves its message on the label, and the page goes on rendering.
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
                    enumResult = EnumFlag.NotExistException;
                }
            }
            catch (Exception ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumResult = EnumFlag.SystemException;
            }
            finally
            {
                // The connection is closed before any redirect in the same finally block.
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (enumResult == EnumFlag.SystemException)
                {
                    // Redirects back to the rule list for this configuration, built from the
                    // fields GetParameter set.
                    UrlHelper.RedirectErrorPage("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
                }
                else if (enumResult == EnumFlag.NotExistException)
                {
                    // Passes the already-encoded label text as the message, with Admin.aspx as the
                    // target.
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text, "Admin.aspx");

                }
            }


        }
        
        /// <summary>
        /// Builds the grid source for the current user. The populate helper is told true for a When
        /// rule and false otherwise. The same error routing as InitialTitle applies.
        /// </summary>
        private void InitGrid()
        {
            EnumFlag enumResult = EnumFlag.Init;
            DbProvider objDbProvider = null;
            WhenOrWhennotPopulate objWhenOrWhennotPopulate = null;

            try
            {
                objDbProvider = new DbProvider();
                User objCurrentUser = AccountController.GetCurrentUser();
                Rule objRule = new Rule(GetRuleId(), objDbProvider);
                if (objRule.GetRuleType() == EnumFieldRuleType.enumWhen)
                {
                    objWhenOrWhennotPopulate = new WhenOrWhennotPopulate(objCurrentUser, GetRuleId(), true, objDbProvider);
                }
                else
                {
                    objWhenOrWhennotPopulate = new WhenOrWhennotPopulate(objCurrentUser, GetRuleId(), false, objDbProvider);
                }
                // The current sort expression is applied on every rebuild, including postbacks.
                grdWhen.Source = objWhenOrWhennotPopulate.GetWhenOrWhennot(this.txtSortExpression.Text);
            }
            catch (ITAException ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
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
                    enumResult = EnumFlag.NotExistException;
                }
            }
            catch (Exception ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumResult = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }

                if (enumResult == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
                }
                else if (enumResult == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"Admin.aspx");

                }
            }
            
        }


        /// <summary>
        /// Runs first on each request, so only messages from this request are shown.
        /// </summary>
        private void ClearErrorInformation()
        {
            this.lblErrMessage.Text = "";
        }

        /// <summary>
        /// Configures the project tree from the fields GetParameter set. Errors are only shown,
        /// with no redirect, unlike the other loading steps.
        /// </summary>
        private void LoadTreeData()
        {
            try
            {
                this.tvwProject.SetTreeViewParameter(new TreeViewParameter(EnumTreeManageNodeType.Project_IssueTypeManage_FieldConfigure_Field, m_iProjectOrTemplateId, m_isTemplate, m_iIssueTypeId, m_iFieldConfigurationId));
            }
            catch (ITAException ex)
            {
                // This message is HTML-encoded, like the other error messages on this page.
                this.lblErrMessage.Text = HttpUtility.HtmlEncode("Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
            }

        }



        #endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Wires the Return, Add and Load handlers before base.OnInit.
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
            btnReturn.ServerClick += new System.EventHandler(btnReturn_ServerClick);
            btnAdd.ServerClick += new System.EventHandler(btnAdd_ServerClick);
			this.Load += new System.EventHandler(this.Page_Load);
		}

        private void btnReturn_ServerClick(object sender, System.EventArgs e)
        {
            // Returns to the rule list with the configuration id and from-type flag.
            UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
        }

        private void btnAdd_ServerClick(object sender, System.EventArgs e)
        {
            // The add page receives only the RuleId; it gets no configuration parameters.
            UrlHelper.Redirect("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotAdd.aspx?RuleId=" + GetRuleId());
        }



        /// <summary>
        /// A missing, empty or unparseable RuleId yields 0; the same happens for a value outside
        /// int range, because the catch swallows the conversion error. For example, "12" gives 12
        /// and "abc" gives 0. The URL is reread on each call, and several calls are made per
        /// request.
        /// </summary>
        private int GetRuleId()
        {
            int iRuleId = 0;
            if (UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
            {
                try
                {
                    iRuleId = System.Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
                }
                catch
                {
                }
            }
            return iRuleId;
        }
        

        /// <summary>
        /// Loads the rule and then its issue type, and copies the ids and the template flag into
        /// page fields for later steps. Unlike the other steps, any ITAException first sets
        /// EnumFlag.ITAException, and the "not exist" codes then upgrade it.
        /// </summary>
        private void GetParameter()
        {
            EnumFlag enumResult = EnumFlag.Init;
            DbProvider objDbProvider = null;
            try
            {
                objDbProvider = new DbProvider();

                Rule objRule = new Rule(GetRuleId(), objDbProvider);
                m_objField = objRule.GetField();
                m_iIssueTypeId = objRule.GetIssueTypeId();
                m_iFieldConfigurationId = objRule.GetFieldConfigurationId();
                m_enumFromType = objRule.GetFromType();
                // The project or template id and the template flag come from the rule's issue
                // type, not from the rule itself.
                IssueType objIssueType = new IssueType(m_iIssueTypeId, objDbProvider);
                m_iProjectOrTemplateId = objIssueType.GetProjectOrTemplateId();
                m_isTemplate = objIssueType.GetIsProjectTemplate();

            }
            catch (ITAException ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumResult = EnumFlag.ITAException;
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
                    enumResult = EnumFlag.NotExistException;
                }
            }
            catch (Exception ex)
            {
                this.lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + ex.Message);
                enumResult = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                if (enumResult == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectErrorPage("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx?" + GetUrlParameter_withRule());
                }
                else if (enumResult == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectErrorPage(this.lblErrMessage.Text,"Admin.aspx");

                }
            }

        }

        /// <summary>
        /// With configuration id 5 and from-type issue type, the result is
        /// "FieldConfigurationId=5&amp;IsFromIssueType=1"; any other from type gives "0". If
        /// GetParameter failed, the defaults give "FieldConfigurationId=0&amp;IsFromIssueType=1".
        /// </summary>
        private string GetUrlParameter_withRule()
        {
            string strURLParameter = "";

            strURLParameter += "FieldConfigurationId=" + m_iFieldConfigurationId;
            if (m_enumFromType == EnumFieldsConfigurationFromType.enumIssueType)
            {
                strURLParameter += "&IsFromIssueType=1";
            }
            else
            {
                strURLParameter += "&IsFromIssueType=0";

            }

            return strURLParameter;
        }

        #endregion
    }
}
