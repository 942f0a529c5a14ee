/*
 * Drives the issue actions over HTTP on the running site: attachments, links, copy, move, delete,
 * watch, quick search and printing a query result. Every test logs in through Site.Admin and gets
 * fresh issues or projects from the IssueTests helpers. It tags titles with Unique so that its
 * assertions on page text only match its own data in the shared database. Database.Open is used
 * either to seed state the pages don't offer or to confirm in the database what a page claims.
 * Follow turns the answer of IssueForm.Save into the page that answer points to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Attachments, links, copy, move, delete, watch, quick search and the printed list of an
    /// issue query, driven over HTTP on the running site.</summary>
    public class IssueActionTests
    {
        /// <summary>
        /// Ten hex digits from a new GUID.
        /// </summary>
        static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>
        /// saved.Key is the ErrorType and must be "0" (saved). The Value is a site path such as
        /// "/ITA/Issue/IssueInfo.aspx?IssueId=5", and its "/ITA/" prefix is cut off so the session
        /// fetches "Issue/IssueInfo.aspx?IssueId=5".
        /// </summary>
        static WebPage Follow(WebSession session, KeyValuePair<string, string> saved)
        {
            Assert.Equal("0", saved.Key);
            return session.Get(saved.Value.Substring("/ITA/".Length));
        }

        /// <summary>The attachment list page in the Attachments tab's frame, with a file uploaded on it.</summary>
        static WebPage Upload(WebSession session, string frameUrl, string fileName, byte[] content)
        {
            var frame = session.Get(frameUrl);
            // The file is posted in the fileAttachment input with the description "the log", with
            // btnUpload as the button pressed.
            return session.SubmitFile(frame, new Dictionary<string, string> { { "txt_Description", "the log" } }, "btnUpload", "fileAttachment", fileName, content);
        }

        [Fact]
        public void FileAttachedOnTheFormIsDownloadedWithTheSameBytes()
        {
            int issueTypeId, projectId = IssueTests.NewProject(out issueTypeId);
            var session = Site.Admin();
            var form = new IssueForm(session.Get("Issue/IssueCreate.aspx?ProjectId=" + projectId + "&IssueTypeId=" + issueTypeId));
            // The iframe source is written relative to the page with "../", and only the part
            // after it is captured. HtmlDecode at the next step turns "&amp;" into "&" before
            // fetching.
            string frameUrl = Regex.Match(form.Page.Html, "src=\"\\.\\./(UserControls/IFrameForAttachments\\.aspx[^\"]*)\"").Groups[1].Value;
            string text = "log line " + Unique();
            // ASCII bytes are used so the downloaded body can be compared to the same text.
            var frame = Upload(session, WebUtility.HtmlDecode(frameUrl), "crash.log", Encoding.ASCII.GetBytes(text));
            Assert.Contains(">crash.log<", frame.Html);
            form.Values[7] = "With a log " + Unique();
            // The frame's strAttachmentId list ends with a comma, so "12," becomes "12" before it
            // goes into the form's Attachment control.
            form.AttachmentIds = frame.ValueOf("strAttachmentId").TrimEnd(',');

            // The saved issue's id is read from the query string of the page that Follow lands on.
            long issueId = long.Parse(Regex.Match(Follow(session, form.Save(session)).Url.Query, @"IssueId=(\d+)").Groups[1].Value);
            var list = session.Get("UserControls/IFrameForAttachments.aspx?issueid=" + issueId + "&state=view");
            // The download link is found by the file name it shows, on the attachment list of the
            // saved issue in view state.
            var download = Regex.Match(list.Html, "href=\"/ITA/(Issue/AttachmentDownload\\.aspx\\?attachmentid=\\d+)\"[^>]*>crash.log<");
            Assert.True(download.Success, "no download link");
            Assert.Equal(text, session.Get(download.Groups[1].Value).Html);
        }

        [Fact]
        public void FileOverTheSizeLimitIsRefused()
        {
            int maxKb;
            var db = Database.Open();
            try { maxKb = new GeneralConfiguration(db).GetAttachmentMaxSize(); }
            finally { db.CloseConnection(); }
            // One byte over the limit: with maxKb 1024 that is 1048577 bytes. The frame uses
            // issueid -1 in create state, so no issue has to exist.
            var frame = Upload(Site.Admin(), "UserControls/IFrameForAttachments.aspx?issueid=-1&state=create", "big.bin", new byte[maxKb * 1024 + 1]);
            Assert.Contains("Error: attachment size cannot exceed " + maxKb + " KB.", frame.Html);
            // ValueOf may give null; treating null as "" lets a missing field and an empty field
            // both pass.
            Assert.Equal("", frame.ValueOf("strAttachmentId") ?? "");
        }

        [Fact]
        public void IssueChosenInThePickerIsLinkedAndShownOnBothIssues()
        {
            string token = Unique();
            long target = IssueTests.NewIssue("Target " + token);
            long source = IssueTests.NewIssue("Source " + token);
            var session = Site.Admin();

            // The picker lists the project's issues by one of its queries; its Select button holds "id,..." for the Link tab.
            int projectId;
            var db = Database.Open();
            try { projectId = new Issue(target, db).GetProjectId(); }
            finally { db.CloseConnection(); }
            var picker = session.Get("UserControls/IssuePicker.aspx?ProjectId=" + projectId);
            // Captures the option value whose text starts with "All Issues(".
            string allIssues = Regex.Match(picker.Html, "<option[^>]*value=\"(\\d+)\">All Issues\\(").Groups[1].Value;
            Assert.NotEqual("", allIssues);
            // Posting back with ddlQueries as the event target makes the picker list that query's
            // issues.
            picker = session.Submit(picker, new Dictionary<string, string> { { "ddlQueries", allIssues } }, eventTarget: "ddlQueries");
            Assert.Contains("Target " + token, picker.Html);
            // The Select button's hidden input starts with the target id followed by a comma.
            Assert.Contains("<input type=\"hidden\" value=\"" + target + ",", picker.Html);

            var form = new IssueForm(session.Get("Issue/IssueEdit.aspx?IssueId=" + source));
            // These values go into the Link control of the form's XML on save.
            form.LinkIssueId = target.ToString();
            form.LinkDescription = "blocks " + token;
            var info = Follow(session, form.Save(session));
            Assert.Contains("LinkedIssueInfo.aspx?IssueId=" + target + "\" target=\"_blank\">" + target + ": Target " + token + "<", info.Html);
            Assert.Contains("blocks " + token, info.Html);
            info = session.Get("Issue/IssueInfo.aspx?IssueId=" + target);
            // The target's page also lists the source, so one link shows from both sides.
            Assert.Contains("LinkedIssueInfo.aspx?IssueId=" + source + "\" target=\"_blank\">" + source + ": Source " + token + "<", info.Html);
        }

        [Fact]
        public void IssueIsCopiedMovedToAnotherProjectAndDeleted()
        {
            string title = "Original " + Unique();
            long issueId = IssueTests.NewIssue(title);
            // The new project's issue type id must appear among the options once that project is
            // chosen in the move form.
            int otherTypeId, otherProject = IssueTests.NewProject(out otherTypeId);
            var session = Site.Admin();

            var copy = session.Get("Issue/IssueCopy.aspx?IssueId=" + issueId);
            Assert.Contains(">" + title + "<", copy.Html);
            // The copy page is saved with btnSave, and the resulting URL carries the copy's new
            // IssueId.
            var copied = session.Submit(copy, new Dictionary<string, string> { { "txtTitle", "Copy of " + title } }, eventTarget: "btnSave");
            long copyId = long.Parse(Regex.Match(copied.Url.Query, @"IssueId=(\d+)").Groups[1].Value);
            Assert.NotEqual(issueId, copyId);
            Assert.Contains(">Copy of " + title + "<", copied.Html);

            var move = session.Get("Issue/IssueMove.aspx?IssueId=" + copyId);
            // Choosing the project posts back on ddlProject, which refills the issue types
            // offered.
            move = session.Submit(move, new Dictionary<string, string> { { "ddlProject", otherProject.ToString() } }, eventTarget: "ddlProject");
            Assert.Contains("value=\"" + otherTypeId + "\">Bug</option>", move.Html);
            var moved = session.Submit(move, eventTarget: "btnSave");
            Assert.EndsWith("IssueInfo.aspx?IssueId=" + copyId, moved.Url.ToString());
            var db = Database.Open();
            // The database must agree that the copy now belongs to the other project.
            try { Assert.Equal(otherProject, new Issue(copyId, db).GetProjectId()); }
            finally { db.CloseConnection(); }

            var delete = session.Get("Issue/IssueDelete.aspx?IssueId=" + copyId);
            Assert.Contains("Delete the issue &quot;Copy of " + title + "&quot;?", delete.Html);
            session.Submit(delete, eventTarget: "btnYes");
            db = Database.Open();
            // Loading a deleted issue throws an ITAException whose enum is enumIssueNotExist.
            try { Assert.Equal(EnumITAException.enumIssueNotExist, Assert.Throws<ITAException>(() => new Issue(copyId, db)).GetExceptionEnum()); }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void IssueIsWatchedAndUnwatched()
        {
            string title = "Watched " + Unique();
            long issueId = IssueTests.NewIssue(title);
            // A second user's watch is written straight into the database, so the test can later
            // check that the administrator's unwatch leaves it alone.
            int watcher = Site.AddUserBehindLicenceCheck("watcher" + Unique(), "pw");
            var db = Database.Open();
            try { new IssueWatches(db).Add(watcher, issueId); }
            finally { db.CloseConnection(); }
            var session = Site.Admin();
            var watch = session.Get("Issue/IssueWatch.aspx?IssueId=" + issueId);
            // The administrator does not watch yet, so the page asks to start watching.
            Assert.Contains("Are you sure to start watching the issue &quot;" + title + "&quot;?", watch.Html);
            var info = session.Submit(watch, eventTarget: "btnYes");
            Assert.Contains(">Stop Watch<", info.Html);

            watch = session.Get("Issue/IssueWatch.aspx?IssueId=" + issueId);
            Assert.Contains("Are you sure to stop watching the issue &quot;" + title + "&quot;?", watch.Html);
            info = session.Submit(watch, eventTarget: "btnYes");
            Assert.Contains(">Start Watch<", info.Html);
            // Only the administrator's own watch stops.
            db = Database.Open();
            try { Assert.True(new IssueWatches(db).IsExist(watcher, issueId)); }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void QuickSearchOpensAnIssueThatExistsAndReportsOneThatDoesNot()
        {
            string title = "Found " + Unique();
            long issueId = IssueTests.NewIssue(title);
            var session = Site.Admin();
            var found = session.Get("Issue/IssueQuickSearch.aspx?IssueId=" + issueId);
            Assert.EndsWith("Issue/IssueInfo.aspx?IssueId=" + issueId, found.Url.ToString());
            Assert.Contains(">" + title + "<", found.Html);

            // An id 100000 above a fresh issue is taken to be unused.
            var missing = session.Get("Issue/IssueQuickSearch.aspx?IssueId=" + (issueId + 100000));
            Assert.Contains("/Error.aspx", missing.Url.AbsolutePath);
            Assert.Contains("issue cannot be found.", missing.Html);
        }

        [Fact]
        public void QuickSearchForSomethingNotAnIdIsRefused()
        {
            var page = Site.Admin().Get("Issue/IssueQuickSearch.aspx?IssueId=abc");
            Assert.Contains("/Error.aspx", page.Url.AbsolutePath);
            Assert.Contains("Error: issue ID should be a positive integer.", page.Html);
        }

        [Fact]
        public void QueryResultIsPrintedAsAPlainList()
        {
            string token = Unique();
            long issueId = IssueTests.NewIssue("Printed " + token);
            int queryId, projectId;
            var db = Database.Open();
            try
            {
                projectId = new Issue(issueId, db).GetProjectId();
                queryId = new Queries(1, db).AddQuery(projectId, "Print " + token, false);
            }
            finally { db.CloseConnection(); }
            var session = Site.Admin();
            var result = session.Get("Queries/QueryResult.aspx?QueryId=" + queryId + "&ProjectId=" + projectId + "&IsPublic=False");
            // Finds the btnPrint anchor first, then takes its href without the "/ITA/" prefix. The
            // href is still HTML-encoded, which is why it is decoded before use.
            string print = Regex.Match(Regex.Match(result.Html, "<a[^>]*id=\"btnPrint\"[^>]*>").Value, "href=\"/ITA/([^\"]*)\"").Groups[1].Value;
            Assert.StartsWith("Queries/IssueListPrint.aspx?QueryId=" + queryId, WebUtility.HtmlDecode(print));

            var list = session.Get(WebUtility.HtmlDecode(print));
            Assert.Contains(">Print " + token + "<", list.Html);
            Assert.Contains(">Printed " + token + "<", list.Html);
            Assert.Contains("Total 1 Record", list.Html);
            // The printed list carries no links to issue pages.
            Assert.DoesNotContain("IssueInfo.aspx", list.Html);
        }
    }
}
