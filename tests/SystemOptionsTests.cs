/*
 * Tests the system options page and the licence pages through an admin session, checking each
 * result in the returned HTML and, where it matters, in the database. Save turns short control ids
 * into the page's form names and posts with btnSave as the event target. A test that changes
 * stored options reads them first and writes them back in finally. Data created here carries
 * GUID-based names, so separate runs do not collide.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>System options and the licence list.</summary>
    public class SystemOptionsTests
    {
        const string Options = "SystemSettingManage/SystemOptions.aspx";

        static WebPage Save(WebSession session, WebPage page, IDictionary<string, string> values)
        {
            var fields = new Dictionary<string, string>();
            // Keys are control ids; NameOf turns each one into the name the page uses, or keeps
            // the id when none matches.
            foreach (var pair in values) fields[page.NameOf(pair.Key)] = pair.Value;
            // Using btnSave as the event target imitates the button's script postback.
            return session.Submit(page, fields, eventTarget: "btnSave");
        }

        [Fact]
        public void ChangedOptionsAreSavedAndDatesShowInTheNewFormat()
        {
            var session = Site.Admin();
            long issueId;
            var db = Database.Open();
            GeneralConfiguration before;
            try
            {
                // The current configuration is captured before any change so the finally block can
                // restore it.
                before = new GeneralConfiguration(db);
                // A new project with a unique name, holding one issue, so there is an issue page
                // with a date to check against the new format.
                int projectId = new Projects(db).CopyFromProjectTemplate(1, "Options " + Guid.NewGuid().ToString("N"), "", 1);
                IssueType issueType = new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0);
                issueId = new Issues(db).AddIssue(1, projectId, issueType.GetIssueTypeId(), false, 0, "", false, "", new long[0],
                    new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", "Dated issue" });
            }
            finally { db.CloseConnection(); }
            try
            {
                // Five options in one save. The time zone value 5.5 is the offset of five and a
                // half hours that the date check below adds.
                var page = Save(session, session.Get(Options), new Dictionary<string, string> {
                    { "txtAttachmentMaxSize", "1024" }, { "ddlTimeZone", "5.5" }, { "ddlDateFormat", "yyyy-MM-dd" },
                    { "ddlTimeFormat", "hh:mm:ss tt" }, { "txtTimeout", "45" } });
                // Success is reported on a separate information page reached by redirect.
                Assert.EndsWith("Information.aspx", page.Url.AbsolutePath);
                Assert.Contains("Success : you have modified system general configuration!", page.Html);

                // Reloading the page makes the values come from storage, not from the form that
                // was posted.
                page = session.Get(Options);
                Assert.Equal("1024", page.FormFields()[page.NameOf("txtAttachmentMaxSize")]);
                Assert.Equal("5.5", page.FormFields()[page.NameOf("ddlTimeZone")]);
                Assert.Equal("yyyy-MM-dd", page.FormFields()[page.NameOf("ddlDateFormat")]);
                Assert.Equal("hh:mm:ss tt", page.FormFields()[page.NameOf("ddlTimeFormat")]);
                Assert.Equal("45", page.FormFields()[page.NameOf("txtTimeout")]);

                // Today's date in UTC+5:30, in the new date format; for example, 20:00 UTC is
                // already 01:30 on the next day there.
                string today = DateTime.UtcNow.AddHours(5.5).ToString("yyyy-MM-dd");
                // The issue page must show the new date format followed by a 12-hour time with AM
                // or PM.
                Assert.Matches(today + " \\d\\d:\\d\\d:\\d\\d [AP]M", session.Get("Issue/IssueInfo.aspx?IssueId=" + issueId).Html);
            }
            finally
            {
                // Puts the captured options back even when an assertion failed, on a new
                // connection because the first one was closed.
                db = Database.Open();
                try
                {
                    new GeneralConfiguration(db).SetGeneralConfigurationInfo(before.GetAttachmentMaxSize(), before.GetTimeZone(),
                        before.GetDateFormat(), before.GetTimeFormat(), before.GetTimeout());
                }
                finally { db.CloseConnection(); }
            }
        }

        [Fact]
        public void InvalidAttachmentSizeIsRefused()
        {
            var session = Site.Admin();
            // A size that is not a number must be refused, and the reply stays on the options
            // page.
            var page = Save(session, session.Get(Options), new Dictionary<string, string> { { "txtAttachmentMaxSize", "big" } });
            Assert.EndsWith("SystemOptions.aspx", page.Url.AbsolutePath);
            // The apostrophe appears in the HTML as &#39;.
            Assert.Contains("Error: attachment&#39;s max size should be an integer between 0 and 2147483647", page.Html);
        }

        [Fact]
        public void AddedSerialIsRefusedByTheLicenceLibrary()
        {
            var session = Site.Admin();
            var page = session.Get("SystemSettingManage/LicenseList.aspx");
            // A random tail of 12 hex digits keeps the serial unique.
            string serial = "SERIAL-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The field name is resolved here with NameOf, because Submit does not map ids to
            // names.
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtSerialNumber"), serial } }, eventTarget: "btnLicenseAdd");
            Assert.Contains("Error adding license: invalid serial number.", page.Html);
            var db = Database.Open();
            // No row may be stored for the refused serial.
            try { Assert.Null(new LicenseAccess(db).SelectBySerialNumber(serial)); }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void LicenceRowIsDeleted()
        {
            string serial = "ROW-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            int licenseId;
            var db = Database.Open();
            try
            {
                // The row is written straight to the database in a committed transaction, without
                // going through the add page.
                db.BeginTransaction(IsolationLevel.Serializable);
                licenseId = new LicenseAccess(db).Insert(serial);
                db.CommitTransaction();
            }
            finally { db.CloseConnection(); }

            var session = Site.Admin();
            // The list page does not show this serial even though its row exists.
            Assert.DoesNotContain(serial, session.Get("SystemSettingManage/LicenseList.aspx").Html);
            var page = session.Get("SystemSettingManage/LicenseDelete.aspx?LicenseId=" + licenseId);
            Assert.Contains("Delete the serial number \"" + serial + "\"?", page.Html);
            // Posting the confirm page with btnYes as the event target carries out the delete.
            page = session.Submit(page, eventTarget: "btnYes");
            Assert.EndsWith("LicenseList.aspx", page.Url.AbsolutePath);

            db = Database.Open();
            // The row must be gone from storage, not only from the page.
            try { Assert.Null(new LicenseAccess(db).SelectById(licenseId)); }
            finally { db.CloseConnection(); }
        }
    }
}
