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
                Assert.True(new GeneralConfiguration(db).GetIsFirstLogin());

                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Copied " + Guid.NewGuid().ToString("N"), "", admin.GetUserId());
                IssueType issueType = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0);
                long issueId = new Issues(db).AddIssue(admin.GetUserId(), projectId, issueType.GetIssueTypeId(), false, 0, "", false, "", new long[0],
                    new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", "First issue" });

                var issue = new Issue(issueId, db);
                Assert.Equal("First issue", issue.GetTitle());
                Assert.Equal(projectId, issue.GetProjectId());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var db = Database.Open();
            try
            {
                var e = Assert.Throws<ITAException>(() => new User("Admin", "wrong", db));
                Assert.Equal(EnumITAException.enumUserNameOrPasswordInvalidAtLogin, e.GetExceptionEnum());
            }
            finally { db.CloseConnection(); }
        }
    }
}
