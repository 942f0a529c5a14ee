/*
 * Renders the create issue form for the issue type named in the query string. A CreateAnalyze
 * built for that issue type and the current user supplies the project id, the issue type and
 * project names, and the form table added to the page. The id strings are handed to the markup's
 * script. Any failure closes the connection and sends the user to an error page pointing at
 * HomeManage.aspx. When the issue type has no state values defined, the error page is a friendly
 * one with a second link to the state list of that issue type.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;

namespace Dynamsoft.ITA.Web
{
    public class IssueCreate : HomeBasePage
    {
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblCreateTitle;
        protected System.Web.UI.HtmlControls.HtmlGenericControl tblNarrowContent;
        /// <summary>
        /// These strings are filled in Page_Load for use by the markup's script, with the menu flag
        /// set to "true" or "false".
        /// </summary>
        protected string JsProjectId;
        protected string JsIssueTypeId;
        protected string JsIsRefreshMenu;

        private void Page_Load(object sender, System.EventArgs e)
        {
            EnumFlag enumFlag = EnumFlag.Init;
            string strErrMess = null;
            DbProvider db = null;
            int iIssueTypeId = 0;
            try
            {
                InitHelpLink();

                Dynamsoft.ITA.Business.User user = AccountController.GetCurrentUser();
                int iCurrentUserId = user.GetUserId();

                // Only the exact text "True" turns on the menu refresh; "true" or any other value
                // gives "false".
                if (Request.QueryString["isRefreshMenu"] != null && Request.QueryString["isRefreshMenu"] == "True")
                {
                    JsIsRefreshMenu = "true";
                }
                else
                {
                    JsIsRefreshMenu = "false";
                }

                // This can throw before any connection is opened; for example, IssueTypeId=abc
                // raises enumIssueTypeNotExist, which is not the state case, so it ends on the
                // home error page.
                iIssueTypeId = GetIssueTypeId();

                db = new DbProvider();
                CreateAnalyze createAnalyze = new CreateAnalyze(this, iIssueTypeId, iCurrentUserId, db);
                JsProjectId = createAnalyze.GetProjectId().ToString();
                JsIssueTypeId = iIssueTypeId.ToString();

                String issueTypeName = createAnalyze.GetIssueTypeName();
                String projectName = createAnalyze.GetProjectName();

                this.HomeInit(new HomeTreeParameter(EnumHomeTreeNodeType.Home_Project_CreateIssues_CreateIssue, createAnalyze.GetProjectId(), 0, iIssueTypeId));

                lblCreateTitle.Text = HttpUtility.HtmlEncode(string.Format("Create {0} of {1}", issueTypeName, projectName));
                // The form table built by CreateAnalyze is inserted as a child control of the
                // content element.
                tblNarrowContent.Controls.Add(createAnalyze.GetTable());


                enumFlag = EnumFlag.Success;
            }
            //捕获系统异常
                    catch (System.Exception ex)
                    {
                        strErrMess = HttpUtility.HtmlEncode("Error adding issue: " + ex.Message);
                        String strAppPath = UrlHelper.GetApplicationPath() + "/";
                        String fieldMappingsPage = strAppPath + "ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + iIssueTypeId;
                        // The catch covers every exception, and the cast picks out ITAExceptions
                        // so the missing state case can be told apart.
                        ITAException itaException = ex as ITAException;
                        if (itaException != null && itaException.GetExceptionEnum() == EnumITAException.enumStateUndefinedInIssueType)
                        {
                            // This fixed message replaces the encoded one; the friendly error page
                            // supplies the link to the state list.
                            strErrMess = "Sorry. There is no value defined in the state field. Before creating an issue, please add values to the state field for the current workflow. To add so, click here.";
                            enumFlag = EnumFlag.ITAException;
                        }
                        else
                        {
                            enumFlag = EnumFlag.SystemException;
                        }
                    }
            finally
            {

                if (db != null)
                {
                    db.CloseConnection();
                }

                // Both checks run in finally after the connection is closed, and only one flag can
                // be set, so at most one redirect happens.
                if (enumFlag == EnumFlag.ITAException)
                {
                    String toPageUrl = "HomeManage.aspx";
                    String strAppPath = UrlHelper.GetApplicationPath() + "/";

                    //点击Go to state management将会跳转到这个页面                    
                    String secondLinkUrl = strAppPath + "ProjectManage/WorkflowManage/StateList.aspx?IssueTypeId=" + iIssueTypeId;
                    UrlHelper.RedirectFriendlyErrorPage(strErrMess, toPageUrl, secondLinkUrl, true);
                }

                if (enumFlag == EnumFlag.SystemException)
                {
                    String toPageUrl = "HomeManage.aspx";
                    UrlHelper.RedirectHomeErrorPage(strErrMess, toPageUrl);
                }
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Returns the parsed IssueTypeId or throws enumIssueTypeNotExist, so the initial -1 is
        /// never returned. The inner catch also covers values that pass the numeric check but do
        /// not fit in an int.
        /// </summary>
        private int GetIssueTypeId()
        {
            //如果出现异常，将**转向跳转到HomeManage.aspx**

            int id = -1;

            if (!Common.IsNumeric(Request.QueryString["IssueTypeId"]))
            {
                throw new ITAException(EnumITAException.enumIssueTypeNotExist);
            }

            try
            {
                id = System.Convert.ToInt32(Request.QueryString["IssueTypeId"]);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumIssueTypeNotExist);
            }
            return id;
        }
    }
}
