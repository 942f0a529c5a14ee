using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>The reports of a project (distribution, trend, aging, average time) and their charts,
    /// driven over HTTP on the running site.</summary>
    public class ReportTests
    {
        /// <summary>A project from template 1 whose issue type has Priority with an allowed-values
        /// rule, and issues: High/Active, High/Resolved, Low/Closed, Low/Active.</summary>
        static int ProjectWithIssues()
        {
            var db = Database.Open();
            try
            {
                var admin = new User("Admin", Site.AdminPassword, db);
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Reports " + Guid.NewGuid().ToString("N"), "", admin.GetUserId());
                int issueTypeId = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId();
                int priority = new FieldsInIssueType(issueTypeId, db).AddFieldInIssueType(FieldConstant.Issue_Priority);
                new Rules(priority, issueTypeId, FieldConstant.Issue_Priority, true, EnumFieldsConfigurationFromType.enumIssueType, db).AddAllowedValuesRule();
                var ids = new Dictionary<string, long>();
                foreach (var issue in new[] { "High/Active", "High/Resolved", "Low/Closed", "Low/Active" })
                    ids[issue] = new Issues(db).AddIssue(admin.GetUserId(), projectId, issueTypeId, false, 0, "", false, "", new long[0],
                        new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title, FieldConstant.Issue_Priority }, new object[] { "Active", issue, issue.Split('/')[0] });
                // History counts an edit as a change only when ChangedDate (whole seconds) moves on.
                foreach (var step in new[] { new[] { "High/Resolved", "Resolved" }, new[] { "Low/Closed", "Resolved" }, null, new[] { "Low/Closed", "Closed" } })
                {
                    if (step == null) continue;
                    if (step[0] == "High/Resolved" || step[1] == "Closed") System.Threading.Thread.Sleep(1100);
                    var edited = new Issue(ids[step[0]], db);
                    edited.SetFieldValue(FieldConstant.Issue_State, step[1]);
                    edited.Update(admin.GetUserId(), edited.GetIssueRev(), false, 0, "", new long[0], false, "", new long[0], new long[0]);
                }
                return projectId;
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void Explore()
        {
            int projectId = ProjectWithIssues();
            var session = Site.Admin();
            foreach (var page in new[] { "ReportsManage", "Distribution", "Trend", "Aging", "Time" })
            {
                var p = session.Get("Reports/" + page + ".aspx?ProjectId=" + projectId);
                File.WriteAllText("/tmp/h18/" + page + ".html", p.Status + "\n" + p.Html);
            }
        }
    }
}
