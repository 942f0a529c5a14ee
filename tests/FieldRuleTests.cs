/*
 * Each test makes a fresh project from template 1, adds seed fields to its first issue type as the
 * admin session, then switches or configures one rule through the field configuration pages. It
 * then reads the generated script on the issue create page to see what the form will do. The
 * helpers chain: AddField yields a field configuration id, RuleList opens that field's rule grid,
 * SetActive posts the grid's checkBoxValue, and ConfigureRule goes on through the router to the
 * rule's own page. Pages are read with regular expressions, so the patterns here must match the
 * markup and script the site writes.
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
    /// <summary>Field configuration and field rules. Rules act in the browser: the issue
    /// form's generated script (Analyze, UISupport/Rule_*.cs) sets the flags and values that
    /// js/IssueForm.js applies, and GetAllowedValues answers the form's list. On save the server acts
    /// only on the posted Empty and ServerDefault flags (IssueField.GetValue); it does not check
    /// Required, ReadOnly or allowed values, so these tests read what the server sends the form.</summary>
    public class FieldRuleTests
    {
        /// <summary>
        /// Prefix for the field configuration pages, relative to the site root that the session's
        /// Get and Submit take.
        /// </summary>
        const string Rules = "ProjectManage/FieldConfigurationManage/";
        // EnumFieldRuleType
        const int Required = 1, Empty = 2, AllowedValues = 4, Default = 5, Copy = 6, When = 8;
        // Field ids of the seed fields
        const int IssueType = 3, Priority = 6, EstimatedWork = 23, ActualWork = 24, Reason = 25;

        // The grid writes its rows with upper-case tags and either quote.
        const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        /// <summary>
        /// Tempered lazy match that takes any characters but never runs past a closing tr tag, so a
        /// pattern joined with it keeps both ends in one grid row.
        /// </summary>
        const string InRow = "(?:(?!</tr>).)*?";

        /// <summary>The Bug issue type of a new project from template 1 (it holds none of the common fields).</summary>
        static int NewIssueType()
        {
            // Opens a direct database connection, closed in the finally so a failed copy doesn't
            // leave it open.
            var db = Database.Open();
            try
            {
                // A random suffix keeps project names distinct between tests and runs.
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Rules " + Guid.NewGuid().ToString("N").Substring(0, 8), "", 1);
                return new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId();
            }
            finally { db.CloseConnection(); }
        }

        /// <summary>Adds a field to the issue type on FieldListInIssueType.aspx; returns its field configuration id.</summary>
        static int AddField(WebSession session, int issueTypeId, string fieldName)
        {
            var page = session.Get(Rules + "FieldListInIssueType.aspx?IssueTypeId=" + issueTypeId);
            // Takes the option value, which is the field id, from the option whose text is exactly
            // the field name.
            string fieldId = Regex.Match(page.Html, "<option[^>]*value=\"(\\d+)\"[^>]*>" + Regex.Escape(fieldName) + "</option>").Groups[1].Value;
            // Posting the chosen id with btnAdd returns the field list page, which now has a row
            // for the field.
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("ddlFields"), fieldId } }, null, "btnAdd");
            return FieldConfigurationIn(page, fieldName);
        }

        static int FieldConfigurationIn(WebPage fieldList, string fieldName)
        {
            // Finds the row whose cell holds the field name and reads the configuration id from
            // that row's rule-list link. It returns 0 when no row has such a link, which the
            // removal test relies on.
            var m = Regex.Match(fieldList.Html, ">" + Regex.Escape(fieldName) + "</td>" + InRow + "FieldRuleList\\.aspx\\?FieldConfigurationId=(\\d+)", Options);
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        static WebPage RuleList(WebSession session, int fieldConfigurationId)
        {
            // IsFromIssueType=1 opens the grid in the issue type's context, as the field list
            // links to it.
            return session.Get(Rules + "FieldRuleList.aspx?FieldConfigurationId=" + fieldConfigurationId + "&IsFromIssueType=1");
        }

        /// <summary>Ticks or unticks a rule's Active box in a rule grid as js/ITAGrid.js changeCheck does:
        /// the row's entry in checkBoxValue changes and the grid's hidden button posts the page back.</summary>
        static WebPage SetActive(WebSession session, WebPage ruleGrid, int ruleType, bool active)
        {
            string box = ruleGrid.NameOf("checkBoxValue");
            // Entries look like "type#id|bool". For example, with ruleType 1 and active true,
            // "1#12|false,2#0|false" becomes "1#12|true,2#0|false". Testing for the '#' keeps type
            // 1 from also matching an entry of type 10.
            string value = string.Join(",", ruleGrid.ValueOf(box).Split(',').Select(entry =>
                entry.StartsWith(ruleType + "#") ? entry.Split('|')[0] + "|" + (active ? "true" : "false") : entry));
            // The third argument names the grid's hidden postback button, standing in for the
            // click that changeCheck makes.
            return session.Submit(ruleGrid, new Dictionary<string, string> { { box, value } }, ruleGrid.NameOf("gridbtnPostBackCheckBoxID"));
        }

        /// <summary>The id of the field's rule of a type, as the rule grid keys its row ("type#id").</summary>
        static int RuleId(WebPage ruleGrid, int ruleType)
        {
            // The \b keeps type 1 from matching the tail of "11#". If no entry matches, the group
            // is empty and int.Parse throws.
            return int.Parse(Regex.Match(ruleGrid.ValueOf(ruleGrid.NameOf("checkBoxValue")), "\\b" + ruleType + "#(\\d+)\\|").Groups[1].Value);
        }

        /// <summary>Ticks a rule on the field's rule list and follows its configure link, which FieldRuleRouter.aspx sends on by the rule's type.</summary>
        static WebPage ConfigureRule(WebSession session, int fieldConfigurationId, int ruleType)
        {
            // The rule has to be active before its configure link can carry its rule id, so it is
            // ticked first.
            var list = SetActive(session, RuleList(session, fieldConfigurationId), ruleType, true);
            var link = Regex.Match(list.Html, "href=[\"'](FieldRuleRouter\\.aspx\\?RuleId=" + RuleId(list, ruleType) + "&[^\"']*)", Options);
            Assert.True(link.Success, "no configure link");
            // The href is HTML-encoded (&amp; between the query parts), so it is decoded before
            // being requested.
            return session.Get(Rules + WebUtility.HtmlDecode(link.Groups[1].Value));
        }

        static string CreateForm(WebSession session, int issueTypeId)
        {
            var db = Database.Open();
            int projectId;
            // The create page needs the project id as well as the issue type id, so the project is
            // looked up from the issue type.
            try { projectId = new IssueType(issueTypeId, db).GetProjectOrTemplateId(); }
            finally { db.CloseConnection(); }
            var page = session.Get("Issue/IssueCreate.aspx?ProjectId=" + projectId + "&IssueTypeId=" + issueTypeId);
            // Fails early when the page isn't the issue form, so the later checks on the script
            // don't fail for a different reason.
            Assert.Contains("_ITA_Function_InitAllFields(", page.Html);
            return page.Html;
        }

        /// <summary>The body of a field's InitRules in the form script (the rules the field always has).</summary>
        static string InitRules(string form, int fieldId)
        {
            // The lazy match stops at the first closing brace, so it assumes the body of InitRules
            // holds no brace of its own.
            return Regex.Match(form, "objITAField_" + fieldId + "\\.InitRules=function\\(\\)\\{(.*?)\\}", RegexOptions.Singleline).Groups[1].Value;
        }

        /// <summary>
        /// Builds the script expression the form uses for a string constant, so it can be compared
        /// with the generated script text.
        /// </summary>
        static string Encoded(string value)
        {
            return "_ITA_Function_DecodeXmlString(\"" + Site.Encode(value) + "\")";
        }

        [Fact]
        public void RequiredRuleMarksTheFieldRequiredOnTheIssueForm()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            int priority = AddField(session, issueTypeId, "Priority");
            // Before any rule is set, the field has no Required call, so the later match is caused
            // by the rule.
            Assert.DoesNotContain("SetRequired", InitRules(CreateForm(session, issueTypeId), Priority));

            var list = SetActive(session, RuleList(session, priority), Required, true);
            // The grid posts back with the entry set to true, showing the server kept the tick.
            Assert.Contains(Required + "#" + RuleId(list, Required) + "|true", list.ValueOf(list.NameOf("checkBoxValue")));
            // IssueForm.js refuses to submit while a field so marked is empty.
            Assert.Contains("objITAField_6.SetRequired();", InitRules(CreateForm(session, issueTypeId), Priority));
        }

        [Fact]
        public void AllowedValuesRuleLimitsTheList()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            // ConfigureRule asserts that the configure link exists, and this line checks the
            // router's redirect target.
            var page = ConfigureRule(session, AddField(session, issueTypeId, "Priority"), AllowedValues);
            Assert.EndsWith("FieldRuleAllowedValues.aspx", page.Url.AbsolutePath);
            foreach (string value in new[] { "High", "Low" })
                page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtValue"), value } }, null, "btnAllowedValue");
            // Picks the delete link from the row of the value Low.
            string delete = WebUtility.HtmlDecode(Regex.Match(page.Html, ">Low</td>" + InRow + "href=[\"'](FieldRuleAllowedValuesDelete\\.aspx[^\"']*)", Options).Groups[1].Value);
            page = session.Get(Rules + delete);
            // The confirmation page names the value about to be deleted.
            Assert.Contains("Low", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("FieldRuleAllowedValues.aspx", page.Url.AbsolutePath);

            // After the deletion the page is back on FieldRuleAllowedValues.aspx, and its query
            // holds the rule id used by the form script and the AJAX call.
            int ruleId = int.Parse(Regex.Match(page.Url.Query, "RuleId=(\\d+)").Groups[1].Value);
            Assert.Contains("objITAField_6.SetAllowedValueRuleId(" + ruleId + ",false);", InitRules(CreateForm(session, issueTypeId), Priority));
            // Makes the same AJAX request the form makes to fill the list.
            var reply = session.PostFields("UserControls/AjaxFunctions.aspx", new Dictionary<string, string> {
                { "ITA_AjaxMethod", "GetAllowedValues" }, { "RuleId", ruleId.ToString() } });
            // Each Value element holds Base64 text, decoded here as UTF-8. Only High should be
            // left after Low was deleted.
            var values = Regex.Matches(reply.Html, "<Value>([^<]*)</Value>").Cast<Match>()
                .Select(m => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value))).ToArray();
            Assert.Equal(new[] { "High" }, values);
        }

        [Fact]
        public void DefaultRuleFillsANewIssue()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            var page = ConfigureRule(session, AddField(session, issueTypeId, "Estimated Work"), Default);
            Assert.EndsWith("FieldRuleDefault.aspx", page.Url.AbsolutePath);
            // DefaultFrom=radValue chooses a fixed value over the other sources the page offers,
            // and 8 is the value given.
            page = session.Submit(page, new Dictionary<string, string> { { "DefaultFrom", "radValue" }, { page.NameOf("txtValue"), "8" } }, null, "btnSave");
            // A save that succeeds returns to the rule list, while a refused one stays on the rule
            // page, as the copy test shows.
            Assert.EndsWith("FieldRuleList.aspx", page.Url.AbsolutePath);

            // The form fills the empty field with the value when a new issue opens.
            Assert.Contains("objITAField_23.SetDefaultValue(" + Encoded("8") + ");", InitRules(CreateForm(session, issueTypeId), EstimatedWork));
        }

        [Fact]
        public void CopyRuleCopiesAnotherField()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            var page = ConfigureRule(session, AddField(session, issueTypeId, "Reason"), Copy);
            Assert.EndsWith("FieldRuleCopy.aspx", page.Url.AbsolutePath);
            // radField with ddlField 3 makes the value come from the issue type field.
            page = session.Submit(page, new Dictionary<string, string> {
                { "CopyFrom", "radField" }, { page.NameOf("ddlField"), IssueType.ToString() } }, null, "btnSave");
            Assert.EndsWith("FieldRuleList.aspx", page.Url.AbsolutePath);

            string form = CreateForm(session, issueTypeId);
            Assert.Contains("objITAField_25.SetValueFromField(objITAField_3);", InitRules(form, Reason));
            // The value copied is the one the data island gives the issue type field.
            Assert.Matches("<Field id=\"3\">\\s*<FieldName>[^<]*</FieldName>\\s*<DataType>1</DataType>\\s*<DigitNumber>0</DigitNumber>\\s*<Value>" + Site.Encode("Bug"), form);
        }

        [Fact]
        public void WhenRuleAppliesOnlyWhenItsConditionHolds()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            // Priority is put on the issue type as well, since it is the field that the condition
            // tests.
            AddField(session, issueTypeId, "Priority");
            var page = ConfigureRule(session, AddField(session, issueTypeId, "Actual Work"), When);
            Assert.EndsWith("FieldRuleWhenOrWhenNot.aspx", page.Url.AbsolutePath);
            // btnAdd opens the page for adding a condition.
            page = session.Submit(page, null, null, "btnAdd");
            Assert.EndsWith("FieldRuleWhenOrWhennotAdd.aspx", page.Url.AbsolutePath);
            page = session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("ddlField"), Priority.ToString() }, { page.NameOf("txtValue"), "High" } }, null, "btnSave");
            // The saved condition is listed in field=value form.
            Assert.Contains("Priority=High", page.Html);
            string configure = WebUtility.HtmlDecode(Regex.Match(page.Html, "href=[\"'](FieldRuleWhenOrWhennotConfigure\\.aspx[^\"']*)", Options).Groups[1].Value);
            // The configure link opens a rule grid for this condition. Required is ticked there,
            // so it applies only while the condition holds.
            page = SetActive(session, session.Get(Rules + configure), Required, true);
            Assert.Contains("When Priority = &quot;High&quot;", page.Html);

            string form = CreateForm(session, issueTypeId);
            // Required doesn't enter InitRules, because it must not apply while the condition is
            // false.
            Assert.DoesNotContain("SetRequired", InitRules(form, ActualWork));
            // Line ends are normalized to \n so the expected text matches whatever line endings
            // the server writes.
            Assert.Contains("objITAField_24.OnWhen=function(){\nif(objITAField_6.IsEqual(" + Encoded("High") + ")){objITAField_24.SetRequired();}}", form.Replace("\r\n", "\n"));
            // Field 24 is registered as an OnChange listener of Priority, so its condition is
            // tested again whenever Priority changes.
            Assert.Contains("objITAField_6.AddEventListener(\"OnChange\",objITAField_24);", form);
        }

        [Fact]
        public void FieldRemovedFromAnIssueTypeLeavesTheForm()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            int reason = AddField(session, issueTypeId, "Reason");
            // The data island lists the field before it is removed, so its absence later shows the
            // removal.
            Assert.Contains("<Field id=\"25\">", CreateForm(session, issueTypeId));

            var page = session.Get(Rules + "FieldRemove.aspx?FieldConfigurationId=" + reason + "&IsFromIssueType=1");
            Assert.Contains("Remove the field \"Reason\"", page.Html);
            page = session.Submit(page, null, null, "btnYes");
            Assert.EndsWith("FieldListInIssueType.aspx", page.Url.AbsolutePath);
            // 0 means no row in the list carries a configuration link for Reason any more.
            Assert.Equal(0, FieldConfigurationIn(page, "Reason"));
            // Reason is offered again in the list of fields that can be added.
            Assert.Matches("<option[^>]*>Reason</option>", page.Html);
            Assert.DoesNotContain("<Field id=\"25\">", CreateForm(session, issueTypeId));
        }

        [Fact]
        public void RuleSwitchedOffNoLongerActs()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            int priority = AddField(session, issueTypeId, "Priority");
            var list = SetActive(session, RuleList(session, priority), Required, true);
            int ruleId = RuleId(list, Required);

            // SetActive posts the same grid again, with the entry switched off.
            list = SetActive(session, list, Required, false);
            Assert.Contains(Required + "#" + ruleId + "|false", list.ValueOf(list.NameOf("checkBoxValue")));
            Assert.DoesNotContain("SetRequired", InitRules(CreateForm(session, issueTypeId), Priority));
            var db = Database.Open();
            // Reads the stored rule to check that switching it off was saved, as well as shown in
            // the grid.
            try { Assert.False(new Rule(ruleId, db).GetIsActive()); }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void RequiredAndEmptyCannotBothBeActive()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            int priority = AddField(session, issueTypeId, "Priority");
            var list = SetActive(session, RuleList(session, priority), Required, true);
            // Ticking Empty while Required is on is refused.
            list = SetActive(session, list, Empty, true);
            Assert.Contains("rule \"Empty\" is incompatible with rule \"Required\"", list.Html);
            // The Empty entry comes back unticked, and its id is still 0.
            Assert.Contains(Empty + "#0|false", list.ValueOf(list.NameOf("checkBoxValue")));
        }

        [Fact]
        public void CopyFromNoFieldIsRefused()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            var page = ConfigureRule(session, AddField(session, issueTypeId, "Reason"), Copy);
            // Field value 0 picks no field, so the rule page refuses the save and stays where it
            // is.
            page = session.Submit(page, new Dictionary<string, string> { { "CopyFrom", "radField" }, { page.NameOf("ddlField"), "0" } }, null, "btnSave");
            Assert.EndsWith("FieldRuleCopy.aspx", page.Url.AbsolutePath);
            Assert.Contains("Error configuring rule \"Copy\": the field cannot be null", page.Html);
        }

        [Fact]
        public void AllowedValueMustSuitTheFieldsType()
        {
            int issueTypeId = NewIssueType();
            var session = Site.Admin();
            var page = ConfigureRule(session, AddField(session, issueTypeId, "Estimated Work"), AllowedValues);
            // Estimated Work holds a double, so the text "many" is refused.
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtValue"), "many" } }, null, "btnAllowedValue");
            Assert.Contains("please enter a double number", page.Html);
            // The refused value isn't shown as a row of the allowed values.
            Assert.DoesNotMatch("(?i)>many</td>", page.Html);
        }

        [Fact]
        public void RouterSendsAMissingRuleToTheErrorPage()
        {
            // 987654 is used as an id expected to match no rule.
            var page = Site.Admin().Get(Rules + "FieldRuleRouter.aspx?RuleId=987654");
            Assert.EndsWith("Error.aspx", page.Url.AbsolutePath);
        }
    }
}
