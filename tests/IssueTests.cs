/*
 * Drives the issue pages through IssueForm, which reads the field values from a create or edit
 * page and posts them as the form's script would. Save returns a key and a value: key "0" with the
 * issue page path on success, and key "1" with an error text on failure. Issues start either from
 * the create form or from Issues.AddIssue on a new project, so tests don't share state.
 */
using System;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Issues created, viewed and edited on the running site, saved as the issue form's script
    /// posts them (IssueForm).</summary>
    public class IssueTests
    {
        /// <summary>
        /// Field ids of the seed fields, used as keys into IssueForm.Values.
        /// </summary>
        const int State = 4, Title = 7, Description = 8;

        static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>A project from template 1 (issue type Bug: Active, Resolved, Closed); its Bug type's id.</summary>
        internal static int NewProject(out int issueTypeId)
        {
            var db = Database.Open();
            try
            {
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Issues " + Unique(), "", 1);
                issueTypeId = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId();
                return projectId;
            }
            finally { db.CloseConnection(); }
        }

        /// <summary>
        /// Adds the issue directly with State Active and the given title, so the edit tests start
        /// from a known state.
        /// </summary>
        internal static long NewIssue(string title)
        {
            int issueTypeId, projectId = NewProject(out issueTypeId);
            var db = Database.Open();
            try
            {
                return new Issues(db).AddIssue(1, projectId, issueTypeId, false, 0, "", false, "", new long[0],
                    new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", title });
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void IssueCreatedOnTheFormIsShownOnItsPage()
        {
            int issueTypeId, projectId = NewProject(out issueTypeId);
            var session = Site.Admin();
            var form = new IssueForm(session.Get("Issue/IssueCreate.aspx?ProjectId=" + projectId + "&IssueTypeId=" + issueTypeId));
            // A new issue starts in state Active.
            Assert.Equal("Active", form.Values[State]);
            string title = "Crash " + Unique();
            form.Values[Title] = title;
            form.Values[Description] = "Steps: open, save " + title;

            var saved = form.Save(session);
            Assert.Equal("0", saved.Key);
            // A saved issue's path starts with the application root /ITA/. That prefix is removed
            // below because session.Get takes paths relative to the root.
            Assert.Matches(@"^/ITA/Issue/IssueInfo\.aspx\?IssueId=\d+$", saved.Value);
            var info = session.Get(saved.Value.Substring("/ITA/".Length));
            Assert.Contains(">" + title + "<", info.Html);
            Assert.Contains("Steps: open, save " + title, info.Html);
            Assert.Contains("Active", info.Html);
        }

        [Fact]
        public void EditChangesTheStateThroughATransitionAddsACommentAndARevision()
        {
            string title = "Slow start " + Unique();
            long issueId = NewIssue(title);
            var session = Site.Admin();
            var form = new IssueForm(session.Get("Issue/IssueEdit.aspx?IssueId=" + issueId));
            Assert.Equal(title, form.Values[Title]);
            // From Active, the state list offers only Resolved and Active, in that order.
            Assert.Equal(new[] { "Resolved", "Active" }, form.AllowedValues(State));
            form.Values[State] = "Resolved";
            form.Values[Title] = title + " (fixed)";
            form.Comment = "Fixed in build " + title;

            var saved = form.Save(session);
            Assert.Equal("0", saved.Key);
            var info = session.Get(saved.Value.Substring("/ITA/".Length));
            Assert.Contains(">" + title + " (fixed)<", info.Html);
            Assert.Contains("Fixed in build " + title, info.Html);
            // The second revision records the edit made by Admin.
            Assert.Contains("Revision 2: changed by Admin", info.Html);
            // The history row shows the field, its old value and its new value.
            Assert.Matches(">State</td><td>Active</td><td>Resolved</td>", info.Html);
        }

        [Fact]
        public void EditOfAFormThatAnotherSaveOvertookIsRefused()
        {
            long issueId = NewIssue("Twice " + Unique());
            var session = Site.Admin();
            // Both forms are loaded before either one is saved, so both hold the same starting
            // version.
            var first = new IssueForm(session.Get("Issue/IssueEdit.aspx?IssueId=" + issueId));
            var second = new IssueForm(session.Get("Issue/IssueEdit.aspx?IssueId=" + issueId));
            first.Values[State] = "Resolved";
            Assert.Equal("0", first.Save(session).Key);

            second.Values[Title] = "Overwritten";
            // The second save is based on a version the first save has already replaced, so it is
            // refused.
            var refused = second.Save(session);
            Assert.Equal("1", refused.Key);
            Assert.Equal("Error editing issue: issue has been updated by others.", refused.Value);
            var db = Database.Open();
            // Checks the database directly, to show the refused save wrote nothing.
            try { Assert.NotEqual("Overwritten", new Issue(issueId, db).GetTitle()); }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void CommentShowsItsLineBreaksButNoMarkup()
        {
            long issueId = NewIssue("Commented " + Unique());
            var session = Site.Admin();
            var form = new IssueForm(session.Get("Issue/IssueEdit.aspx?IssueId=" + issueId));
            // The input mixes a tag, a line break tag and an entity.
            form.Comment = "<b>Seen</b> twice<br>Tom &amp; Jerry";
            var saved = form.Save(session);
            Assert.Equal("0", saved.Key);
            var info = session.Get(saved.Value.Substring("/ITA/".Length));
            // The b tags are removed, while the br tag and the &amp; entity are kept as typed.
            Assert.Contains("Seen twice<br>Tom &amp; Jerry", info.Html);
        }
    }
}
