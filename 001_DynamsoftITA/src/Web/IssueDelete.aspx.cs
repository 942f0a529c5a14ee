/*
 * Confirmation page for deleting one issue, named by the IssueId query string. Page_Load parses
 * the id on every request, and on first load MyInit shows the issue title and warns when other
 * issues link to it. Yes deletes the issue, and No returns to the issue's info page. Each database
 * step opens its own DbProvider and closes it in a finally block before any redirect. An EnumFlag
 * result then picks the target: the user's last tree path (or the login page when no user is
 * signed in) for success or a missing issue, and the issue info page for other failures.
 */
namespace Dynamsoft.ITA.Web
{
    using Dynamsoft.ITA.Business;
    using Dynamsoft.ITA.Framework;
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    public class IssueDelete : HomeBasePage
    {
        protected Label lblErrMessage;
        /// <summary>
        /// Set by Page_Load on every request, postbacks included. The button handlers run after
        /// Load, so they see the parsed id.
        /// </summary>
        private long lIssueId;
        protected Label lblComfirm;
        protected Label lblWarning;
        protected LinkButton btnYes;
        protected LinkButton btnNo;
        private const string ERRORPREFIX = "Error: ";
        private const string ERRORDELETEMESSAGEPREFIX = "Error deleting issue ";

        /// <summary>
        /// Makes no database call and just returns to the info page for the same id.
        /// </summary>
        private void btnNo_Click(object sender, EventArgs e)
        {
            UrlHelper.Redirect("Issue/IssueInfo.aspx?IssueId=" + this.lIssueId);
        }

        /// <summary>
        /// The title is read before Delete so that an error message can name the issue. If the
        /// Issue constructor throws, the title stays empty and the message shows "".
        /// </summary>
        private void btnYes_Click(object sender, EventArgs e)
        {
            User currentUser = AccountController.GetCurrentUser();
            DbProvider objDbProvider = null;
            string issueTitle = "";
            EnumFlag success = EnumFlag.Init;
            try
            {
                objDbProvider = new DbProvider();
                Issue issue = new Issue(this.lIssueId, objDbProvider);
                issueTitle = issue.GetTitle();
                issue.Delete();
                success = EnumFlag.Success;
            }
            catch (ITAException exp)
            {
                this.lblComfirm.Text = "Error deleting issue " + "\"" + HttpUtility.HtmlEncode(issueTitle) + "\": " + HttpUtility.HtmlEncode(exp.Message);
                success = EnumFlag.ITAException;
                // A missing issue is split out from other ITAException cases so that it is sent to
                // the error page with a link back to the tree rather than to the issue.
                if (exp.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                {
                    success = EnumFlag.NotExistException;
                }
            }
            catch (Exception anyexp)
            {
                this.lblComfirm.Text = HttpUtility.HtmlEncode("Error: " + anyexp.Message);
                success = EnumFlag.SystemException;
            }
            finally
            {
                // The connection is closed before any of the redirects below.
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                // Outcomes: Success goes to the last tree path. NotExistException goes to the home
                // error page with that same path as the way back. SystemException goes to the
                // error page pointing back to the issue. Any other ITAException leaves the page in
                // place, showing the message in lblComfirm.
                if (success == EnumFlag.Success)
                {
                    string lastTreePath = null;
                    if (currentUser == null)
                    {
                        lastTreePath = UrlHelper.GetApplicationPath() + "/Login.aspx";
                    }
                    else
                    {
                        lastTreePath = currentUser.GetLastTreePath();
                    }
                    UrlHelper.Redirect(lastTreePath);
                }
                else if (success == EnumFlag.NotExistException)
                {
                    string lastTreePath = null;
                    if (currentUser == null)
                    {
                        lastTreePath = UrlHelper.GetApplicationPath() + "/Login.aspx";
                    }
                    else
                    {
                        lastTreePath = currentUser.GetLastTreePath();
                    }
                    UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, lastTreePath);
                }
                else if (success == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, "Issue/IssueInfo.aspx?IssueId=" + this.lIssueId);
                }
            }
        }

        /// <summary>
        /// Two checks both map to enumIssueNotExist. Common.IsNumeric rejects non-numeric text, and
        /// Convert.ToInt64 can still throw, for example on a value outside the long range. A valid
        /// value such as "42" returns 42.
        /// </summary>
        private long GetIssueId()
        {
            long lIssueId = -1L;
            if (!Common.IsNumeric(base.Request.QueryString["IssueId"]))
            {
                throw new ITAException(EnumITAException.enumIssueNotExist);
            }
            try
            {
                lIssueId = Convert.ToInt64(base.Request.QueryString["IssueId"]);
            }
            catch
            {
                throw new ITAException(EnumITAException.enumIssueNotExist);
            }
            return lIssueId;
        }

        private void InitializeComponent()
        {
            this.btnYes.Click += new EventHandler(this.btnYes_Click);
            this.btnNo.Click += new EventHandler(this.btnNo_Click);
            base.Load += new EventHandler(this.Page_Load);
        }

        private void MyInit()
        {
            DbProvider objDbProvider = null;
            EnumFlag success = EnumFlag.Init;
            User currentUser = AccountController.GetCurrentUser();
            try
            {
                objDbProvider = new DbProvider();
                Issue issue = new Issue(this.lIssueId, objDbProvider);
                // If the title cannot be read, the prompt falls back to the numeric id, for
                // example "Delete the issue 42?".
                try
                {
                    this.lblComfirm.Text = HttpUtility.HtmlEncode("Delete the issue " + "\"" + issue.GetTitle() + "\"" +"?");
                }
                catch
                {
                    this.lblComfirm.Text = HttpUtility.HtmlEncode("Delete the issue " + this.lIssueId + "?");
                }
                IssueLinks issueLinks = new IssueLinks(this.lIssueId, objDbProvider);
                DataResultTable dataResultTable = issueLinks.GetLinkingIssuesInfo();
                // The warning stays hidden when GetLinkingIssuesInfo returns null or no rows.
                // Otherwise its text is built in two HTML-encoded parts.
                if (dataResultTable == null || dataResultTable.GetRows().Count == 0)
                {
                    this.lblWarning.Visible = false;
                }
                else
                {
                    this.lblWarning.Text = HttpUtility.HtmlEncode("Warning: this issue is linked with other issue(s).");
                    this.lblWarning.Text = this.lblWarning.Text + HttpUtility.HtmlEncode(" If it is deleted, the relations will be broken.");
                }
            }
            catch (ITAException exp)
            {
                this.lblComfirm.Text = HttpUtility.HtmlEncode("Error: " + exp.Message);
                success = EnumFlag.ITAException;
                if (exp.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                {
                    success = EnumFlag.NotExistException;
                }
            }
            catch (Exception anyexp)
            {
                this.lblComfirm.Text = HttpUtility.HtmlEncode("Error: " + anyexp.Message);
                success = EnumFlag.SystemException;
            }
            finally
            {
                if (objDbProvider != null)
                {
                    objDbProvider.CloseConnection();
                }
                // Unlike btnYes_Click there is no success branch, so the page renders normally. A
                // plain ITAException also renders the page, with the error text in lblComfirm.
                if (success == EnumFlag.NotExistException)
                {
                    string lastTreePath = null;
                    if (currentUser == null)
                    {
                        lastTreePath = UrlHelper.GetApplicationPath() + "/Login.aspx";
                    }
                    else
                    {
                        lastTreePath = currentUser.GetLastTreePath();
                    }
                    UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, lastTreePath);
                }
                else if (success == EnumFlag.SystemException)
                {
                    UrlHelper.RedirectHomeErrorPage(this.lblComfirm.Text, "Issue/IssueInfo.aspx?IssueId=" + this.lIssueId);
                }
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            // Runs before the IsPostBack check. An ITAException thrown by GetIssueId is not caught
            // here, so it leaves Page_Load.
            this.lIssueId = this.GetIssueId();
            if (!base.Page.IsPostBack)
            {
                InitHelpLink();
                this.MyInit();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Handlers are wired before base.OnInit, which attaches Page_Load to Load and the
            // button clicks to their handlers.
            this.InitializeComponent();
            base.OnInit(e);
        }
    }
}
