/*
 * Tests the Business layer against a database built by the installer's scripts. Each test that
 * uses the database opens its own connection with Database.Open and closes it in finally. Tests
 * that need a project either copy template 1 under a GUID-suffixed name, so repeated runs on the
 * same database don't collide, or get one from the IssueTests helpers. The XML test touches no
 * database at all.
 */
using System;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>The Business layer on a database made by the installer's scripts.</summary>
    public class BusinessTests
    {
        [Fact]
        public void TemplateCopiedIntoAProjectTakesAnIssue()
        {
            var db = Database.Open();
            try
            {
                var admin = new User("Admin", "admin", db);
                Assert.True(admin.GetIsAdmin());
                // Pins the schema version stored by the installer's scripts, so this fails if the
                // scripts' version changes.
                Assert.Equal("3.3.0", new GeneralConfiguration(db).GetDBVersion());

                // The GUID suffix keeps the copied project's name distinct from every earlier
                // run's copy.
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Copied " + Guid.NewGuid().ToString("N"), "", admin.GetUserId());
                IssueType issueType = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0);
                // Field ids and their values are passed as parallel arrays matched by position:
                // Issue_State gets "Active", Issue_Title gets "First issue".
                long issueId = new Issues(db).AddIssue(admin.GetUserId(), projectId, issueType.GetIssueTypeId(), false, 0, "", false, "", new long[0],
                    new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", "First issue" });

                var issue = new Issue(issueId, db);
                Assert.Equal("First issue", issue.GetTitle());
                Assert.Equal(projectId, issue.GetProjectId());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void LayoutListsGiveEachEntryItsStoredType()
        {
            var db = Database.Open();
            try
            {
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Layout " + Guid.NewGuid().ToString("N"), "", 1);
                var layout = new LayoutControls(new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId(), db);
                var controlIds = new System.Collections.Generic.List<int>();
                // The filtered overload yields only control entries, whose ids serve as the
                // reference set.
                foreach (LayoutControl control in layout.GetLayoutControlListOrderByPosition(EnumLayoutControlType.enumControl))
                    controlIds.Add(control.GetLayoutControlId());
                LayoutControlArray all = layout.GetLayoutControlListOrderByPosition();
                // The unfiltered list must hold more than the controls alone, so at least one
                // non-control entry is present for the loop below to check.
                Assert.True(all.Count > controlIds.Count);
                foreach (LayoutControl entry in all)
                    Assert.Equal(controlIds.Contains(entry.GetLayoutControlId()), entry.GetLayoutControlType() == EnumLayoutControlType.enumControl);
                // The height-change list must be non-empty and, per the loop, made only of control
                // entries.
                LayoutControlArray heights = layout.GetLayoutControlListForChangeHeight();
                Assert.True(heights.Count > 0);
                foreach (LayoutControl entry in heights)
                    Assert.Equal(EnumLayoutControlType.enumControl, entry.GetLayoutControlType());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void IssueFormXmlIsDecoded()
        {
            // Every value in the form XML is Base64 of UTF-8 text, so the test builds them with
            // this helper.
            Func<string, string> b64 = text => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
            string xml = "<ITARoot><GlobalInfo><DateFormat>" + b64("M/d/yyyy") + "</DateFormat><DateTimeFormat>" + b64("M/d/yyyy HH:mm:ss")
                + "</DateTimeFormat><TimeZone>" + b64("0") + "</TimeZone><IssueRev>" + b64("3") + "</IssueRev></GlobalInfo>"
                + "<Fields><Field id=\"6\"><DataType>1</DataType><Value>" + b64("Crash on save") + "</Value></Field>"
                + "<Field id=\"12\"><DataType>2</DataType><Empty/><Value></Value></Field></Fields>"
                + "<SysControls><SysControl name=\"Comment\"><Add>" + b64("Seen on Linux") + "</Add></SysControl>"
                + "<SysControl name=\"Attachment\"><Add>" + b64("4,9") + "</Add></SysControl></SysControls></ITARoot>";
            var parsed = new IssueParseXml(xml, "Admin");
            Assert.Equal(3, parsed.GetIssueRev());
            Assert.Equal("Crash on save", parsed.GetIssueFieldArray().Get(0).GetValue());
            // Field 12 carries an <Empty/> element, which the parser reports as a null value
            // rather than an empty string.
            Assert.Null(parsed.GetIssueFieldArray().Get(1).GetValue());
            Assert.True(parsed.IsAddComment());
            Assert.Equal("Seen on Linux", parsed.GetComment());
            // The Attachment Add text "4,9" is split at the comma into the ids 4 and 9.
            Assert.Equal(new long[] { 4, 9 }, parsed.GetAddAttachmentIds());
            Assert.False(parsed.IsAddLink());
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var db = Database.Open();
            try
            {
                // The User constructor checks the password, so a wrong one throws with this enum.
                var e = Assert.Throws<ITAException>(() => new User("Admin", "wrong", db));
                Assert.Equal(EnumITAException.enumUserNameOrPasswordInvalidAtLogin, e.GetExceptionEnum());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void EditWithNothingChangedLetsTheNextEditOnItsConnectionCommit()
        {
            long issueId = IssueTests.NewIssue("Unchanged");
            var db = Database.Open();
            try
            {
                var issue = new Issue(issueId, db);
                // An update that changes nothing, passing null id arrays, must not leave the
                // shared connection unable to commit the next update.
                issue.Update(1, issue.GetIssueRev(), false, 0, "", null, false, "", null, null);
                issue = new Issue(issueId, db);
                issue.SetFieldValue(FieldConstant.Issue_Title, "Changed");
                issue.Update(1, issue.GetIssueRev(), false, 0, "", new long[0], false, "", new long[0], new long[0]);
            }
            finally { db.CloseConnection(); }
            // A new connection reads only what the second update committed.
            db = Database.Open();
            try { Assert.Equal("Changed", new Issue(issueId, db).GetTitle()); }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void IssueIsRefusedForAnIssueTypeOfAnotherProject()
        {
            int otherTypeId, projectId = IssueTests.NewProject(out otherTypeId);
            // The second call overwrites otherTypeId, so it ends up naming an issue type of the
            // second project, not of projectId.
            IssueTests.NewProject(out otherTypeId);
            var db = Database.Open();
            try
            {
                // Using another project's issue type must be refused as if the type did not exist.
                var e = Assert.Throws<ITAException>(() => new Issues(db).AddIssue(1, projectId, otherTypeId, false, 0, "", false, "", new long[0],
                    new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", "Misplaced" }));
                Assert.Equal(EnumITAException.enumIssueTypeNotExist, e.GetExceptionEnum());
            }
            finally { db.CloseConnection(); }
        }
    }
}
