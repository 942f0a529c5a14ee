/*
 * Tests of projects, project templates and project permissions, each run through the site as the
 * administrator and checked in the database. Projects are set up with
 * Projects.CopyFromProjectTemplate from template 1, or added on ProjectAdd.aspx, where the
 * template is picked by its list text. Issue type names are compared after sorting, so the order
 * in which they come back does not matter. The permission tests tick rights by rewriting the
 * hidden checkBoxValue field, then find the group's row in the permission list.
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
    /// <summary>Projects and project templates, project permissions.</summary>
    public class ProjectTests
    {
        static string Unique(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static int NewProject(string name)
        {
            var db = Database.Open();
            try { return new Projects(db).CopyFromProjectTemplate(1, name, "", 1); }
            finally { db.CloseConnection(); }
        }

        static string[] IssueTypeNames(IssueTypes issueTypes)
        {
            IssueTypeArray all = issueTypes.GetAllIssueTypes();
            // The names are sorted so two projects can be compared with Assert.Equal whatever
            // order GetAllIssueTypes returns.
            return Enumerable.Range(0, all.Count).Select(i => all.Get(i).GetName()).OrderBy(n => n).ToArray();
        }

        /// <summary>Adds a project on ProjectAdd.aspx from the template chosen by its list text; returns its id.</summary>
        static int AddProjectOnTheSite(WebSession session, string name, string templateName)
        {
            var page = session.Get("ProjectManage/ProjectAdd.aspx?IsTemplate=False");
            // If no option has this text, the match yields "" and an empty template id is posted.
            string template = Regex.Match(page.Html, "<option[^>]*value=\"(\\d+)\"[^>]*>" + Regex.Escape(templateName) + "</option>").Groups[1].Value;
            page = session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("txtProjectName"), name }, { page.NameOf("txtDescription"), "added on the site" },
                { page.NameOf("ddlProjectTemplate"), template } }, page.NameOf("btnSave"));
            Assert.EndsWith("ProjectAddInfo.aspx", page.Url.AbsolutePath);
            Assert.Contains("Project added successfully", page.Html);
            // The new project's id is read from the ProjectOrTemplateId in the redirect's query.
            return int.Parse(Regex.Match(page.Url.Query, "ProjectOrTemplateId=(\\d+)").Groups[1].Value);
        }

        [Fact]
        public void ProjectAddedFromATemplateHasTheTemplatesIssueTypes()
        {
            var session = Site.Admin();
            string name = Unique("Added");
            int id = AddProjectOnTheSite(session, name, "Team Project Template");

            var db = Database.Open();
            try
            {
                string[] names = IssueTypeNames(new Project(id, db).GetIssueTypes());
                Assert.NotEmpty(names);
                // The template chosen by its text, "Team Project Template", is compared with
                // template 1, so the test assumes they are the same template.
                Assert.Equal(IssueTypeNames(new ProjectTemplate(1, db).GetIssueTypes()), names);
                var hub = session.Get("ProjectManage/ProjectManage.aspx?ProjectOrTemplateId=" + id + "&IsTemplate=False");
                Assert.Contains("Project &quot;" + name + "&quot;", hub.Html);
                // The project's page must list each copied issue type as a title attribute.
                foreach (string issueType in names) Assert.Contains("title=\"" + issueType + "\"", hub.Html);
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void ProjectSettingsChangeNameDescriptionAndActive()
        {
            int id = NewProject(Unique("Setting"));
            var session = Site.Admin();
            var page = session.Get("ProjectManage/Setting/ProjectSetting.aspx?ProjectOrTemplateId=" + id + "&IsTemplate=False");
            // The project starts out active; this check confirms the box is checked before the
            // post clears it.
            Assert.Contains("checked", Regex.Match(page.Html, "<input[^>]*chkIsActive[^>]*>").Value);

            // Unchecking the box leaves it out of the post, as a browser does.
            var fields = page.FormFields();
            string newName = Unique("Renamed");
            fields[page.NameOf("txtName")] = newName;
            fields[page.NameOf("txtDescription")] = "changed";
            fields.Remove(page.NameOf("chkIsActive"));
            // The save is posted as an ASP.NET postback whose __EVENTTARGET is the button, with
            // the remaining form fields sent unchanged.
            fields["__EVENTTARGET"] = "btnSave";
            fields["__EVENTARGUMENT"] = "";
            page = session.PostFields(page.Url.ToString(), fields);
            Assert.EndsWith("ProjectManage/ProjectManage.aspx", page.Url.AbsolutePath);

            var db = Database.Open();
            try
            {
                var project = new Project(id, db);
                Assert.Equal(newName, project.GetName());
                Assert.Equal("changed", project.GetDescription());
                Assert.False(project.GetIsActive());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void ProjectSavedAsANewTemplateGivesNewProjects()
        {
            int sourceId = NewProject(Unique("Source"));
            var session = Site.Admin();
            var page = session.Get("ProjectManage/Setting/ProjectSaveAsNewTemplate.aspx?IsTemplate=False&ProjectOrTemplateId=" + sourceId);
            string template = Unique("Template");
            page = session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("txtName"), template }, { page.NameOf("txtDescription"), "from a project" } }, null, "btnSave");
            Assert.EndsWith("ProjectManage/ProjectList.aspx", page.Url.AbsolutePath);
            Assert.Contains(template, page.Html);

            // The new template is picked on ProjectAdd.aspx by its unique name, and the issue
            // types of the resulting project must equal the source project's.
            int id = AddProjectOnTheSite(session, Unique("From template"), template);
            var db = Database.Open();
            try
            {
                Assert.Equal(IssueTypeNames(new Project(sourceId, db).GetIssueTypes()), IssueTypeNames(new Project(id, db).GetIssueTypes()));
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void ProjectIsDeletedAfterTheWarning()
        {
            string name = Unique("Doomed");
            int id = NewProject(name);
            var session = Site.Admin();
            var page = session.Get("ProjectManage/ProjectDelete.aspx?IsTemplate=False&ProjectOrTemplateId=" + id);
            Assert.Contains("Delete the project \"" + name, page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.Contains("will be deleted", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("ProjectManage/ProjectList.aspx", page.Url.AbsolutePath);
            Assert.DoesNotContain(name, page.Html);

            var db = Database.Open();
            // Reading the deleted project's name must throw ITAException.
            try { Assert.Throws<ITAException>(() => new Project(id, db).GetName()); }
            finally { db.CloseConnection(); }
        }

        /// <summary>Ticks the rights as the grid's changeCheck does: checkBoxValue holds "key|true|false" a row.</summary>
        static Dictionary<string, string> Rights(WebPage page, params int[] rights)
        {
            // For example, with boxes "1|false,2|false,4|false" and rights 1 and 2, the result is
            // "1|true,2|true,4|false"; each key must parse as an int, or int.Parse throws.
            string boxes = page.ValueOf(page.NameOf("checkBoxValue"));
            string ticked = string.Join(",", boxes.Split(',').Select(entry => entry.Split('|')[0])
                .Select(key => key + "|" + (rights.Contains(int.Parse(key)) ? "true" : "false")));
            return new Dictionary<string, string> { { page.NameOf("checkBoxValue"), ticked } };
        }

        static string RowOf(WebPage list, string name)
        {
            // The row runs from the name followed by "(Group)" to the first </tr> after it, so a
            // group whose name contains another group's name could match the wrong row.
            return Regex.Match(list.Html, Regex.Escape(name) + "\\(Group\\).*?</tr>", RegexOptions.Singleline).Value;
        }

        [Fact]
        public void GroupGetsAProjectPermissionThatIsChangedAndRemoved()
        {
            int projectId = NewProject(Unique("Secured"));
            string group = Unique("Group");
            int groupId;
            var db = Database.Open();
            try { groupId = new Groups(db).AddGroup(group, ""); }
            finally { db.CloseConnection(); }
            var session = Site.Admin();
            string query = "IsTemplate=False&ProjectOrTemplateId=" + projectId;

            var page = session.Get("ProjectManage/Security/PermissionAdd.aspx?" + query);
            var values = Rights(page, 1, 2);
            // The group radio is chosen by its raw name, and the group list takes the id returned
            // by AddGroup.
            values["UserOrGroup"] = "radGroup";
            values[page.NameOf("ddlGroup")] = groupId.ToString();
            var list = session.Submit(page, values, null, "btnSave");
            Assert.EndsWith("Security/PermissionList.aspx", list.Url.AbsolutePath);
            string row = RowOf(list, group);
            // Rights 1 and 2 appear in the list as Manage Project and View Issues.
            Assert.Contains("Manage Project", row);
            Assert.Contains("View Issues", row);
            Assert.DoesNotContain("Edit Issues", row);

            // The permission's id is taken from the edit link in the group's row.
            string permission = Regex.Match(row, "PermissionEdit.aspx\\?ProjectPermissionId=(\\d+)").Groups[1].Value;
            page = session.Get("ProjectManage/Security/PermissionEdit.aspx?ProjectPermissionId=" + permission + "&" + query);
            Assert.Contains("Set Permissions for Group &quot;" + group, page.Html);
            // Rights 2 and 4 replace the earlier set: Manage Project goes and Edit Issues appears.
            list = session.Submit(page, Rights(page, 2, 4), null, "btnSave");
            row = RowOf(list, group);
            Assert.DoesNotContain("Manage Project", row);
            Assert.Contains("Edit Issues", row);

            page = session.Get("ProjectManage/Security/PermissionDelete.aspx?ProjectPermissionId=" + permission + "&" + query);
            Assert.Contains("Delete the group", page.Html);
            list = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("Security/PermissionList.aspx", list.Url.AbsolutePath);
            Assert.DoesNotContain(group, list.Html);
        }

        [Fact]
        public void AdministratorsProjectPermissionIsNotDeleted()
        {
            int projectId = NewProject(Unique("Guarded"));
            int permissionId;
            var db = Database.Open();
            try
            {
                ProjectPermissionArray all = new ProjectPermissions(projectId, db).GetGroupProjectPermissions();
                // Single() throws unless exactly one group permission belongs to the group named
                // Administrators.
                permissionId = Enumerable.Range(0, all.Count).Select(i => all.Get(i))
                    .Single(p => new Dynamsoft.ITA.Business.Group(p.GetUserOrGroupId(), db).GetName() == "Administrators").GetProjectPermissionId();
            }
            finally { db.CloseConnection(); }

            var page = Site.Admin().Get("ProjectManage/Security/PermissionDelete.aspx?ProjectPermissionId=" + permissionId + "&IsTemplate=False&ProjectOrTemplateId=" + projectId);
            // A delete of this permission is refused with Error.aspx, not a warning page.
            Assert.EndsWith("Error.aspx", page.Url.AbsolutePath);
            Assert.Contains("project permission cannot be deleted", page.Html);

            db = Database.Open();
            // The permission must still load and still belong to the project.
            try { Assert.Equal(projectId, new ProjectPermission(permissionId, db).GetProjectOrTemplateId()); }
            finally { db.CloseConnection(); }
        }
    }
}
