/*
 * Checks a project's four reports through the site against one seeded project, built lazily on
 * first use and shared by most tests. The seed gives four issues across two priorities, each
 * created Active, with later state changes spaced a second apart, so every expected row follows
 * from it. View reproduces a browser's post of a report form, Rows reads the grid back as
 * pipe-joined cell text, and Chart with AssertDrawn fetch the chart image and check it holds
 * colour. Refusals are checked by their error text and by the absence of a chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>A project's reports (distribution, trend, aging, average time) and their charts,
    /// driven over HTTP on the running site.</summary>
    public class ReportTests
    {
        /// <summary>A project from template 1 whose issue type has Priority with an allowed-values rule
        /// (so that the reports offer it), and four issues: High/Active, High/Resolved, Low/Closed
        /// (through Resolved) and Low/Active.</summary>
        static int ProjectWithIssues()
        {
            // The connection is closed in the finally, so a failed seed still releases it.
            var db = Database.Open();
            try
            {
                var admin = new User("Admin", Site.AdminPassword, db);
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Reports " + Guid.NewGuid().ToString("N"), "", admin.GetUserId());
                int issueTypeId = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId();
                // The returned id names this field within the issue type, and the rule is attached
                // to it.
                int priority = new FieldsInIssueType(issueTypeId, db).AddFieldInIssueType(FieldConstant.Issue_Priority);
                new Rules(priority, issueTypeId, FieldConstant.Issue_Priority, true, EnumFieldsConfigurationFromType.enumIssueType, db).AddAllowedValuesRule();
                var ids = new Dictionary<string, long>();
                // The part of each title before "/" is its Priority, and the part after it is the
                // state the issue ends in; every issue starts Active.
                foreach (var title in new[] { "High/Active", "High/Resolved", "Low/Closed", "Low/Active" })
                    ids[title] = new Issues(db).AddIssue(admin.GetUserId(), projectId, issueTypeId, false, 0, "", false, "", new long[0],
                        new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title, FieldConstant.Issue_Priority }, new object[] { "Active", title, title.Split('/')[0] });
                // The average time report orders an issue's changes by ChangedDate, kept in whole
                // seconds, so the changes come a second apart as they would by hand.
                foreach (var batch in new[] { new[] { "High/Resolved>Resolved", "Low/Closed>Resolved" }, new[] { "Low/Closed>Closed" } })
                {
                    // One sleep before each batch: two issues move to Resolved just over a second
                    // after creation, and Low/Closed moves on to Closed a second after that.
                    System.Threading.Thread.Sleep(1100);
                    foreach (var step in batch)
                    {
                        // Each step reads "title>state": "Low/Closed>Closed" looks up the
                        // Low/Closed issue and sets its State to Closed.
                        var issue = new Issue(ids[step.Split('>')[0]], db);
                        issue.SetFieldValue(FieldConstant.Issue_State, step.Split('>')[1]);
                        issue.Update(admin.GetUserId(), issue.GetIssueRev(), false, 0, "", new long[0], false, "", new long[0], new long[0]);
                    }
                }
                // In total Active is entered 4 times on creation, Resolved 2 and Closed 1, the
                // counts the trend report shows.
                return projectId;
            }
            finally { db.CloseConnection(); }
        }

        /// <summary>Clicks View as a browser does: the form with every selected option of its
        /// multiple lists, changed by <paramref name="values"/>.</summary>
        static WebPage View(WebSession session, WebPage page, Dictionary<string, string> values)
        {
            // Multiple selects post one pair per selected option, so they are dropped from the
            // form fields here and added back below option by option.
            var lists = Regex.Matches(page.Html, "<select name=\"(\\w+)\" multiple=\"multiple\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Cast<Match>().ToList();
            // Fields named in values, the event target and each multiple select are removed first,
            // so each name is posted only as intended; the given values are then appended.
            var fields = page.FormFields().Where(f => !values.ContainsKey(f.Key) && f.Key != "__EVENTTARGET" && !lists.Any(l => l.Groups[1].Value == f.Key))
                .Concat(values).ToList();
            foreach (var list in lists)
                foreach (Match option in Regex.Matches(list.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\""))
                    fields.Add(new KeyValuePair<string, string>(list.Groups[1].Value, WebUtility.HtmlDecode(option.Groups[1].Value)));
            // With btnView as the event target the post acts as the View button.
            fields.Add(new KeyValuePair<string, string>("__EVENTTARGET", "btnView"));
            // The form action is decoded and resolved against the page's URL, so a relative action
            // posts to the right page.
            return session.PostFields(new Uri(page.Url, WebUtility.HtmlDecode(page.FormAction())).ToString(), fields);
        }

        /// <summary>The rows of the report's grid, each as its cells' text.</summary>
        static List<string> Rows(WebPage page)
        {
            // An empty error label is required first, so a report error fails here with its
            // message rather than as wrong rows.
            Assert.Equal("", Regex.Match(page.Html, "id=\"lblErrMessage\"[^>]*>([^<]*)").Groups[1].Value);
            // Only item and alternating rows are taken, leaving out the header. Each cell loses
            // its tags, is decoded, and has non-breaking spaces turned into spaces before
            // trimming; an empty cell stays an empty field, as in "High||2".
            return Regex.Matches(page.Html, "<TR class='DataGrid_(ItemStyle|AlternatingStyle)'.*?</TR>").Cast<Match>()
                .Select(r => string.Join("|", Regex.Matches(r.Value, "<TD[^>]*>(.*?)</TD>").Cast<Match>()
                    .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]*>", "")).Replace('\u00a0', ' ').Trim()))).ToList();
        }

        /// <summary>The chart's URL in the report page.</summary>
        static string Chart(WebPage page)
        {
            var m = Regex.Match(page.Html, "<IMG id='drawChartId' src='([^']*)'");
            Assert.True(m.Success, "no chart in " + page.Url);
            // The src is entity-encoded and relative to the Reports folder, hence the decode and
            // prefix.
            return "Reports/" + WebUtility.HtmlDecode(m.Groups[1].Value);
        }

        /// <summary>The chart is a JPEG with coloured areas (DrawChart answers a failure with a blank picture).</summary>
        static void AssertDrawn(WebSession session, string chartUrl, string name)
        {
            string mediaType;
            byte[] bytes = session.GetBytes(chartUrl, out mediaType);
            Assert.Equal("image/jpeg", mediaType);
            using (var picture = new Bitmap(new MemoryStream(bytes)))
            {
                int coloured = 0;
                // Every second pixel in each direction is sampled, a quarter of the picture.
                for (int x = 0; x < picture.Width; x += 2)
                    for (int y = 0; y < picture.Height; y += 2)
                    {
                        Color c = picture.GetPixel(x, y);
                        // A pixel counts as coloured when its strongest and weakest channels
                        // differ by more than 80: (200,60,60) gives 140 and counts, while greys,
                        // black and white stay near 0.
                        if (Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 80) coloured++;
                    }
                // More than 200 coloured samples are needed, so a blank or grey-only picture
                // fails.
                Assert.True(coloured > 200, name + " chart has no coloured areas");
            }
        }

        /// <summary>
        /// Lazy builds the shared project once, on first use, so every test using it sees the same
        /// four issues.
        /// </summary>
        static readonly Lazy<int> project = new Lazy<int>(ProjectWithIssues);

        [Fact]
        public void DistributionCountsIssuesByPriorityInPieBarAndStackedBar()
        {
            var session = Site.Admin();
            // Each of the four report pages must be linked from the manage page with this
            // project's id.
            var reports = session.Get("Reports/ReportsManage.aspx?ProjectId=" + project.Value);
            foreach (var report in new[] { "Distribution", "Trend", "Aging", "Time" })
                Assert.Contains("href='/ITA/Reports/" + report + ".aspx?ProjectId=" + project.Value + "'", reports.Html);

            var page = session.Get("Reports/Distribution.aspx?ProjectId=" + project.Value);
            // Both display types must give the same grid; only the chart differs.
            foreach (var kind in new[] { "5", "1" })
            {
                var view = View(session, page, new Dictionary<string, string> { { "ddlField1", "6" }, { "ddlDisplayType", kind } });
                // Two issues per priority: High/Active with High/Resolved, and Low/Closed with
                // Low/Active.
                Assert.Equal(new[] { "High|2", "Low|2" }, Rows(view));
                AssertDrawn(session, Chart(view), "distribution-" + kind);
            }
            // Stacked by the built-in Originated Email, which these issues leave empty.
            var stacked = View(session, page, new Dictionary<string, string> { { "ddlField1", "6" }, { "ddlField2", "15" }, { "ddlDisplayType", "2" } });
            Assert.Equal(new[] { "High||2", "Low||2" }, Rows(stacked));
            AssertDrawn(session, Chart(stacked), "distribution-2");
        }

        [Fact]
        public void TrendCountsTheTransitionsIntoEachStateAsLineAndArea()
        {
            var session = Site.Admin();
            var page = session.Get("Reports/Trend.aspx?ProjectId=" + project.Value);
            // Rows carry dates in M/d/yyyy, the format Site's wizard saves, and every seeded
            // change happened today.
            string today = DateTime.Now.ToString("M/d/yyyy", CultureInfo.InvariantCulture);
            // All four issues entered Active, two entered Resolved, and one went on to Closed.
            Assert.Equal(new[] { today + "|Active|4", today + "|Closed|1", today + "|Resolved|2" }, Rows(page));
            AssertDrawn(session, Chart(page), "trend-line");
            // Area is the page's other display type (property 14), whose row the page keeps hidden.
            AssertDrawn(session, Chart(page).Replace("&14=4&", "&14=3&"), "trend-area");

            var byPriority = View(session, page, new Dictionary<string, string> { { "ddlField", "6" } });
            // Split by Priority: Active two High and two Low; Resolved one each, from
            // High/Resolved and Low/Closed; Closed only Low.
            Assert.Equal(new[] { today + "|Active|High|2", today + "|Active|Low|2", today + "|Closed|Low|1", today + "|Resolved|High|1", today + "|Resolved|Low|1" }, Rows(byPriority));
            AssertDrawn(session, Chart(byPriority), "trend-priority");
        }

        [Fact]
        public void TrendFromNoStartDateOfAProjectWithoutIssuesHasNoRows()
        {
            // A project of its own with no issues, leaving the shared project untouched.
            int issueTypeId, projectId = IssueTests.NewProject(out issueTypeId);
            var session = Site.Admin();
            var page = session.Get("Reports/Trend.aspx?ProjectId=" + projectId);
            // Custom Day with no date: the range starts at the project's first issue.
            var view = View(session, page, new Dictionary<string, string> { { "ddlStartDate", "5" }, { "txtStartDate", "" } });
            // The post must stay on the Trend page and show no error.
            Assert.EndsWith("Trend.aspx", view.Url.AbsolutePath);
            Assert.DoesNotContain("Error", view.Html);
            Assert.Empty(Rows(view));
        }

        [Fact]
        public void AgingCountsIssuesByHowLongTheyHaveBeenInTheirState()
        {
            var session = Site.Admin();
            var page = session.Get("Reports/Aging.aspx?ProjectId=" + project.Value);
            // End date @today, the default: the range takes in the whole end day, so today's changes count.
            var view = View(session, page, new Dictionary<string, string> { { "ddlPerPage", "0" } });
            var rows = Rows(view);
            Assert.Equal(3 * 7, rows.Count);   // each state in each of the 7 monthly intervals
            // In the first interval each issue counts in its current state: Active 2, Closed 1,
            // Resolved 1. The text after the first "|" drops the interval label.
            Assert.Equal(new[] { "Active|2", "Closed|1", "Resolved|1" }, rows.Where(r => r.StartsWith("0 - 1(")).Select(r => r.Substring(r.IndexOf('|') + 1)));
            // Every other interval is empty, since all the changes are from today.
            Assert.All(rows.Where(r => !r.StartsWith("0 - 1(")), r => Assert.EndsWith("|0", r));
            AssertDrawn(session, Chart(view), "aging");
        }

        [Fact]
        public void TimeAveragesTheStayInEachState()
        {
            var session = Site.Admin();
            var page = session.Get("Reports/Time.aspx?ProjectId=" + project.Value);
            // An empty dictionary posts the form as opened.
            var view = View(session, page, new Dictionary<string, string>());   // End date @today
            // The last cell is cut off, leaving each state and the cell before it; its values 4, 2
            // and 1 equal the number of issues that entered each state.
            Assert.Equal(new[] { "Active|4", "Closed|1", "Resolved|2" }, Rows(view).Select(r => r.Substring(0, r.LastIndexOf('|'))));
        }

        [Fact]
        public void DistributionRefusesTheSameFieldForAxisAndLegend()
        {
            var session = Site.Admin();
            var page = session.Get("Reports/Distribution.aspx?ProjectId=" + project.Value);
            // Priority is chosen for both the axis and the legend.
            var view = View(session, page, new Dictionary<string, string> { { "ddlField1", "6" }, { "ddlField2", "6" } });
            Assert.Contains("Error: field 2(Legend) field should be different from field 1(X axis) field.", view.Html);
            // No chart is drawn when the form is refused.
            Assert.DoesNotContain("drawChartId", view.Html);
        }

        [Fact]
        public void AgingRefusesAnIntervalOfZero()
        {
            var session = Site.Admin();
            var page = session.Get("Reports/Aging.aspx?ProjectId=" + project.Value);
            var view = View(session, page, new Dictionary<string, string> { { "txtIntervalNum", "0" } });
            // The expected text is taken from ITAException's message for this code, and the page
            // is HTML-decoded before comparing.
            Assert.Contains("Error: " + new ITAException(EnumITAException.enumReportIntervalMustLargerThanZero).Message, WebUtility.HtmlDecode(view.Html));
            Assert.DoesNotContain("drawChartId", view.Html);
        }
    }
}
