/*
 * Integration tests that drive the workflow admin pages through an administrator web session and
 * check each outcome in the returned HTML and through business objects read over short-lived
 * database connections. Each test builds its own project from template 1 with NewIssueType, so
 * tests don't share states or transitions, and Unique adds a random suffix to names. States and
 * transitions are added through the pages with AddState and AddTransition, or directly through the
 * business layer. StateNamed, TransitionNamed and StartState look them up again by name. OfferedTo
 * asks IssueTypeNode which states an issue edit offers a given user, which is how transition
 * permissions are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Workflow: states, transitions, transition permissions and the diagram.</summary>
    public class WorkflowTests
    {
        /// <summary>
        /// Relative path of the workflow pages; each page request in these tests appends a page
        /// name and query string to it.
        /// </summary>
        const string Workflow = "ProjectManage/WorkflowManage/";

        static string Unique(string prefix)
        {
            // Appends a space and the first 8 of the 32 hex digits of a new GUID, e.g. "Verified"
            // becomes "Verified 3f9a0c12", so repeated runs against the same database don't
            // collide on names.
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>A new project from template 1; returns the id of its first issue type.</summary>
        static int NewIssueType()
        {
            var db = Database.Open();
            // The finally block closes the connection even when the copy or the lookup throws.
            try
            {
                int projectId = new Projects(db).CopyFromProjectTemplate(1, Unique("Workflow"), "", 1);
                // The first issue type of the new project is taken by index 0 of its issue type
                // list.
                return new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId();
            }
            finally { db.CloseConnection(); }
        }

        static T With<T>(Func<DbProvider, T> read)
        {
            var db = Database.Open();
            // Runs one read on its own connection and closes it afterwards, also when the read
            // throws; tests call it once per lookup instead of holding a connection across page
            // requests.
            try { return read(db); }
            finally { db.CloseConnection(); }
        }

        static WorkflowState StateNamed(int issueTypeId, string name, DbProvider db)
        {
            WorkflowStateArray all = new WorkflowStates(issueTypeId, db).GetAllWorkflowStatesInIssueType();
            // SingleOrDefault gives null when no state has the name, which the deletion checks
            // assert, and throws if two states share it.
            return Enumerable.Range(0, all.Count).Select(i => all.Get(i)).SingleOrDefault(s => s.GetStateName() == name);
        }

        static WorkflowTransition TransitionNamed(int issueTypeId, string name, DbProvider db)
        {
            WorkflowTransitionArray all = new WorkflowTransitions(issueTypeId, db).GetAllTransitionsInIssueType();
            // Same lookup for transitions: null when absent, an exception on a duplicate name.
            return Enumerable.Range(0, all.Count).Select(i => all.Get(i)).SingleOrDefault(t => t.GetTransitionName() == name);
        }

        /// <summary>The state a new issue of the type starts in (the start transition's destination).</summary>
        static string StartState(int issueTypeId)
        {
            // Reads the start transition, takes its destination state id and loads that state's
            // name, all on one connection.
            return With(db => new WorkflowState(new WorkflowTransitions(issueTypeId, db).GetStartTransition().GetDestWorkflowStateId(), db).GetStateName());
        }

        static WebPage AddState(WebSession session, int issueTypeId, string name)
        {
            var page = session.Get(Workflow + "StateList.aspx?IssueTypeId=" + issueTypeId);
            // The name goes in txtValue and the form is posted with btnState; callers check the
            // page the site lands on afterwards.
            return session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtValue"), name } }, null, "btnState");
        }

        /// <summary>Adds a transition on TransitionAdd.aspx: choosing the origin posts back for the destinations.</summary>
        static WebPage AddTransition(WebSession session, int issueTypeId, string name, int fromStateId, int toStateId)
        {
            var page = session.Get(Workflow + "TransitionAdd.aspx?IssueTypeId=" + issueTypeId);
            // The origin must be chosen first: posting ddlOriState back refills the destination
            // list for that origin.
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("ddlOriState"), fromStateId.ToString() } }, null, "ddlOriState");
            // The regex cuts the destination select out of the HTML; a missing option for
            // toStateId shows up here rather than as a failed save.
            Assert.Contains("value=\"" + toStateId + "\"", Regex.Match(page.Html, "<select[^>]*ddlDesState.*?</select>", RegexOptions.Singleline).Value);
            // The save post is built from the post-back page, so it keeps the chosen origin and
            // adds the name and destination.
            return session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("txtTransition"), name }, { page.NameOf("ddlDesState"), toStateId.ToString() } }, null, "btnSave");
        }

        /// <summary>The states IssueTypeNode offers a user editing an issue in <paramref name="currentState"/> (EditAnalyze's call).</summary>
        static string[] OfferedTo(int userId, int issueTypeId, string currentState)
        {
            return With(db =>
            {
                // Builds the node for the given user, issue type and current state and reads the
                // workflow state nodes it offers.
                WorkflowStateNodeArray nodes = new IssueTypeNode(false, currentState, issueTypeId, userId, db).GetWorkflowNode().GetWorkflowStateNodeArray();
                var names = new List<string>();
                // Only names are returned, so callers test membership with Assert.Contains or
                // DoesNotContain.
                foreach (WorkflowStateNode node in nodes) names.Add(node.GetStateName());
                return names.ToArray();
            });
        }

        [Fact]
        public void IssueMovesAlongAnAddedTransitionToAnAddedState()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            string state = Unique("Verified"), transition = Unique("Verify");

            var list = AddState(session, issueTypeId, state);
            Assert.EndsWith("StateList.aspx", list.Url.AbsolutePath);
            Assert.Contains(">" + state + "<", list.Html);
            // The start state of the copied workflow; the new transition runs from it to the added
            // state.
            string start = StartState(issueTypeId);
            int startId = With(db => StateNamed(issueTypeId, start, db).GetWorkflowStateId());
            int stateId = With(db => StateNamed(issueTypeId, state, db).GetWorkflowStateId());

            list = AddTransition(session, issueTypeId, transition, startId, stateId);
            Assert.EndsWith("TransitionList.aspx", list.Url.AbsolutePath);
            // The transition list must show the transition name, then the origin, then the
            // destination, each followed by "<", in that order in the HTML.
            Assert.Matches(Regex.Escape(transition) + "<.*?" + Regex.Escape(start) + "<.*?" + Regex.Escape(state) + "<", list.Html);

            int projectId = With(db => new IssueType(issueTypeId, db).GetProjectOrTemplateId());
            // The issue is created through the business layer in the start state, so the new state
            // is reached only through the added transition.
            long issueId = With(db => new Issues(db).AddIssue(1, projectId, issueTypeId, false, 0, "", false, "", new long[0],
                new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { start, "Moves along" }));

            // The issue edit form offers the new state; its Save posts the form's XML to
            // AjaxFunctions.aspx as the form script does.
            var edit = session.Get("Issue/IssueEdit.aspx?IssueId=" + issueId);
            // The edit form's script pushes each allowed state value; the new state must be among
            // them, encoded as Site.Encode produces it.
            Assert.Contains("m_aryAllowedValues.push(_ITA_Function_DecodeXmlString(\"" + Site.Encode(state) + "\"))", edit.Html);
            // The revision read from the page is sent back as IssueRev in the XML.
            string rev = Regex.Match(edit.Html, "ITA_ConstValue_IssueRev=\"(\\d+)\"").Groups[1].Value;
            // The XML holds the date formats, time zone 0, the revision and a single State field
            // of string type carrying the new state.
            string xml = "<ITARoot><GlobalInfo><DateFormat>" + Site.Encode("M/d/yyyy") + "</DateFormat><DateTimeFormat>" + Site.Encode("M/d/yyyy HH:mm:ss")
                + "</DateTimeFormat><TimeZone>" + Site.Encode("0") + "</TimeZone><IssueRev>" + Site.Encode(rev) + "</IssueRev></GlobalInfo>"
                + "<Fields><Field id=\"" + FieldConstant.Issue_State + "\"><DataType>" + (int)EnumFieldDataType.enumString + "</DataType><Value>"
                + Site.Encode(state) + "</Value></Field></Fields><SysControls></SysControls></ITARoot>";
            var reply = session.PostFields("UserControls/AjaxFunctions.aspx", new Dictionary<string, string> {
                { "ITA_AjaxMethod", "EditIssue" }, { "CurrentUserId", "1" }, { "IssueId", issueId.ToString() }, { "Xml", xml } });
            // ErrorType 0 in the reply marks the edit as accepted; the next line confirms the
            // state in the database.
            Assert.Contains("<ErrorType>0</ErrorType>", reply.Html);
            Assert.Equal(state, With(db => new Issue(issueId, db).GetState()));
        }

        [Fact]
        public void StateAndTransitionAreEditedAndDeleted()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            string state = Unique("Parked"), transition = Unique("Park");
            AddState(session, issueTypeId, state);
            int startId = With(db => StateNamed(issueTypeId, StartState(issueTypeId), db).GetWorkflowStateId());
            int stateId = With(db => StateNamed(issueTypeId, state, db).GetWorkflowStateId());
            AddTransition(session, issueTypeId, transition, startId, stateId);
            int transitionId = With(db => TransitionNamed(issueTypeId, transition, db).GetWorkflowTransitionId());

            var page = session.Get(Workflow + "StateEdit.aspx?StateId=" + stateId);
            var list = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtState"), state + " again" } }, null, "btnSave");
            Assert.EndsWith("StateList.aspx", list.Url.AbsolutePath);
            Assert.Contains(">" + state + " again<", list.Html);

            // The transition hub shows the destination under its new name, so the rename is
            // visible through the transition.
            var hub = session.Get(Workflow + "Transition.aspx?TransitionId=" + transitionId);
            Assert.Contains("Transition \"" + transition + "\" Management", hub.Html);
            Assert.Contains(state + " again", hub.Html);
            page = session.Get(Workflow + "TransitionEdit.aspx?TransitionId=" + transitionId);
            list = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtTransition"), transition + " again" } }, null, "btnSave");
            Assert.EndsWith("TransitionList.aspx", list.Url.AbsolutePath);
            Assert.Equal(transition + " again", With(db => new WorkflowTransition(transitionId, db).GetTransitionName()));

            // The transition is deleted before the state because a state used by a transition is
            // refused deletion, as StateUsedByATransitionIsNotDeleted shows.
            page = session.Get(Workflow + "TransitionDelete.aspx?TransitionId=" + transitionId);
            list = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("TransitionList.aspx", list.Url.AbsolutePath);
            Assert.Null(With(db => TransitionNamed(issueTypeId, transition + " again", db)));

            page = session.Get(Workflow + "StateDelete.aspx?StateId=" + stateId);
            Assert.Contains("Delete the state \"" + state + " again\"?", page.Html);
            list = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("StateList.aspx", list.Url.AbsolutePath);
            // DoesNotContain on the bare name also covers the renamed form ending in " again".
            Assert.DoesNotContain(state, list.Html);
            Assert.Null(With(db => StateNamed(issueTypeId, state + " again", db)));
        }

        [Fact]
        public void TransitionLimitedToAGroupIsNotOfferedToAUserOutsideIt()
        {
            int issueTypeId = NewIssueType();
            string start = StartState(issueTypeId), state = Unique("Approved");
            string group = Unique("Approvers");
            // Spaces are stripped so each user name is one word, e.g. "outsider3f9a0c12".
            int outsider = Site.AddUserBehindLicenceCheck(Unique("outsider").Replace(" ", ""), "pw");
            int member = Site.AddUserBehindLicenceCheck(Unique("member").Replace(" ", ""), "pw");
            int transitionId = With(db =>
            {
                int from = StateNamed(issueTypeId, start, db).GetWorkflowStateId();
                int to = new WorkflowStates(issueTypeId, db).AddWorkflowState(state);
                int groupId = new Groups(db).AddGroup(group, "");
                new Dynamsoft.ITA.Business.Group(groupId, db).AddUserToGroup(member);
                // The permission page offers the groups that are members of the project.
                var rights = new EnumProjectPermissionTypeArray();
                rights.Add(EnumProjectPermissionType.enumEditIssues);
                // Grants Edit Issues to the group on the project, so the group appears in the
                // permission page's list.
                new ProjectPermissions(new IssueType(issueTypeId, db).GetProjectOrTemplateId(), db).AddProjectPermissionToGroup(groupId, rights);
                // The transition is added directly, with no permission rule on it yet.
                return new WorkflowTransitions(issueTypeId, db).AddWorkflowTransition(Unique("Approve"), from, to);
            });
            // Before any rule the outsider, who is not in the group, is offered the new state.
            Assert.Contains(state, OfferedTo(outsider, issueTypeId, start));

            var session = Site.Admin();
            var page = session.Get(Workflow + "TransitionPermissionSet.aspx?TransitionId=" + transitionId);
            // A group option has a value of "G_" and digits and the label "name(Group)"; the value
            // for the new group is captured.
            string option = Regex.Match(page.Html, "<option value=\"(G_\\d+)\">" + Regex.Escape(group) + "\\(Group\\)</option>").Groups[1].Value;
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("ddlUserOrGroup"), option } }, null, "btnAdd");
            // Searches only after grdPermissionGrid so the match is the grid row, not the
            // drop-down option.
            Assert.Contains(group + "(Group)", page.Html.Substring(page.Html.IndexOf("grdPermissionGrid")));

            // Once a group rule exists, only members of that group are offered the transition's
            // destination.
            Assert.DoesNotContain(state, OfferedTo(outsider, issueTypeId, start));
            Assert.Contains(state, OfferedTo(member, issueTypeId, start));

            // Removing the limit offers the transition to everyone again.
            string delete = Regex.Match(page.Html, "TransitionRuleDelete.aspx\\?TransitionPermissionId=\\d+").Value;
            // The delete link is taken from the grid and followed.
            page = session.Get(Workflow + delete);
            // The quotes around the group name appear HTML-encoded on this page.
            Assert.Contains("Delete the group &quot;" + group + "&quot;", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("TransitionPermissionSet.aspx", page.Url.AbsolutePath);
            Assert.Contains(state, OfferedTo(outsider, issueTypeId, start));
        }

        [Fact]
        public void DiagramIsAJpegThatGrowsWithTheStates()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            var workflow = session.Get(Workflow + "Workflow.aspx?IssueTypeId=" + issueTypeId);
            // The src is HTML-decoded because attribute values may hold entities such as &amp;
            // that the request URL must not contain.
            string src = System.Net.WebUtility.HtmlDecode(Regex.Match(workflow.Html, "<img[^>]*src=\"([^\"]*DrawGraph.aspx[^\"]*)\"").Groups[1].Value);
            Assert.Contains("Issuetypeid=" + issueTypeId, src);

            // Resolves the possibly relative src against the workflow page's URL; the same URL is
            // fetched before and after adding a state.
            int before = DiagramHeight(session, new Uri(workflow.Url, src));
            AddState(session, issueTypeId, Unique("Extra"));
            int after = DiagramHeight(session, new Uri(workflow.Url, src));
            // Both heights go into the failure message.
            Assert.True(after > before, "the diagram grows with a state: " + before + " -> " + after);
        }

        /// <summary>Fetches the diagram, checks it is a JPEG, and returns its height (from the frame header, SOFn).</summary>
        static int DiagramHeight(WebSession session, Uri url)
        {
            byte[] image = session.GetBytes(url.ToString(), out string contentType);
            // The content type is compared case-insensitively.
            Assert.Equal("image/jpeg", contentType.ToLowerInvariant());
            // JPEG data starts with the SOI marker FF D8.
            Assert.True(image.Length > 2 && image[0] == 0xFF && image[1] == 0xD8, "JPEG data");
            // Walks the segments from offset 2: each is FF, a marker byte and a big-endian length
            // counting itself but not the marker, so the next starts 2 + length later; e.g. a
            // segment at 2 with length 16 puts the next at 20. The bound i + 8 < Length keeps the
            // reads in the array.
            for (int i = 2; i + 8 < image.Length; i += 2 + (image[i + 2] << 8 | image[i + 3]))
                if (image[i] == 0xFF && image[i + 1] >= 0xC0 && image[i + 1] <= 0xC2)
                    return image[i + 5] << 8 | image[i + 6];
            // Reached when the walk runs off the data without meeting a frame header.
            throw new Xunit.Sdk.XunitException("no JPEG frame header");
        }

        [Fact]
        public void StateNameAlreadyInTheWorkflowIsRefused()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            string start = StartState(issueTypeId);
            // Adds a state with the same name as the existing start state.
            var list = AddState(session, issueTypeId, start);
            // The refusal is reported in the page HTML.
            Assert.Contains("Error adding state: ", list.Html);
            WorkflowStateArray all = With(db => new WorkflowStates(issueTypeId, db).GetAllWorkflowStatesInIssueType());
            // Exactly one state with that name still exists.
            Assert.Equal(1, Enumerable.Range(0, all.Count).Count(i => all.Get(i).GetStateName() == start));
        }

        [Fact]
        public void StateUsedByATransitionIsNotDeleted()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            // The start state is the destination of the start transition, so a transition uses it.
            int startId = With(db => StateNamed(issueTypeId, StartState(issueTypeId), db).GetWorkflowStateId());
            var page = session.Get(Workflow + "StateDelete.aspx?StateId=" + startId);
            page = session.Submit(page, null, null, "btnYes");
            // The page stays on StateDelete.aspx with an apology and no Yes button instead of
            // redirecting to the list.
            Assert.EndsWith("StateDelete.aspx", page.Url.AbsolutePath);
            Assert.Contains("Sorry", page.Html);
            Assert.DoesNotContain("btnYes", page.Html);
            Assert.NotNull(With(db => StateNamed(issueTypeId, StartState(issueTypeId), db)));
        }
    }
}
