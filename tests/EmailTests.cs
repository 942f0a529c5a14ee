/*
 * Drives the site's SMTP settings, notification and forgotten-password pages through WebSession,
 * posting each form back with chosen values and an event target, and checks both the returned HTML
 * and the mail the site sends. The mail lands in one netDumbster server, built on first use of
 * mailServer and shared by every test; WaitForMail polls everything it has received and matches by
 * recipient and subject, which is why each address and name carries a Unique suffix. Projects,
 * issues, notifications and the administrator's address are set up directly through the
 * data-access classes, each with its own connection closed in finally. Tests that wait for the
 * site's notifications or reset mail save the SMTP settings first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace ITA.Tests
{
    /// <summary>SMTP settings and test mail, notifications and their delivery, forgotten password.
    /// The mail goes to an SMTP server on loopback started here (port from
    /// ITA_SMTP_PORT, or a free one); it stays up for the rest of the run, so the site's mail thread,
    /// which keeps the settings saved here, goes on delivering without failing while other tests run.</summary>
    public class EmailTests
    {
        /// <summary>
        /// Built once, on the first read of Value; ITA_SMTP_PORT is parsed with int.Parse, so a
        /// non-numeric value throws there. Every other use reads the port back from
        /// Configuration.Port rather than from the variable.
        /// </summary>
        static readonly Lazy<SimpleSmtpServer> mailServer = new Lazy<SimpleSmtpServer>(() =>
        {
            var port = Environment.GetEnvironmentVariable("ITA_SMTP_PORT");
            var configuration = Configuration.Configure().WithAddress(System.Net.IPAddress.Loopback);
            return (port == null ? configuration.WithRandomPort() : configuration.WithPort(int.Parse(port))).Build();
        });

        static string Unique(string prefix)
        {
            // Eight hex digits of a new Guid, so Unique("smtp") gives something like smtp3f2a9c1b,
            // keeping recipients and names apart across tests and runs that share one mail server
            // and database.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>Saves the SMTP settings on SmtpServer.aspx: the loopback server, sending every minute.</summary>
        static WebPage SaveSmtpSettings(WebSession session)
        {
            // The page is fetched first so that Submit posts back that form; fields are named
            // through page.NameOf, and the Every Minute interval is what the 150 s wait in the
            // notification test counts on.
            var page = session.Get("SystemSettingManage/SmtpServer.aspx");
            return session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("txtServerName"), "127.0.0.1" }, { page.NameOf("txtServerPort"), mailServer.Value.Configuration.Port.ToString() },
                { page.NameOf("txtReturnAddress"), "ita@example.com" }, { page.NameOf("txtSenderName"), "ITA" },
                { page.NameOf("txtConnectionTimeOut"), "10" }, { page.NameOf("ddlServerInternal"), "Every Minute" },
                { page.NameOf("txtMaxFailTimes"), "5" } }, eventTarget: "btnSave");
        }

        /// <summary>Waits for a mail to <paramref name="to"/> whose subject contains <paramref name="subject"/>.
        /// The site is asked for a page now and then: its mail thread runs while the application runs.</summary>
        static MimeMessage WaitForMail(string to, string subject, int seconds)
        {
            var site = new WebSession();
            // Two polls per second: 30 seconds gives 60 passes, with the 500 ms sleep run after
            // each pass in the loop's increment.
            for (int i = 0; i < seconds * 2; i++, Thread.Sleep(500))
            {
                // On passes 19, 39, 59 and so on, about every 10 s, a separate anonymous session
                // requests Login.aspx.
                if (i % 20 == 19) site.Get("Login.aspx");
                // Each pass rescans every message received since the server started, including
                // other tests' mail, so only the recipient and subject tell them apart.
                foreach (var received in mailServer.Value.ReceivedEmail)
                {
                    var mail = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(received.Data)));
                    if (mail.To.Mailboxes.Any(m => m.Address == to) && mail.Subject.Contains(subject))
                        return mail;
                }
            }
            // Reaching the end fails the test with a message naming the recipient, subject and
            // wait.
            throw new Xunit.Sdk.XunitException("no mail to " + to + " about \"" + subject + "\" within " + seconds + " s");
        }

        [Fact]
        public void SmtpSettingsAreSavedAndTheTestMailArrives()
        {
            var session = Site.Admin();
            var saved = SaveSmtpSettings(session);
            // A valid save redirects to Information.aspx with the confirmation text.
            Assert.EndsWith("Information.aspx", saved.Url.AbsolutePath);
            Assert.Contains("you have modified SMTP mail server", saved.Html);

            // Reloading the page shows the stored port and the chosen interval as selected.
            var page = session.Get("SystemSettingManage/SmtpServer.aspx");
            Assert.Equal(mailServer.Value.Configuration.Port.ToString(), page.ValueOf(page.NameOf("txtServerPort")));
            Assert.Contains("<option selected=\"selected\" value=\"Every Minute\">", page.Html);
            string to = Unique("smtp") + "@example.com";
            // Only the recipient is set in this post; btnSend sends the test mail with the
            // settings the form holds.
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtrecipientEmailAddress"), to } }, eventTarget: "btnSend");
            Assert.Contains("Email has been sent, please check it!", page.Html);
            var mail = WaitForMail(to, "Mail Server Testing", 30);
            // The sender is the return address saved above.
            Assert.Equal("ita@example.com", mail.From.Mailboxes.Single().Address);
            Assert.Contains("configured successfully", mail.TextBody);
        }

        [Fact]
        public void TestMailWithoutAReturnAddressIsSentFromTheRecipient()
        {
            var session = Site.Admin();
            var page = session.Get("SystemSettingManage/SmtpServer.aspx");
            string to = Unique("noreturn") + "@example.com";
            // Settings are posted straight to btnSend, without a save and with an empty return
            // address.
            page = session.Submit(page, new Dictionary<string, string> {
                { page.NameOf("txtServerName"), "127.0.0.1" }, { page.NameOf("txtServerPort"), mailServer.Value.Configuration.Port.ToString() },
                { page.NameOf("txtReturnAddress"), "" }, { page.NameOf("txtSenderName"), "ITA" }, { page.NameOf("txtConnectionTimeOut"), "10" },
                { page.NameOf("txtMaxFailTimes"), "5" }, { page.NameOf("txtrecipientEmailAddress"), to } }, eventTarget: "btnSend");
            Assert.Contains("Email has been sent, please check it!", page.Html);
            // With no return address the mail's From is the recipient itself.
            Assert.Equal(to, WaitForMail(to, "Mail Server Testing", 30).From.Mailboxes.Single().Address);
        }

        [Fact]
        public void SmtpSettingsWithABadPortAreRefused()
        {
            var session = Site.Admin();
            var page = session.Get("SystemSettingManage/SmtpServer.aspx");
            page = session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtServerPort"), "abc" } }, eventTarget: "btnSave");
            // A non-numeric port keeps the post on SmtpServer.aspx with the range error, instead
            // of the redirect a valid save gets.
            Assert.EndsWith("SmtpServer.aspx", page.Url.AbsolutePath);
            Assert.Contains("Error: SMTP server port number should be an integer between 1 and 65535", page.Html);
        }

        /// <summary>A project from template 1 and its first issue type: (project id, issue type id).</summary>
        static Tuple<int, int> NewProject()
        {
            var db = Database.Open();
            try
            {
                // Copies template 1 under a unique name; the tuple pairs the new project id with
                // the id of the project's first issue type, and the finally block closes the
                // connection after that value is computed.
                int projectId = new Projects(db).CopyFromProjectTemplate(1, Unique("Mail project "), "", 1);
                return Tuple.Create(projectId, new Project(projectId, db).GetIssueTypes().GetAllIssueTypes().Get(0).GetIssueTypeId());
            }
            finally { db.CloseConnection(); }
        }

        /// <summary>Adds a custom event on NotificationAdd.aspx: mail when the title becomes <paramref name="title"/>; returns the list page.</summary>
        static WebPage AddTitleEvent(WebSession session, string query, string name, string title)
        {
            var page = session.Get("ProjectManage/NotificationManage/NotificationList.aspx?" + query);
            page = session.Submit(page, eventTarget: "btnAdd");
            Assert.EndsWith("NotificationAdd.aspx", page.Url.AbsolutePath);
            // Choosing the field is its own postback, with ddlField as event target, before name
            // and value are posted; the edit test shows the page then offering values for the
            // chosen field.
            page = session.Submit(page, new Dictionary<string, string> { { "ddlField", FieldConstant.Issue_Title.ToString() } }, eventTarget: "ddlField");
            return session.Submit(page, new Dictionary<string, string> { { "txtName", name }, { "txtValue", title } }, eventTarget: "btnSave");
        }

        /// <summary>The id of the notification named <paramref name="name"/>, from the list's receiver link.</summary>
        static string NotificationId(WebPage list, string name)
        {
            // The name is escaped so it matches literally; Singleline lets .*? cross line breaks,
            // and being lazy it takes the first receiver link after the name. A miss fails with
            // the page's HTML as the message.
            var m = Regex.Match(list.Html, Regex.Escape(name) + ".*?NotificationReceiverManage\\.aspx\\?NotificationId=(\\d+)", RegexOptions.Singleline);
            Assert.True(m.Success, list.Html);
            return m.Groups[1].Value;
        }

        [Fact]
        public void NotifiedAdministratorReceivesTheChangeOfAnIssue()
        {
            var session = Site.Admin();
            SaveSmtpSettings(session);
            var p = NewProject();
            // The same query string selects project and issue type on every notification page used
            // below.
            string query = "IssueTypeId=" + p.Item2 + "&IsTemplate=False&ProjectOrTemplateId=" + p.Item1;
            string name = Unique("Retitled "), before = Unique("Before "), after = Unique("After ");
            long issueId;
            var db = Database.Open();
            try
            {
                // The issue is added straight through Issues with state Active and title before,
                // so the later edit changes the title from before to after.
                issueId = new Issues(db).AddIssue(1, p.Item1, p.Item2, false, 0, "", false, "", new long[0],
                    new[] { FieldConstant.Issue_State, FieldConstant.Issue_Title }, new object[] { "Active", before });
            }
            finally { db.CloseConnection(); }

            var list = AddTitleEvent(session, query, name, after);
            Assert.EndsWith("NotificationList.aspx", list.Url.AbsolutePath);
            Assert.Contains(name, list.Html);
            var receivers = session.Get("ProjectManage/NotificationManage/NotificationReceiverManage.aspx?NotificationId=" + NotificationId(list, name) + "&" + query);
            // Group 1 is the value of the Administrators option; with no such option it is empty,
            // and the assertion below fails.
            string administrators = Regex.Match(receivers.Html, "<option value=\"(\\d+)\">Administrators</option>").Groups[1].Value;
            receivers = session.Submit(receivers, new Dictionary<string, string> { { "ddlGroups", administrators } }, eventTarget: "btnAdd");
            Assert.Contains("Administrators(Group)", receivers.Html);

            // The administrator (a member of Administrators) gets the mail at the address of his profile.
            string address = Unique("admin") + "@example.com";
            db = Database.Open();
            // admin is created before the update, and its GetEmail is what the finally block
            // writes back; the other profile fields are passed through from it.
            var admin = new User(1, db);
            try { new UserAccess(db).Update(1, "Admin", address, admin.GetAddress(), admin.GetTelephone(), admin.GetCellphone(), admin.GetDescription(), true); }
            finally { db.CloseConnection(); }
            try
            {
                // Sets only the title field, to after, with date formats, time zone 0 and IssueRev
                // 1 in GlobalInfo; every value goes through Site.Encode.
                string xml = "<ITARoot><GlobalInfo><DateFormat>" + Site.Encode("M/d/yyyy") + "</DateFormat><DateTimeFormat>" + Site.Encode("M/d/yyyy HH:mm:ss")
                    + "</DateTimeFormat><TimeZone>" + Site.Encode("0") + "</TimeZone><IssueRev>" + Site.Encode("1") + "</IssueRev></GlobalInfo><Fields><Field id=\""
                    + FieldConstant.Issue_Title + "\"><DataType>1</DataType><Value>" + Site.Encode(after) + "</Value></Field></Fields><SysControls /></ITARoot>";
                var edited = session.PostFields("UserControls/AjaxFunctions.aspx", new Dictionary<string, string> {
                    { "ITA_AjaxMethod", "EditIssue" }, { "IssueId", issueId.ToString() }, { "Xml", xml } });
                Assert.Contains("<ErrorType>0</ErrorType>", edited.Html);

                // 150 s spans more than two cycles of the every-minute sending saved by
                // SaveSmtpSettings.
                var mail = WaitForMail(address, name, 150);
                Assert.Contains(name + ": ", mail.Subject);
                // before and after go into the pattern unescaped; Unique makes them letters, a
                // space and hex digits, so they match literally. The row must show Title, then the
                // old title, then the new one.
                Assert.Matches("Title</td><td[^>]*>" + before + "</td><td[^>]*>" + after + "</td>", mail.HtmlBody);
            }
            finally
            {
                // Restored in finally so that a failed wait does not leave the administrator at
                // the test address for later tests.
                db = Database.Open();
                try { new UserAccess(db).Update(1, "Admin", admin.GetEmail(), admin.GetAddress(), admin.GetTelephone(), admin.GetCellphone(), admin.GetDescription(), true); }
                finally { db.CloseConnection(); }
            }
        }

        /// <summary>
        /// Folder of the notification pages, relative to the site.
        /// </summary>
        const string Manage = "ProjectManage/NotificationManage/";

        /// <summary>A custom event on the issue type, put in the database: (query of the notification pages, notification id).</summary>
        static Tuple<string, int> NewEvent(string name)
        {
            var p = NewProject();
            var db = Database.Open();
            try
            {
                // The event is created directly as a custom title event with value x, which
                // EventIsEditedAndDeleted expects to find; the returned query string has the same
                // form as the one the notification test builds.
                int id = new Notifications(p.Item2, db).AddNotification(name, EnumEventType.enumCustomEvent, FieldConstant.Issue_Title, "x", EnumEmailBodyFormat.HTML, false);
                return Tuple.Create("IssueTypeId=" + p.Item2 + "&IsTemplate=False&ProjectOrTemplateId=" + p.Item1, id);
            }
            finally { db.CloseConnection(); }
        }

        [Fact]
        public void ReceiversAreAddedAndRemoved()
        {
            string userName = Unique("receiver"), address = Unique("free") + "@example.com";
            var e = NewEvent(Unique("Receivers "));
            int userId = Site.AddUserBehindLicenceCheck(userName, "pw");
            var db = Database.Open();
            try
            {
                // The lists offer the members of the project.
                var rights = new EnumProjectPermissionTypeArray();
                rights.Add(EnumProjectPermissionType.enumViewIssues);
                // The issue type id is taken back out of the query string to find its project,
                // which gets the view-issues right for the new user.
                new ProjectPermissions(new IssueType(int.Parse(Regex.Match(e.Item1, "IssueTypeId=(\\d+)").Groups[1].Value), db).GetProjectOrTemplateId(), db).AddProjectPermissionToUser(userId, rights);
            }
            finally { db.CloseConnection(); }

            var session = Site.Admin();
            string manage = Manage + "NotificationReceiverManage.aspx?NotificationId=" + e.Item2 + "&" + e.Item1;
            var page = session.Get(manage);
            string administrators = Regex.Match(page.Html, "<option value=\"(\\d+)\">Administrators</option>").Groups[1].Value;
            // Before adding, the new user is offered in the user list by id and name.
            Assert.Contains("<option value=\"" + userId + "\">" + userName + "</option>", page.Html);
            // One btnAdd adds a user, a group and the creator role together.
            page = session.Submit(page, new Dictionary<string, string> { { "ddlUsers", userId.ToString() }, { "ddlGroups", administrators }, { "ckCreator", "on" } }, eventTarget: "btnAdd");
            Assert.EndsWith("NotificationReceiverManage.aspx", page.Url.AbsolutePath);
            Assert.Contains(userName + "(User)", page.Html);
            Assert.Contains("Administrators(Group)", page.Html);
            Assert.Contains("Creator(Role)", page.Html);
            // An added user is no longer offered.
            Assert.DoesNotContain("<option value=\"" + userId + "\">", page.Html);

            // The free address is added on the page that adds receivers to the chosen events.
            var add = session.Get(Manage + "NotificationReceiverAdd.aspx?NotificationId=" + e.Item2 + "&" + e.Item1);
            // Saving on the add page returns to the list, which shows the address.
            var list = session.Submit(add, new Dictionary<string, string> { { "txtEmailAddress", address } }, eventTarget: "btnSave");
            Assert.EndsWith("NotificationList.aspx", list.Url.AbsolutePath);
            Assert.Contains(address, list.Html);

            page = session.Get(manage);
            // Delete links are single-quoted hrefs, resolved against the page's URL; four are
            // expected, one each for the user, group, role and address.
            var deletes = Regex.Matches(page.Html, "href='(NotificationReceiverDelete\\.aspx\\?[^']*)'").Cast<Match>().Select(m => new Uri(page.Url, m.Groups[1].Value)).ToList();
            Assert.Equal(4, deletes.Count);
            foreach (var delete in deletes)
                session.Submit(session.Get(delete.ToString()), eventTarget: "btnYes");
            page = session.Get(manage);
            foreach (var receiver in new[] { userName + "(User)", "Administrators(Group)", "Creator(Role)", address })
                Assert.DoesNotContain(receiver, page.Html);
        }

        [Fact]
        public void ReceiverWithABadAddressIsRefused()
        {
            var e = NewEvent(Unique("Bad address "));
            var session = Site.Admin();
            var page = session.Get(Manage + "NotificationReceiverManage.aspx?NotificationId=" + e.Item2 + "&" + e.Item1);
            // An address without the right form is refused on the manage page and never reaches
            // the list.
            page = session.Submit(page, new Dictionary<string, string> { { "txtEmailAddress", "not an address" } }, eventTarget: "btnAdd");
            Assert.Contains("Error adding receiver: invalid Email format", page.Html);
            Assert.DoesNotContain("not an address", session.Get(Manage + "NotificationList.aspx?" + e.Item1).Html);
        }

        [Fact]
        public void EventIsEditedAndDeleted()
        {
            string name = Unique("Edited "), value = Unique("Value ");
            var e = NewEvent(Unique("Edit me "));
            var session = Site.Admin();
            string edit = Manage + "NotificationEdit.aspx?NotificationId=" + e.Item2 + "&" + e.Item1;
            var page = session.Get(edit);
            Assert.Equal("x", page.ValueOf("txtValue"));
            // Switching the field to state posts back and fills the value choices, among them
            // Active.
            page = session.Submit(page, new Dictionary<string, string> { { "ddlField", FieldConstant.Issue_State.ToString() } }, eventTarget: "ddlField");
            Assert.Contains("<option value=\"Active\">Active</option>", page.Html);
            var list = session.Submit(page, new Dictionary<string, string> { { "txtName", name }, { "txtValue", value } }, eventTarget: "btnSave");
            Assert.Contains(name, list.Html);
            page = session.Get(edit);
            Assert.Equal(value, page.ValueOf("txtValue"));
            // The reload shows the saved value and the state field selected, so both were stored.
            Assert.Contains("<option selected=\"selected\" value=\"" + FieldConstant.Issue_State + "\">", page.Html);

            page = session.Get(Manage + "NotificationDelete.aspx?NotificationId=" + e.Item2 + "&" + e.Item1);
            // btnYes confirms and returns to the list, which no longer names the event.
            list = session.Submit(page, eventTarget: "btnYes");
            Assert.EndsWith("NotificationList.aspx", list.Url.AbsolutePath);
            Assert.DoesNotContain(name, list.Html);
        }

        [Fact]
        public void ForgottenPasswordIsResetThroughTheMailedLink()
        {
            string name = Unique("forgetful");
            // The user is created with oldPass1; the test then expects the reset mail at the user
            // name plus @example.com.
            Site.AddUserBehindLicenceCheck(name, "oldPass1");
            // The reset mail needs the saved SMTP settings.
            SaveSmtpSettings(Site.Admin());

            var session = new WebSession();
            var page = session.Get("UserManage/UserForgotPassword.aspx");
            page = session.Submit(page, new Dictionary<string, string> { { "txtUserName", name } }, eventTarget: "btnSave");
            Assert.Contains("An Email has been sent to the Email address associated with the given user name", page.Html);
            var mail = WaitForMail(name + "@example.com", "Please reset your password", 30);
            // The reset link is the single-quoted href to UserSetPassword.aspx in the HTML body;
            // it must be an absolute URL under WebSession.SiteUrl.
            string link = Regex.Match(mail.HtmlBody, "href='([^']*UserSetPassword\\.aspx\\?code=[^']*)'").Groups[1].Value;
            Assert.StartsWith(WebSession.SiteUrl + "/UserManage/UserSetPassword.aspx?code=", link);

            page = session.Get(link);
            page = session.Submit(page, new Dictionary<string, string> { { "txtNewPassword", "newPass2" }, { "txtRetypepassword", "newPass2" } }, eventTarget: "btnSave");
            Assert.Contains("Success: your password has been changed.", page.Html);
            // The link is spent.
            Assert.Contains("Error: ", session.Get(link).Html);

            // The new password passes; a user who is not the administrator then meets the licence check.
            page = new WebSession().Login(name, "newPass2");
            // Case-insensitive "licen" matches both licence and license.
            Assert.Contains("licen", page.Html, StringComparison.OrdinalIgnoreCase);
            page = new WebSession().Login(name, "oldPass1");
            Assert.Contains("invalid user name or password", page.Html);
        }

        [Fact]
        public void UnknownUserNameOnTheForgottenPasswordPageShowsTheError()
        {
            var session = new WebSession();
            var page = session.Get("UserManage/UserForgotPassword.aspx");
            page = session.Submit(page, new Dictionary<string, string> { { "txtUserName", Unique("nobody") } }, eventTarget: "btnSave");
            // The whole span is compared, inline style included, so any change to the label's
            // markup breaks this check.
            Assert.Contains("<span id=\"lblUserErrorMessage\" style=\"color:Red;\">Error: user cannot be found.</span>", page.Html);
        }
    }
}
