/*
 * Tests that drive the site as the administrator and check both the pages it returns and the
 * database behind them cover issue types, global fields and the form layout. A WebSession from
 * Site.Admin() fetches a page, fills controls found through page.NameOf and submits them; each
 * assertion then checks the redirect target and text in the returned HTML. Set-up and checks that
 * skip the site open their own connection with Database.Open() and close it in a finally block.
 * Every project, field and issue type gets a GUID-suffixed name, so a test never depends on data
 * left by an earlier run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Issue types, global fields and the form layout. A global field is a
    /// column F&lt;id&gt; of the issue tables and views (Fields.AddField alters them); an issue is
    /// created as the form's script posts it to UserControls/AjaxFunctions.aspx.</summary>
    public class IssueTypeTests
    {
        /// <summary>
        /// Appends the first 8 of the 32 hex digits of a GUID in "N" format, so Unique("Task")
        /// gives a name like "Task 3f2a9c1b"; the name tests depend on these suffixes not
        /// repeating.
        /// </summary>
        static string Unique(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Copies project template 1 into a new project with a unique name and returns the new
        /// project's id; the remaining arguments are passed unchanged by every caller.
        /// </summary>
        static int NewProject()
        {
            var db = Database.Open();
            try { return new Projects(db).CopyFromProjectTemplate(1, Unique("Types"), "", 1); }
            finally { db.CloseConnection(); }
        }

        /// <summary>The Bug issue type of a new project from template 1.</summary>
        static int NewIssueType(out int projectId)
        {
            projectId = NewProject();
            var db = Database.Open();
            // Get(0) takes whichever issue type the list yields first, so this fails if the copied
            // template has no issue types.
            try { return new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId(); }
            finally { db.CloseConnection(); }
        }

        static int NewField(string name, EnumFieldDataType type)
        {
            var db = Database.Open();
            // Returns the new field's id; GlobalFieldOfEachKindBecomesAnIssueColumn expects ids
            // made this way to be above 100.
            try { return new Fields(db).AddField(name, "", type, 0); }
            finally { db.CloseConnection(); }
        }

        static string Project(int projectId)
        {
            // Query fragment shared by the project pages; IsTemplate=False points them at a
            // project rather than a template with the same id.
            return "IsTemplate=False&ProjectOrTemplateId=" + projectId;
        }

        static WebPage AddIssueType(WebSession session, int projectId, string name)
        {
            var page = session.Get("ProjectManage/IssueTypeManage/IssueTypeAdd.aspx?" + Project(projectId));
            // Sends the Save button's rendered name as the third argument, whereas the edit
            // helpers pass null and the control id "btnSave" as the fourth.
            return session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("txtName"), name }, { page.NameOf("txtDescription"), "added on the site" } }, page.NameOf("btnSave"));
        }

        static WebPage RenameIssueType(WebSession session, int projectId, string issueTypeId, string name)
        {
            var page = session.Get("ProjectManage/IssueTypeManage/IssueTypeEdit.aspx?IssueTypeId=" + issueTypeId + "&" + Project(projectId));
            return session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtName"), name } }, null, "btnSave");
        }

        /// <summary>FieldAdd1.aspx (the type's radio button, Next), then FieldAdd2.aspx (name, Save).</summary>
        static WebPage AddField(WebSession session, string radio, string name, string digits = null)
        {
            var page = session.Get("FieldManage/FieldAdd1.aspx");
            // The FieldType radio group is posted under its raw name, not through NameOf; the
            // reply is FieldAdd2.aspx, whose controls are then filled.
            page = session.Submit(page, new Dictionary<string, string> { { "FieldType", radio } }, null, "btnNext");
            var values = new Dictionary<string, string> { { page.NameOf("txtName"), name }, { page.NameOf("txtDescription"), "a " + radio } };
            // Only the decimal kind sets a digit count, so the other types post FieldAdd2.aspx
            // without ddlDigitNum.
            if (digits != null) values[page.NameOf("ddlDigitNum")] = digits;
            return session.Submit(page, values, null, "btnSave");
        }

        static WebPage RenameField(WebSession session, int fieldId, string name)
        {
            var page = session.Get("FieldManage/FieldEdit.aspx?ModifyFieldId=" + fieldId);
            return session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtName"), name }, { page.NameOf("txtDescription"), "changed" } }, null, "btnSave");
        }

        /// <summary>Runs a select on a column of the issue tables; false when the column isn't there.</summary>
        static bool HasColumn(DbProvider db, string table, int fieldId)
        {
            // WHERE 1 = 0 returns no rows but still makes the database resolve column F<id>, so
            // only a missing column throws; any other failure, such as a lost connection, also
            // reads as false.
            try { db.SelectTable(new SqlStatement("SELECT F" + fieldId + " FROM " + table + " WHERE 1 = 0")); return true; }
            catch (Exception) { return false; }
        }

        static string Option(WebPage page, string select, string text)
        {
            // The lazy .*? stops at the first </select> after the list with this id, so options of
            // later lists are not searched.
            var list = Regex.Match(page.Html, "<select[^>]*id=\"" + select + "\".*?</select>", RegexOptions.Singleline).Value;
            return Regex.Match(list, "<option[^>]*value=\"([^\"]*)\"[^>]*>" + Regex.Escape(WebUtility.HtmlEncode(text)) + "</option>").Groups[1].Value;
        }

        [Fact]
        public void IssueTypeIsAddedRenamedAndDeleted()
        {
            int projectId = NewProject();
            var session = Site.Admin();
            string name = Unique("Task");
            var page = AddIssueType(session, projectId, name);
            Assert.EndsWith("ProjectManage/IssueTypeManage/IssueTypeManage.aspx", page.Url.AbsolutePath);
            Assert.Contains("Issue Type &quot;" + name + "&quot; Management", page.Html);
            Assert.Contains("FormManage/FormEdit.aspx?", page.Html);
            // The new issue type's id is read from the redirect's query string, as no id is shown
            // on the page.
            string issueTypeId = Regex.Match(page.Url.Query, "IssueTypeId=(\\d+)").Groups[1].Value;

            string newName = Unique("Story");
            page = RenameIssueType(session, projectId, issueTypeId, newName);
            Assert.EndsWith("ProjectManage/IssueTypeManage/IssueTypeList.aspx", page.Url.AbsolutePath);
            Assert.Contains(">" + newName + "<", page.Html);
            // The old name must be gone from the list, not just the new one present.
            Assert.DoesNotContain(name, page.Html);

            // Yes shows the warning first; the second Yes deletes.
            page = session.Get("ProjectManage/IssueTypeManage/IssueTypeDelete.aspx?IssueTypeId=" + issueTypeId + "&" + Project(projectId));
            // A single Yes is not enough: the first post returns a warning page, and only the
            // second post deletes.
            Assert.Contains("Delete the issue type \"" + newName + "\"?", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.Contains("will be deleted", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("ProjectManage/IssueTypeManage/IssueTypeList.aspx", page.Url.AbsolutePath);
            Assert.DoesNotContain(newName, page.Html);
        }

        [Fact]
        public void IssueTypeNamesAreUniqueInAProject()
        {
            int projectId = NewProject();
            var session = Site.Admin();
            string first = Unique("First"), second = Unique("Second");
            AddIssueType(session, projectId, first);
            var page = AddIssueType(session, projectId, second);
            string secondId = Regex.Match(page.Url.Query, "IssueTypeId=(\\d+)").Groups[1].Value;

            // A duplicate name keeps the browser on the add page instead of redirecting to
            // IssueTypeManage.aspx.
            page = AddIssueType(session, projectId, first);
            Assert.EndsWith("IssueTypeAdd.aspx", page.Url.AbsolutePath);
            Assert.Contains("Error adding issue type: issue type name already", page.Html);

            page = RenameIssueType(session, projectId, secondId, first);
            Assert.EndsWith("IssueTypeEdit.aspx", page.Url.AbsolutePath);
            // The error message quotes the type's current name, second, not the name that was
            // refused.
            Assert.Contains("Error editing issue type \"" + second + "\": ", page.Html);
            Assert.Contains("issue type name already", page.Html);
        }

        [Fact]
        public void GlobalFieldOfEachKindBecomesAnIssueColumn()
        {
            var session = Site.Admin();
            var kinds = new Dictionary<string, EnumFieldDataType> {
                { "radString", EnumFieldDataType.enumString }, { "radUser", EnumFieldDataType.enumUser },
                { "radHtml", EnumFieldDataType.enumHTML }, { "radPlainText", EnumFieldDataType.enumPlainText },
                { "radInteger", EnumFieldDataType.enumInteger }, { "radDecimal", EnumFieldDataType.enumDecimal },
                { "radDate", EnumFieldDataType.enumDate }, { "radDateTime", EnumFieldDataType.enumDateTime } };
            // One suffix is shared by all eight fields so the database query can pick out exactly
            // this run's fields.
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);
            foreach (var kind in kinds)
            {
                var page = AddField(session, kind.Key, kind.Key + " " + suffix, kind.Value == EnumFieldDataType.enumDecimal ? "3" : null);
                Assert.EndsWith("FieldManage/FieldList.aspx", page.Url.AbsolutePath);
                Assert.Contains(">" + kind.Key + " " + suffix + "<", page.Html);
            }

            var db = Database.Open();
            try
            {
                FieldArray all = new Fields(db).GetAllFields();
                var added = Enumerable.Range(0, all.Count).Select(i => all.Get(i)).Where(f => f.GetFieldName().EndsWith(" " + suffix)).ToList();
                Assert.Equal(kinds.Count, added.Count);
                foreach (Field field in added)
                {
                    Assert.Equal(kinds[field.GetFieldName().Split(' ')[0]], field.GetFieldDataType());
                    Assert.True(field.GetFieldId() > 100);
                    // Each new field must add an F<id> column to both the issue view and the
                    // history table.
                    Assert.True(HasColumn(db, "ITA_V_Issue", field.GetFieldId()));
                    Assert.True(HasColumn(db, "ITA_Issue_History", field.GetFieldId()));
                }
                Assert.Equal(3, added.Single(f => f.GetFieldDataType() == EnumFieldDataType.enumDecimal).GetDigitNum());
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void GlobalFieldIsRenamedAndDeleted()
        {
            // The field is created straight in the database, so only the rename and delete go
            // through the site.
            int fieldId = NewField(Unique("Edited"), EnumFieldDataType.enumString);
            var session = Site.Admin();
            string newName = Unique("Renamed");
            var page = RenameField(session, fieldId, newName);
            Assert.EndsWith("FieldManage/FieldList.aspx", page.Url.AbsolutePath);
            Assert.Contains(">" + newName + "<", page.Html);

            page = session.Get("FieldManage/FieldDelete.aspx?FieldId=" + fieldId);
            Assert.Contains("Delete the Custom Field \"" + newName + "\"?", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("FieldManage/FieldList.aspx", page.Url.AbsolutePath);
            Assert.DoesNotContain(newName, page.Html);

            var db = Database.Open();
            try
            {
                // After the delete, loading the field must throw ITAException with
                // enumFieldNotExist, and both F<id> columns must be gone.
                Assert.Equal(EnumITAException.enumFieldNotExist, Assert.Throws<ITAException>(() => new Field(fieldId, db)).GetExceptionEnum());
                Assert.False(HasColumn(db, "ITA_V_Issue", fieldId));
                Assert.False(HasColumn(db, "ITA_Issue_History", fieldId));
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void GlobalFieldNamesAreUnique()
        {
            string taken = Unique("Taken"), other = Unique("Other");
            // Both names already exist before the site is used, so the add and the rename below
            // each hit a duplicate.
            NewField(taken, EnumFieldDataType.enumString);
            int otherId = NewField(other, EnumFieldDataType.enumInteger);
            var session = Site.Admin();

            var page = AddField(session, "radString", taken);
            // A refused name leaves the browser on the second add step, FieldAdd2.aspx.
            Assert.EndsWith("FieldManage/FieldAdd2.aspx", page.Url.AbsolutePath);
            Assert.Contains("Error adding field: ", page.Html);
            Assert.Contains("field name already exists", page.Html);

            page = RenameField(session, otherId, taken);
            Assert.EndsWith("FieldManage/FieldEdit.aspx", page.Url.AbsolutePath);
            Assert.Contains("Error editing field \"" + other + "\": field name already exists", page.Html);
        }

        [Fact]
        public void FieldPutOnTheFormIsFilledWhenAnIssueIsCreatedAndShown()
        {
            int projectId;
            int issueTypeId = NewIssueType(out projectId);
            string fieldName = Unique("Found in");
            int fieldId = NewField(fieldName, EnumFieldDataType.enumString);
            var session = Site.Admin();
            string query = "IssueTypeId=" + issueTypeId + "&" + Project(projectId);

            // The field joins the issue type (the field configuration page), then goes on the form as a whole row.
            var page = session.Get("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx?" + query);
            session.Submit(page, new Dictionary<string, string> { { page.NameOf("ddlFields"), fieldId.ToString() } }, null, "btnAdd");
            page = session.Get("ProjectManage/FormManage/FormEdit.aspx?" + query);
            // The option value of ddlFieldToAdd is the field id itself.
            Assert.Equal(fieldId.ToString(), Option(page, "ddlFieldToAdd", fieldName));
            // Takes the value of the last numbered option in ddlRow; Last() throws if the list has
            // no numeric values.
            string lastRow = Regex.Matches(Regex.Match(page.Html, "<select[^>]*id=\"ddlRow\".*?</select>", RegexOptions.Singleline).Value, "value=\"(\\d+)\"")
                .Cast<Match>().Last().Groups[1].Value;
            page = session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("ddlFieldToAdd"), fieldId.ToString() }, { page.NameOf("ddlRow"), lastRow }, { "Position", "radWholeRow" } }, page.NameOf("btnAddField"));
            Assert.Contains(fieldName + ":", page.Html);
            Assert.Equal(fieldId.ToString(), Option(page, "ddlFieldToRemove", fieldName));
            // Once placed, the field must move from ddlFieldToAdd to ddlFieldToRemove, so Option
            // returns "" here.
            Assert.Equal("", Option(page, "ddlFieldToAdd", fieldName));

            // The create form has the field; its script posts the values as XML.
            page = session.Get("Issue/IssueCreate.aspx?ProjectId=" + projectId + "&IssueTypeId=" + issueTypeId);
            Assert.Contains("id=\"_ITA_Field_" + fieldId + "\"", page.Html);
            // The form's script sets the state list to the first state of the workflow.
            string state = Regex.Match(page.Html, "objITAField_4\\.UpdateValueNow\\(_ITA_Function_DecodeXmlString\\(\"([^\"]*)\"").Groups[1].Value;
            Func<string, string> b64 = Site.Encode;
            string title = Unique("Crash");
            // Field 7 carries the title (the Title option in the height test also starts with
            // "7,"), field 4 the captured state, and the new field the test value; the attachment,
            // link and comment controls are sent empty.
            string xml = "<ITARoot><GlobalInfo><DateFormat>" + b64("M/d/yyyy") + "</DateFormat><DateTimeFormat>" + b64("M/d/yyyy HH:mm:ss")
                + "</DateTimeFormat><TimeZone>" + b64("0") + "</TimeZone><IssueRev>" + b64("-1") + "</IssueRev></GlobalInfo><Fields>"
                + "<Field id=\"7\"><DataType>1</DataType><Value>" + b64(title) + "</Value></Field>"
                + "<Field id=\"4\"><DataType>1</DataType><Value>" + state + "</Value></Field>"
                + "<Field id=\"" + fieldId + "\"><DataType>1</DataType><Value>" + b64("build 1.2.3") + "</Value></Field></Fields>"
                + "<SysControls><Control name=\"Attachment\"><Add></Add><Delete></Delete></Control>"
                + "<Control name=\"Link\"><Add><ID></ID><Description></Description></Add><Delete></Delete></Control>"
                + "<Control name=\"Comment\"><Add></Add></Control></SysControls></ITARoot>";
            var reply = session.PostFields("UserControls/AjaxFunctions.aspx", new Dictionary<string, string> {
                { "ITA_AjaxMethod", "CreateIssue" }, { "CurrentUserId", "1" }, { "ProjectId", projectId.ToString() },
                { "IssueTypeId", issueTypeId.ToString() }, { "Xml", xml } });
            // The reply text is the failure message, so a non-zero ErrorType shows what the server
            // returned.
            Assert.True(reply.Html.Contains("<ErrorType>0</ErrorType>"), reply.Html);
            // The reply body holds the new issue's relative URL in base64.
            string issueUrl = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(reply.Html, "<Body>([^<]*)</Body>").Groups[1].Value));

            // The relative URL is resolved against WebSession.SiteUrl before it is fetched.
            page = session.Get(new Uri(new Uri(WebSession.SiteUrl), issueUrl).ToString());
            Assert.Contains(title, page.Html);
            // Tags and &nbsp; become spaces so the label and value can match across markup;
            // without RegexOptions.Singleline, .*? does not cross a newline, so both must end up
            // on one line.
            Assert.Matches(Regex.Escape(fieldName) + ":.*?build 1\\.2\\.3", Regex.Replace(page.Html, "<[^>]*>|&nbsp;", " "));
        }

        [Fact]
        public void FormFieldHeightIsKeptBetweenOneAndAThousand()
        {
            int projectId;
            int issueTypeId = NewIssueType(out projectId);
            var session = Site.Admin();
            var page = session.Get("ProjectManage/FormManage/FormEdit.aspx?IssueTypeId=" + issueTypeId + "&" + Project(projectId));
            // Option values of ddlFieldHeight are "fieldId,height", and the Title field's id is 7.
            string title = Option(page, "ddlFieldHeight", "Title");
            Assert.StartsWith("7,", title);

            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("ddlFieldHeight"), title }, { page.NameOf("txtFieldHeight"), "45" } }, page.NameOf("btnChangeHeight"));
            // After the change to 45, the option value becomes "7,45".
            Assert.Equal("7,45", Option(page, "ddlFieldHeight", "Title"));

            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("ddlFieldHeight"), "7,45" }, { page.NameOf("txtFieldHeight"), "1001" } }, page.NameOf("btnChangeHeight"));
            // 1001 is one past the allowed range of 1 to 1000; the error page still shows 45 for
            // Title, so the refused value was not stored.
            Assert.Contains("Error changing field height: please enter an integer between 1 and 1000", page.Html);
            Assert.Equal("7,45", Option(page, "ddlFieldHeight", "Title"));
        }
    }
}
