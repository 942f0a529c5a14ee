/*
 * Checks the hosted site over HTTP and reads or seeds the hosted database directly. The tests
 * cover organisation isolation, refusal of unknown and inactive organisations, account lockout and
 * the forgotten-password validation code. Open builds a SQL Server provider for any connection
 * string. OpenOrganization asks the hosted database for an organisation's server and opens that
 * organisation's own database. LogIn posts the login form as the Admin user. The lockout test
 * changes the hosted LockTime and puts the old value back in a finally block.
 */
using System;
using System.Collections.Generic;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Hosted mode (the login page's organisation box and lockout, the forgotten-password validation code) on the site that
    /// scripts/test starts with ITA_HOSTED=1 at ITA_HOSTED_URL: organisations 1 and 2 (org1@example.com,
    /// org2@example.com) in the hosted database at ITA_HOSTED_CONNECTION, each with its own database.</summary>
    public class HostedTests
    {
        /// <summary>
        /// Used when ITA_HOSTED_URL is unset; every page path below is appended to it.
        /// </summary>
        static readonly string Url = Environment.GetEnvironmentVariable("ITA_HOSTED_URL") ?? "http://127.0.0.1:18081/ITA";
        static readonly string HostedConnection = Environment.GetEnvironmentVariable("ITA_HOSTED_CONNECTION")
            ?? "Data Source=127.0.0.1,24331;Initial Catalog=ITAHosted;User ID=sa;Password=sa";

        /// <summary>
        /// The caller owns the returned provider and must call CloseConnection on it.
        /// </summary>
        static DbProvider Open(string connection)
        {
            var config = new DbConfig();
            config.dbType.Value = "SQL Server";
            config.dbConnectionString.Value = connection;
            return new DbProvider(config);
        }

        /// <summary>An organisation's own database, where the login page finds it: ITA + id on its DBServerIP.</summary>
        static DbProvider OpenOrganization(long id)
        {
            var hosted = Open(HostedConnection);
            // The database name is ITA followed by the id, so organisation 2 on server S opens
            // "Data Source=S;Initial Catalog=ITA2". The finally block closes only the hosted
            // lookup connection.
            try { return Open("Data Source=" + new Organization(id, hosted).GetDBServerIP() + ";Initial Catalog=ITA" + id + ";User ID=sa;Password=sa"); }
            finally { hosted.CloseConnection(); }
        }

        static WebPage LogIn(WebSession session, string organization, string password)
        {
            var page = session.Get(Url + "/Login.aspx");
            // Each control id is posted under the name NameOf finds for it on the fetched page,
            // with btnLogin as the button pressed.
            return session.Submit(page, new Dictionary<string, string> { { page.NameOf("txtOrganizationId"), organization },
                { page.NameOf("txtUserName"), "Admin" }, { page.NameOf("txtPassword"), password } }, page.NameOf("btnLogin"));
        }

        static string AddProject(long organization)
        {
            // Eight hex digits from a new GUID keep names from different runs apart, giving a name
            // like "Org1 " plus those digits.
            string name = "Org" + organization + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var db = OpenOrganization(organization);
            try { new Projects(db).CopyFromProjectTemplate(1, name, "", 1); }
            finally { db.CloseConnection(); }
            return name;
        }

        [Fact]
        public void EachOrganizationSeesItsOwnDatabase()
        {
            // The projects are written straight into each organisation's database before anyone
            // logs in, so the tree can only show them if the login picked that database.
            string first = AddProject(1), second = AddProject(2);
            var one = new WebSession();
            // A login counts as successful when the page it lands on is not Login.aspx.
            // Organisation 1 is entered by id and organisation 2 by email, so both forms of the
            // box are exercised.
            Assert.DoesNotContain("Login.aspx", LogIn(one, "1", "admin").Url.AbsolutePath);
            var two = new WebSession();
            Assert.DoesNotContain("Login.aspx", LogIn(two, "org2@example.com", "admin").Url.AbsolutePath);
            // Each session must list its own organisation's project and not the other one.
            string tree = one.Get(Url + "/UserControls/HomeTree.aspx").Html;
            Assert.Contains(first, tree);
            Assert.DoesNotContain(second, tree);
            tree = two.Get(Url + "/UserControls/HomeTree.aspx").Html;
            Assert.Contains(second, tree);
            Assert.DoesNotContain(first, tree);
        }

        [Fact]
        public void UnknownOrganizationIsRefused()
        {
            // 987654 is taken to be absent from the hosted database.
            var page = LogIn(new WebSession(), "987654", "admin");
            Assert.EndsWith("Login.aspx", page.Url.AbsolutePath);
            Assert.Contains("organization does not exist", page.Html);
        }

        [Fact]
        public void InactiveOrganizationIsRefused()
        {
            // Random.Next excludes its upper bound, so the id falls in [100000, int.MaxValue) and
            // stays clear of organisations 1 and 2.
            long id = new Random().Next(100000, int.MaxValue);
            var hosted = Open(HostedConnection);
            try
            {
                var organization = new AddStatement();
                organization.SetTableName("tbOrganization");
                organization.AddDbParameter(new DbParameter("OrganizationID", id));
                organization.AddDbParameter(new DbParameter("Email", "org" + id + "@example.com"));
                // The organisation row goes in first; the tbITAOrganization row that follows holds
                // IsActive false, the state under test.
                hosted.Add(organization);
                var ita = new AddStatement();
                ita.SetTableName("tbITAOrganization");
                ita.AddDbParameter(new DbParameter("OrganizationID", id));
                ita.AddDbParameter(new DbParameter("IsActive", false));
                ita.AddDbParameter(new DbParameter("IsDBDelete", false));
                ita.AddDbParameter(new DbParameter("DBServerIP", ""));
                hosted.Add(ita);
            }
            finally { hosted.CloseConnection(); }
            var page = LogIn(new WebSession(), id.ToString(), "admin");
            Assert.EndsWith("Login.aspx", page.Url.AbsolutePath);
            Assert.Contains("organization is not active", page.Html);
        }

        /// <summary>
        /// Writes LockTime through an UpdateStatement with no condition set on it.
        /// </summary>
        static void SetLockTime(int minutes)
        {
            var hosted = Open(HostedConnection);
            try
            {
                var update = new UpdateStatement();
                update.SetTableName("tbSystemConfiguration");
                update.AddDbParameter(new DbParameter("LockTime", minutes));
                hosted.Update(update);
            }
            finally { hosted.CloseConnection(); }
        }

        [Fact]
        public void AccountLocksAfterTheConfiguredFailedLoginsAndUnlocksAfterTheLockTime()
        {
            int failures, lockTime;
            var hosted = Open(HostedConnection);
            try
            {
                var config = new HostedSystemConfiguration(hosted);
                failures = config.GetHowManyFailedLogInTimesWillLockAccount();
                lockTime = config.GetLockTime();
            }
            finally { hosted.CloseConnection(); }
            // The lock test needs a real threshold and a positive lock time, so that setting the
            // time to 0 later is a change.
            Assert.True(failures > 1 && lockTime > 0);

            // Each attempt comes from a new session: the count belongs to the account.
            for (int i = 0; i < failures; i++)
                Assert.Contains("invalid user name or password", LogIn(new WebSession(), "1", "wrong").Html);
            // This session is kept so the same browser that was refused is the one that gets in
            // after the lock time is cleared.
            var session = new WebSession();
            var page = LogIn(session, "1", "admin");
            Assert.EndsWith("Login.aspx", page.Url.AbsolutePath);
            // After exactly failures wrong attempts, even the right password is refused.
            Assert.Contains("Your account has been locked", page.Html);

            // The lock lasts LockTime minutes from the last failed login: with a lock time of 0 it is over.
            SetLockTime(0);
            // The finally block restores the original lock time even when the assertion fails.
            try { Assert.DoesNotContain("Login.aspx", LogIn(session, "1", "admin").Url.AbsolutePath); }
            finally { SetLockTime(lockTime); }
        }

        [Fact]
        public void ForgotPasswordAsksForTheValidationCode()
        {
            var session = new WebSession();
            var page = session.Get(Url + "/UserManage/UserForgotPassword.aspx");
            Assert.Contains("ValidationCodeImg.aspx", page.Html);
            string type;
            // GetBytes reports the response content type through type; the image must be non-empty
            // and PNG.
            Assert.True(session.GetBytes(Url + "/UserManage/ValidationCodeImg.aspx", out type).Length > 0);
            Assert.Equal("image/png", type);
            // The organisation and user name are posted under their raw ids, and the code field
            // under its NameOf name. The code "x" is meant to fail the comparison.
            page = session.Submit(page, new Dictionary<string, string> { { "txtOrganizationID", "1" }, { "txtUserName", "Admin" },
                { page.NameOf("txtVerify"), "x" } }, eventTarget: "btnSave");
            Assert.Contains("the confirmation code does not match", page.Html);
        }
    }
}
