/*
 * Exercises saved queries end to end: each test seeds its data either directly through the
 * business classes or through the site's own forms, then drives the pages with an administrator
 * session and checks the returned HTML. ProjectQuery builds a fresh project with titled issues and
 * a one-condition query, so results can be checked by a random token that only those issues carry.
 * FollowTreeRefresh, ListLink and FavouriteId pull the next URL or id out of a page's script and
 * markup, because saves answer with a script that reloads the tree rather than with an HTTP
 * redirect. Tests share only the site and database, and unique names keep them apart.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Saved queries, their results and favourites, driven over HTTP on the running site.</summary>
    public class QueryTests
    {
        /// <summary>A project from template 1 with an issue for each title, and the administrator's
        /// private query in it whose one condition is "Title Contains <paramref name="token"/>".</summary>
        static int ProjectQuery(string token, int pageSize, out int projectId, params string[] titles)
        {
            // The connection is closed in the finally, so a failure while seeding still releases
            // it.
            var db = Database.Open();
            try
            {
                var admin = new User("Admin", Site.AdminPassword, db);
                // A GUID in the project name gives every call its own project, so repeated runs
                // don't collide on names.
                projectId = new Projects(db).CopyFromProjectTemplate(1, "Queries " + Guid.NewGuid().ToString("N"), "", admin.GetUserId());
                // Issues go under the first issue type of the copied template; any type with State
                // and Title serves.
                IssueType issueType = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0);
                // The two arrays are parallel, field ids against values: State "Active" and the
                // given title. With no titles the project gets the query but no issues.
                foreach (var title in titles)
                    new Issues(db).AddIssue(admin.GetUserId(), projectId, issueType.GetIssueTypeId(), false, 0, "", false, "", new long[0],
                        new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", title });
                // The name carries the token, so an error message can be traced to this query. The
                // false agrees with the IsPublic=False that every URL opening it passes.
                int queryId = new Queries(admin.GetUserId(), db).AddQuery(projectId, "Q " + token, false);
                // Matching on the token alone means only this call's titles match, whatever other
                // projects share the database.
                new QueryConditions(queryId, db).AddQueryCondition("And", "", FieldConstant.Issue_Title, "Contains", token, "");
                var query = new Query(queryId, db);
                // The current display columns are saved back unchanged, only to set how many rows
                // a result page shows.
                query.SetDisplayColumn(query.GetQueryDisplayColumns().GetQueryDisplayColumns(), pageSize);
                return queryId;
            }
            finally { db.CloseConnection(); }
        }

        /// <summary>
        /// Ten hex characters of a GUID, enough to keep names and tokens apart across runs.
        /// </summary>
        static string Unique() { return Guid.NewGuid().ToString("N").Substring(0, 10); }

        /// <summary>The page the code sends the browser on to through the home tree's Refresh script.</summary>
        static WebPage FollowTreeRefresh(WebSession session, WebPage page)
        {
            // Captures the path after "/ITA/" inside the single-quoted Refresh argument; the match
            // fails when the page answered with an error instead of the refresh script.
            var m = Regex.Match(page.Html, @"HomeTreeFrame\.Refresh\('/ITA/([^']*)'\)");
            Assert.True(m.Success, "no redirect script in " + page.Url);
            // Regex.Unescape turns backslash escapes in the script literal back into plain
            // characters before the path is requested.
            return session.Get(Regex.Unescape(m.Groups[1].Value));
        }

        [Fact]
        public void SavedQueryShowsTheMatchingIssuesOnly()
        {
            string token = Unique();
            int projectId;
            // Two titles carry the token and the third a different unique value, so exactly two
            // issues should be listed.
            int queryId = ProjectQuery(token, 20, out projectId, "Crash " + token, "Slow start " + token, "Unrelated " + Unique());
            var result = Site.Admin().Get("Queries/QueryResult.aspx?QueryId=" + queryId + "&ProjectId=" + projectId + "&IsPublic=False");
            Assert.Contains("Crash " + token, result.Html);
            Assert.Contains("Slow start " + token, result.Html);
            // Only the "Unrelated " prefix is sought, so any such row fails the test.
            Assert.DoesNotContain("Unrelated ", result.Html);
            Assert.Contains("Total 2 Records", result.Html);
        }

        [Fact]
        public void LongResultPagesThroughAsTheGridScriptPostsThePageNumber()
        {
            string token = Unique();
            int projectId;
            // Page size 2 against three matching issues gives two pages: rows 1-2 on the first and
            // row 3 alone on the second.
            int queryId = ProjectQuery(token, 2, out projectId, "A " + token, "B " + token, "C " + token);
            var session = Site.Admin();
            var first = session.Get("Queries/QueryResult.aspx?QueryId=" + queryId + "&ProjectId=" + projectId + "&IsPublic=False");
            // The grid writes its counters with &nbsp; entities, so the expected text is matched
            // in that form.
            Assert.Contains("Record&nbsp;&nbsp;1-2&nbsp;of&nbsp;3", first.Html);
            // The pager's link to page 2 calls this script, which shows the grid knows of a second
            // page.
            Assert.Contains("changepage111(this,2)", first.Html);

            // Rather than running the script, the form is posted with the page number in the field
            // the script fills; NameOf gives that field's posted name, and the same session keeps
            // the state of the first page.
            var second = session.Submit(first, new Dictionary<string, string> { { first.NameOf("txtCurrentPageIndex"), "2" } });
            Assert.Contains("Record&nbsp;&nbsp;3-3&nbsp;of&nbsp;3", second.Html);
            Assert.Contains("Page&nbsp;&nbsp;2&nbsp;of&nbsp;2", second.Html);
        }

        [Fact]
        public void ExportGivesTheResultAsCsv()
        {
            string token = Unique();
            int projectId;
            int queryId = ProjectQuery(token, 20, out projectId, "Export me " + token, "Other " + Unique());
            var session = Site.Admin();
            var result = session.Get("Queries/QueryResult.aspx?QueryId=" + queryId + "&ProjectId=" + projectId + "&IsPublic=False");
            // The btnExport postback answers with the file body in place of a page, so its text is
            // searched directly.
            var csv = session.Submit(result, eventTarget: "btnExport");
            Assert.Contains("Export me " + token, csv.Html);
            Assert.DoesNotContain("Other ", csv.Html);
            // No "<html" shows the answer is the exported data and not a page of results.
            Assert.DoesNotContain("<html", csv.Html);
        }

        [Fact]
        public void QueryIsAddedConfiguredRenamedCopiedAndDeleted()
        {
            var session = Site.Admin();
            string name = "Mine " + Unique();
            var list = session.Get("Queries/QueryList.aspx?IsPublic=False");
            var add = session.Submit(list, eventTarget: "btnAdd");
            // Saving the name answers with the refresh script, which leads to the configure page
            // of the new query.
            var configure = FollowTreeRefresh(session, session.Submit(add, new Dictionary<string, string> { { "txtQueryName", name } }, eventTarget: "btnSave"));
            Assert.Contains("Edit Query &quot;" + name + "&quot;", configure.Html);
            // The query id is read from the configure page's URL, because the list's Copy and
            // Delete links are found by it.
            int queryId = int.Parse(Regex.Match(configure.Url.Query, @"QueryId=(\d+)").Groups[1].Value);

            // A condition: the field list posts back for the field's operators, the value comes from the hidden txtValue.
            var condition = session.Submit(configure, eventTarget: "btnAddCondition");
            condition = session.Submit(condition, new Dictionary<string, string> { { "ddlField", FieldConstant.Issue_Title.ToString() } }, eventTarget: "ddlField");
            configure = session.Submit(condition, new Dictionary<string, string> { { "ddlOperator", "Contains" }, { "txtValue", "needle" } }, eventTarget: "btnSave");
            // The row is matched cell by cell, skipping each TD's attributes: field, operator,
            // value.
            Assert.Matches(">Title</TD><TD[^>]*>Contains</TD><TD[^>]*>needle</TD>", configure.Html);

            // A display column, then the widths and orders as the grid's text boxes leave them.
            configure = session.Submit(configure, new Dictionary<string, string> { { "ddlFieldsForAddColumn", "6" } }, eventTarget: "btnAddFieldToColumn");
            // Field 6 shows as a Priority column once added.
            Assert.Matches(">Priority</TD>", configure.Html);
            // Page size 7 is read back later from the copy, which shows the copy keeps this
            // setting.
            configure = session.Submit(configure, new Dictionary<string, string> { { "txtPageSize", "7" } }, eventTarget: "btnSave");
            // Only the error label's text is searched, since other parts of the page may contain
            // the word "Error".
            Assert.DoesNotContain("Error", Regex.Match(configure.Html, "<span id=\"lblErrMessage\"[^>]*>[^<]*").Value);

            var edit = session.Submit(configure, eventTarget: "btnEditQueryName");
            FollowTreeRefresh(session, session.Submit(edit, new Dictionary<string, string> { { "txtQueryName", name + " renamed" } }, eventTarget: "btnSave"));

            // Copy and Delete are the list's links for a query of one's own.
            list = session.Get("Queries/QueryList.aspx?IsPublic=False");
            // The list is reloaded after the rename, so the links found in it are current.
            var copy = session.Get("Queries/" + ListLink(list, "Copy&nbsp;Query", queryId));
            // The copy gets its own configure page, whose URL gives the copy's id used at the end.
            var copied = FollowTreeRefresh(session, session.Submit(copy, new Dictionary<string, string> { { "txtQueryName", name + " copy" } }, eventTarget: "btnSave"));
            Assert.Contains("Edit Query &quot;" + name + " copy&quot;", copied.Html);

            var delete = session.Get("Queries/" + ListLink(list, "Delete", queryId));
            // The confirmation shows the new name, which proves the rename was saved.
            Assert.Contains(name + " renamed", delete.Html);
            // Confirming with Yes leads back to the list, where the renamed query is gone and the
            // copy remains.
            var listed = FollowTreeRefresh(session, session.Submit(delete, eventTarget: "btnYes"));
            Assert.DoesNotContain(name + " renamed", listed.Html);
            Assert.Contains(name + " copy", listed.Html);

            var db = Database.Open();
            try
            {
                // Reading the copy through Query shows the records-per-page of 7 set on the source
                // came along with it.
                var query = new Query(int.Parse(Regex.Match(copied.Url.Query, @"QueryId=(\d+)").Groups[1].Value), db);
                Assert.Equal(7, query.GetRecordsPerPage());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void QueryIsAddedToFavouritesRenamedAndRemoved()
        {
            string token = Unique();
            int projectId;
            // No titles: the query exists without issues, which is enough for favourites.
            int queryId = ProjectQuery(token, 20, out projectId);
            var session = Site.Admin();
            var add = session.Get("MyFavorites/MyFavoriteAdd.aspx?QueryId=" + queryId + "&IsPublic=False&ProjectId=" + projectId);
            var list = FollowTreeRefresh(session, session.Submit(add, new Dictionary<string, string> { { "txtFavoriteName", "Fav " + token } }, eventTarget: "btnSave"));
            Assert.Contains(">Fav " + token + "<", list.Html);

            // The favourite's id is taken from the list row that shows its name.
            var rename = session.Get("MyFavorites/MyFavoriteRename.aspx?FavoriteId=" + FavouriteId(list, "Fav " + token));
            list = FollowTreeRefresh(session, session.Submit(rename, new Dictionary<string, string> { { "txtFavoriteName", "Renamed " + token } }, eventTarget: "btnSave"));
            Assert.Contains(">Renamed " + token + "<", list.Html);

            var remove = session.Get("MyFavorites/MyFavoriteRemove.aspx?FavoriteId=" + FavouriteId(list, "Renamed " + token));
            list = FollowTreeRefresh(session, session.Submit(remove, eventTarget: "btnYes"));
            Assert.DoesNotContain("Renamed " + token, list.Html);
        }

        static string ListLink(WebPage list, string title, int queryId)
        {
            // The "&" after the id keeps id 12 from matching a link for query 123. The title is
            // used as a regex fragment as it stands.
            var m = Regex.Match(list.Html, "title='" + title + "' href='([^']*QueryId=" + queryId + "&[^']*)'");
            Assert.True(m.Success, title + " link missing for query " + queryId);
            return m.Groups[1].Value;
        }

        static string FavouriteId(WebPage list, string name)
        {
            // The tempered group (?:(?!</TR>).) stops the match at the end of a row, so the name
            // and the id come from one row; Singleline lets it cross line breaks in the row.
            var row = Regex.Match(list.Html, "<TR[^>]*>(?:(?!</TR>).)*>" + Regex.Escape(name) + "<(?:(?!</TR>).)*</TR>", RegexOptions.Singleline).Value;
            // Gives an empty string when no row or id is found.
            return Regex.Match(row, @"FavoriteId=(\d+)").Groups[1].Value;
        }

        [Fact]
        public void SecondQueryOfTheSameNameIsRefused()
        {
            var session = Site.Admin();
            string name = "Twice " + Unique();
            var add = session.Get("Queries/QueryAdd.aspx?IsPublic=False");
            // The first add succeeds and is followed through its refresh.
            FollowTreeRefresh(session, session.Submit(add, new Dictionary<string, string> { { "txtQueryName", name } }, eventTarget: "btnSave"));
            // A second add of the same name on a fresh form should be refused.
            var again = session.Submit(session.Get("Queries/QueryAdd.aspx?IsPublic=False"), new Dictionary<string, string> { { "txtQueryName", name } }, eventTarget: "btnSave");
            Assert.Contains("Error adding query: ", again.Html);
            // No refresh script means the page stayed on the add form.
            Assert.DoesNotContain("HomeTreeFrame.Refresh", again.Html);
        }

        [Fact]
        public void PageSizeThatIsNotANumberIsRefused()
        {
            string token = Unique();
            int projectId;
            int queryId = ProjectQuery(token, 20, out projectId);
            var session = Site.Admin();
            var configure = session.Get("Queries/QueryConfigure.aspx?QueryId=" + queryId + "&ProjectId=" + projectId + "&IsPublic=False&IsShowQueryConditionTab=False");
            configure = session.Submit(configure, new Dictionary<string, string> { { "txtPageSize", "many" } }, eventTarget: "btnSave");
            // The message quotes the query's name, "Q " plus the token that ProjectQuery gave it.
            Assert.Contains("Error editing query \"Q " + token + "\": ", configure.Html);
        }
    }
}
