/*
 * Tests of login and logout run through WebSession, mostly with Site.Admin() as the administrator.
 * Site keeps the administrator's first login page and the wizard's reply, and the first test
 * checks them. The other tests cover a refused login, the end of a session, the licence check on a
 * non-administrator and the CheckOldPassword call.
 */
using System;
using Xunit;

namespace ITA.Tests
{
    /// <summary>Log in, the first-login wizard, home, log out.</summary>
    public class LoginTests
    {
        [Fact]
        public void AdministratorPassesWizardOnFirstLoginThenReachesHome()
        {
            var session = Site.Admin();
            Assert.EndsWith("Wizard.aspx", Site.FirstLoginPage.Url.AbsolutePath);
            // The wizard's reply must be exactly "OK!" apart from surrounding whitespace.
            Assert.Equal("OK!", Site.WizardReply.Html.Trim());
            var home = session.Get("Home.aspx");
            Assert.True(home.Html.Contains("HomeLeftFrame.aspx"), home.Html);
            Assert.Contains(Site.WizardProject, session.Get("UserControls/HomeTree.aspx").Html);
        }

        [Fact]
        public void WrongPasswordAndEmptyNameShowTheError()
        {
            var session = new WebSession();
            var page = session.Login("Admin", "not the password");
            Assert.EndsWith("Login.aspx", page.Url.AbsolutePath);
            Assert.Contains("invalid user name or password", page.Html);
            // An empty user name is refused too, but only the word "invalid" is checked, in any
            // case.
            page = session.Login("", "admin");
            Assert.EndsWith("Login.aspx", page.Url.AbsolutePath);
            Assert.Contains("invalid", page.Html, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            var session = Site.Admin();
            Assert.EndsWith("Admin.aspx", session.Get("Admin.aspx").Url.AbsolutePath);
            session.Get("Logout.aspx");
            // After Logout.aspx, the same session asking for Admin.aspx is sent back to
            // Login.aspx.
            Assert.EndsWith("Login.aspx", session.Get("Admin.aspx").Url.AbsolutePath);
        }

        [Fact]
        public void NonAdministratorIsRefusedByTheLicenceCheck()
        {
            string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Site.AddUserBehindLicenceCheck(name, "secret1");
            var page = new WebSession().Login(name, "secret1");
            Assert.EndsWith("Login.aspx", page.Url.AbsolutePath);
            Assert.Contains("licen", page.Html, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void OnlyTheLoggedInAdministratorMayCheckHisPassword()
        {
            var check = new System.Collections.Generic.Dictionary<string, string> { { "ITA_AjaxMethod", "CheckOldPassword" }, { "OldPassword", Site.Encode(Site.AdminPassword) } };
            // Without a login, the call returns text that starts with "Error:"; with the
            // administrator's session, the same fields give "True".
            Assert.StartsWith("Error:", new WebSession().PostFields("UserControls/AjaxFunctions.aspx", check).Html.Trim());
            Assert.Equal("True", Site.Admin().PostFields("UserControls/AjaxFunctions.aspx", check).Html.Trim());
        }
    }
}
