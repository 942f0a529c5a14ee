/*
 * Shows a yes/no confirmation page that toggles the current user's watch on the issue given by the
 * IssueId query string. On every load MyInit asks IsWatchExist whether the user already watches
 * the issue, then fills the confirmation and help labels with either stop-watching or
 * start-watching wording. Clicking Yes checks the watch state again and either deletes the user's
 * watches on the issue or adds one, then redirects to the issue info page. Clicking No redirects
 * there directly. Each method opens its own DbProvider and closes it in finally, where an outcome
 * flag picks any redirect.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// Page for confirming to start or stop watching an issue.
	/// </summary>
	public class IssueWatch : HomeBasePage
	{
        #region ==========Controls==========
        /// <summary>
        /// Designer-bound controls, populated by MyInit and wired to handlers in
        /// InitializeComponent.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblErrMessage;
        protected System.Web.UI.WebControls.Label lblComfirm;
        protected System.Web.UI.WebControls.Label lblYes;
        protected System.Web.UI.WebControls.Label lblNo;
        protected System.Web.UI.WebControls.LinkButton btnYes;
        protected System.Web.UI.WebControls.LinkButton btnNo;
        #endregion
        #region ==========Messages==========
        /// <summary>
        /// The start and stop prefixes are used only when btnYes_Click catches an ITAException;
        /// ERRORPREFIX is used for every other error message.
        /// </summary>
        private string ERRORSTARTMESSAGEPREFIX = "Error starting watch issue ";
        private string ERRORSTOPMESSAGEPREFIX = "Error stopping watch issue ";
        private string ERRORPREFIX = "Error: ";
        #endregion
        #region ==========Form Event==========
        private void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request, postbacks included, so only an error raised by this
			// request is shown.
			lblErrMessage.Text ="";
            MyInit();
        }
        /// <summary>
        /// Initialize.
        /// </summary>
        private void MyInit()
        {
            DbProvider objDb = null;
            // The finally block redirects only for SystemException and NotExistException; Init,
            // Success and a plain ITAException leave the page rendered, with any error shown in
            // lblErrMessage.
            EnumFlag enumFlag = EnumFlag.Init;
            string strComfirm;
            // Read before the try so the finally block can choose a home path even when the try
            // fails; a null user sends the redirect to Login.aspx.
            User objCurrentUser = AccountController.GetCurrentUser();
            try
            {
                strComfirm = "Are you sure to ";
                objDb = new DbProvider();
                
                // GetIssueId throws enumIssueNotExist for a missing or non-numeric id, which the
                // catch below turns into NotExistException.
                Issue objIssue = new Issue(this.GetIssueId(), objDb);
                // IsWatchExist swallows its own errors and returns false, so a failed lookup
                // produces the start-watching wording.
                if (this.IsWatchExist())
                {
                    InitHelpLink(false);
                    strComfirm += "stop watching the issue \"";
                    this.lblYes.Text = HttpUtility.HtmlEncode("Click \"Yes\" to stop watching the issue, and it will be removed from my watch list.");
                    this.lblNo.Text = HttpUtility.HtmlEncode("Click \"No\" to cancel \"Stop Watch\" operation.");                    
                }
                else
                {
                    InitHelpLink(true);
                    strComfirm += "start watching the issue \"";
                    this.lblYes.Text = HttpUtility.HtmlEncode("Click \"Yes\" to start watching the issue, and it will be added to my watch list.");
                    this.lblNo.Text = HttpUtility.HtmlEncode("Click \"No\" to cancel \"Start Watch\" operation.");                    
                }
                try
                {
                    // Uses the title when it is non-empty and otherwise the numeric id; for
                    // example, issue 42 with an empty title gives a question ending in "issue
                    // "42"?".
                    if (objIssue.GetTitle() != null && objIssue.GetTitle() != string.Empty)
                    {
                        strComfirm += objIssue.GetTitle() + "\"?";
                    }
                    else
                    {
                        strComfirm += GetIssueId() + "\"?";
                    }
                }
                catch
                {
                    strComfirm += GetIssueId() + "\"?";                    
                }
                // The whole question is HTML-encoded once here because it can contain the issue
                // title.
                this.lblComfirm.Text = HttpUtility.HtmlEncode(strComfirm);
                enumFlag = EnumFlag.Success;
            }
            catch (ITAException objIssueE)
            {
                lblErrMessage.Text = HttpUtility.HtmlEncode(ERRORPREFIX + objIssueE.Message);
                enumFlag = EnumFlag.ITAException;
                // Only a missing issue becomes NotExistException; other ITAExceptions just display
                // their message.
                if (objIssueE.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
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
                // The connection is closed whether or not the try block succeeded, and before any
                // redirect is issued.
                if (objDb != null)
                {
                    objDb.CloseConnection();
                }
                // A system failure goes to the error page with a home path: Login.aspx without a
                // user, otherwise the user's last tree path. A missing issue goes to the error
                // page pointing back at IssueInfo.aspx.
                if (enumFlag == EnumFlag.SystemException)
                {
                    string strHomeFilePath = null;
                    if (objCurrentUser == null)
                    {
                        strHomeFilePath = Dynamsoft.ITA.Framework.UrlHelper.GetApplicationPath() + "/Login.aspx";
                    }
                    else
                    {
                        strHomeFilePath = objCurrentUser.GetLastTreePath();
                    }
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, strHomeFilePath);
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId=" + GetIssueId());
                }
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
			// InitializeComponent attaches the Load and click handlers during Init, so they are in
			// place before the page's Load and postback events are raised.
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            this.btnNo.Click += new System.EventHandler(this.btnNo_Click);
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion
        /// <summary>
        /// Get issue id.
        /// </summary>
        /// <returns></returns>
        private long GetIssueId()
        {
            long iIssueId = -1;
            // Rejects a missing or non-numeric id before conversion; the -1 initial value is never
            // returned, because the method either assigns a value or throws.
            if (!Common.IsNumeric(Request.QueryString["IssueId"]))
            {
                throw new ITAException(EnumITAException.enumIssueNotExist);
            }
            try
            {
                // A value that passes IsNumeric but that Convert.ToInt64 rejects, such as one
                // beyond the long range, is reported as the same missing-issue exception.
                iIssueId = Convert.ToInt64(Request.QueryString["IssueId"]);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumIssueNotExist);
            }
            return iIssueId;
        }
        #region ==========Events==========
        private void btnYes_Click(object sender, System.EventArgs e)
        {
            DbProvider objDb = null;
            // Starts empty so the error text still has a title slot when the Issue lookup fails
            // before the title is read.
            string strTitle="";
            EnumFlag enumFlag = EnumFlag.Init;
            User objCurrentUser = AccountController.GetCurrentUser();
            try
            {
                objDb = new DbProvider();
                
                Issue objIssue = new Issue(this.GetIssueId(), objDb);
                strTitle = objIssue.GetTitle();
                IssueWatches objIssueWatches = new IssueWatches(objDb);
                // The watch state is queried again at click time rather than taken from the state
                // seen when the page loaded.
                if (this.IsWatchExist())
                {
                    // Every watcher row for the issue that belongs to the current user is deleted,
                    // so duplicate watches are all removed.
                    foreach (Business.IssueWatch objIssueWatch in objIssueWatches.GetWatcherListByIssueId(this.GetIssueId()))
                    {
                        if (objIssueWatch.GetUserId() == AccountController.GetCurrentUserId())
                        {
                            objIssueWatches.DeleteByWatchId(objIssueWatch.GetWatchId());
                        }
                    }
                }
                else
                {
                    objIssueWatches.Add(AccountController.GetCurrentUserId(), this.GetIssueId());
                }
                enumFlag = EnumFlag.Success;
            }
            catch (ITAException objIssueE)
            {
                // The stop or start prefix is chosen by another IsWatchExist query made at this
                // point; the title is HTML-encoded before it is placed in the message.
                if (this.IsWatchExist())
                {
                    lblErrMessage.Text = ERRORSTOPMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(strTitle) + "\": " + objIssueE.Message;
                }
                else
                {
                    lblErrMessage.Text = ERRORSTARTMESSAGEPREFIX + "\"" + HttpUtility.HtmlEncode(strTitle) + "\": " + objIssueE.Message;                    
                }
                enumFlag = EnumFlag.ITAException;
                if (objIssueE.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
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
                // Success returns to the issue info page. A missing issue goes to the error page
                // with a home path, which is Login.aspx without a user and otherwise the last tree
                // path. A system failure goes to the error page pointing at the issue. A plain
                // ITAException leaves the page with its message shown.
                if (enumFlag == EnumFlag.Success)
                {
                    UrlHelper.Redirect("Issue/IssueInfo.aspx?IssueId=" + GetIssueId());
                }
                else if (enumFlag == EnumFlag.NotExistException)
                {
                    string strHomeFilePath = null;
                    if (objCurrentUser == null)
                    {
                        strHomeFilePath = Dynamsoft.ITA.Framework.UrlHelper.GetApplicationPath() + "/Login.aspx";
                    }
                    else
                    {
                        strHomeFilePath = objCurrentUser.GetLastTreePath();
                    }
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text , strHomeFilePath);
                }
                else if (enumFlag == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectHomeErrorPage(lblErrMessage.Text, "Issue/IssueInfo.aspx?IssueId=" + GetIssueId());
                }
            }

        }

        private void btnNo_Click(object sender, System.EventArgs e)
        {
            // Nothing is changed; the user just returns to the issue info page.
            UrlHelper.Redirect("Issue/IssueInfo.aspx?IssueId=" + GetIssueId());        
        }
        #endregion
        /// <summary>
        /// Judge whether watch already exist or not.
        /// </summary>
        /// <returns></returns>
        private bool IsWatchExist()
        {
            // Uses its own DbProvider, separate from any connection the caller holds. Any
            // exception, including an invalid id, is swallowed and leaves the result false. The
            // connection is closed and disposed in finally.
            DbProvider objDb = null;
            bool isExist = false;
            try
            {
                objDb = new DbProvider();
                IssueWatches objIssueWatches = new IssueWatches(objDb);
                isExist = objIssueWatches.IsExist(AccountController.GetCurrentUserId(), GetIssueId());
            }
            catch
            {
            }
            finally
            {
                if(objDb!=null)                    
                {
                    objDb.CloseConnection();
                    objDb.Dispose();
                    objDb = null;
                }
            }
            return isExist;
        }

    }
}
