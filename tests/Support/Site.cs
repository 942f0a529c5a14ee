using System;
using System.Collections.Generic;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace ITA.Tests
{
    /// <summary>The administrator's sessions on the running site. The first login of the run meets
    /// the first-login wizard, which is saved here as its script does (keeping the password), and
    /// what it showed is kept for the login test.</summary>
    public static class Site
    {
        public const string AdminPassword = "admin";
        public static WebPage FirstLoginPage, WizardReply, FirstLoginEnd;
        public static readonly string WizardProject = "Wizard Project " + Guid.NewGuid().ToString("N").Substring(0, 6);

        static readonly Lazy<bool> wizardPassed = new Lazy<bool>(() =>
        {
            var session = new WebSession();
            FirstLoginPage = session.Login("Admin", AdminPassword);
            if (FirstLoginPage.Url.AbsolutePath.EndsWith("Wizard.aspx"))
            {
                WizardReply = session.PostFields("UserControls/AjaxFunctions.aspx", new Dictionary<string, string> {
                    { "ITA_AjaxMethod", "SaveStartupWizardInfo" }, { "NewPassword", Encode(AdminPassword) },
                    { "TimeZone", Encode("GMT") }, { "DateFormat", Encode("M/d/yyyy") }, { "TimeFormat", Encode("HH:mm:ss") },
                    { "NewProjectName", Encode(WizardProject) }, { "CreateProjectType", "2" } });
                FirstLoginEnd = session.PostFields("UserControls/AjaxFunctions.aspx", new Dictionary<string, string> { { "ITA_AjaxMethod", "SetFirstLoginFalse" } });
            }
            return true;
        });

        /// <summary>A new session logged in as the administrator, behind the first-login wizard.</summary>
        public static WebSession Admin()
        {
            var _ = wizardPassed.Value;
            var session = new WebSession();
            session.Login("Admin", AdminPassword);
            return session;
        }

        /// <summary>Puts an active user straight into the database, as UserAccess does, for tests
        /// that begin behind the licence check that adding a user meets.</summary>
        public static int AddUserBehindLicenceCheck(string name, string password)
        {
            var db = Database.Open();
            try
            {
                return new UserAccess(db).Insert(name, Cryption.MD5Encrypt(password), name + "@example.com", "", "", "", "", true, "", 0, false, DateTime.Now);
            }
            finally { db.CloseConnection(); }
        }

        /// <summary>Values posted by the site's scripts are base64 of UTF-8 (Common.DecodeValueInXml).</summary>
        public static string Encode(string text)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
        }
    }
}
