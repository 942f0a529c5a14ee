using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;
using ITADBConfig;
using Xunit;

namespace ITA.Tests
{
    /// <summary>The database part of the installer's flows, through the installer's own methods, against
    /// the SQL Server stand-in that scripts/test started (ITA_SQL_PORT). The dialogs are left out: each
    /// test does what the flow does once they are answered.</summary>
    public class InstallerTests
    {
        static readonly string Server = "127.0.0.1," + (Environment.GetEnvironmentVariable("ITA_SQL_PORT") ?? "24330");
        const publicFun.authenticationType Sql = publicFun.authenticationType.sql;

        static InstallerTests()
        {
            // A question the installer asks would wait for an answer on a display; without one it throws.
            Environment.SetEnvironmentVariable("DISPLAY", null);
        }

        /// <summary>The administrator given in the installer's first dialog (sa, whose password the stand-in
        /// doesn't check until one is set).</summary>
        static SqlConnection Admin()
        {
            return publicFun.getSqlConnection(null, Sql, Server, "sa", "sa");
        }

        static string NewName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>frmInstallTitle holds the install's database steps. No form can be made without a display,
        /// so this instance has only its field initializers run (they run before the base constructor, which
        /// then fails).</summary>
        static frmInstallTitle InstallForm(string db, string serial)
        {
            var form = (frmInstallTitle)FormatterServices.GetUninitializedObject(typeof(frmInstallTitle));
            GC.SuppressFinalize(form);
            try { typeof(frmInstallTitle).GetConstructor(Type.EmptyTypes).Invoke(form, null); }
            catch (TargetInvocationException) { }
            typeof(frmInstallTitle).GetField("strDatabase", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, db);
            form.szDbase = serial;
            return form;
        }

        static T Call<T>(frmInstallTitle form, string method, params object[] args)
        {
            try { return (T)typeof(frmInstallTitle).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>frmInstallTitle.CreateDB on a free name, the dialogs answered with the default collation and
        /// the web application's login; then DbConfigure written into dir.</summary>
        static void Install(string db, string login, string password, string serial, string dir)
        {
            var form = InstallForm(db, serial);
            using (var conn = Admin())
            {
                Assert.True(publicFun.CheckSQLRequirements(null, conn));
                Assert.Equal(1, Call<int>(form, "blnCheckDatabase", conn));
                string collation = Call<string>(form, "getCurrentCollation", conn);
                Assert.NotEqual("", Call<string>(form, "getCollationDescription", Call<DataTable>(form, "getDatabaseCollation", conn), collation));
                Assert.Equal(1, Call<int>(form, "blnCreateDb", conn, collation));
                Assert.True(Call<bool>(form, "ExecSql", conn));
                Assert.True(Call<bool>(form, "setDatabaseSystemInfo", conn));
                Assert.True(Call<bool>(form, "setSerialNumber", conn, serial));
                // what frmInputDbLoginInfo leaves; a type other than 0 doesn't show it again
                publicFun.LoginUser = login;
                publicFun.loginPassword = password;
                Assert.Equal(1, publicFun.SetLoginUser(null, conn, Sql, db, 1));
            }
            Assert.Equal(1, publicFun.writeInstallConfig(Sql, Server, db, "1", "ITA", dir, 0));
        }

        /// <summary>The web application's database settings, from DbConfigure as Global.asax reads it.</summary>
        static DbConfig WebConfig(string dir)
        {
            string xml = File.ReadAllText(Path.Combine(dir, "DbConfigure"), Encoding.Unicode);
            return ((DbConfigs)new XmlSerializer(typeof(DbConfigs)).Deserialize(new StringReader(xml))).dbConfig;
        }

        [Fact]
        public void InstallCreatesADatabaseTheWebApplicationReads()
        {
            string db = NewName("ITAINST"), dir = Path.Combine(Path.GetTempPath(), db);
            try
            {
                Install(db, NewName("itaweb"), "Web'pw;1", "ITA-TEST-SERIAL", dir);
                var web = new DbProvider(WebConfig(dir));
                try
                {
                    Assert.Equal("3.3.0", new GeneralConfiguration(web).GetDBVersion());
                    Assert.True(new User("Admin", "admin", web).GetIsAdmin());
                    Assert.True(new Licenses(web).IsSerialNumberExist("ITA-TEST-SERIAL"));
                }
                finally { web.CloseConnection(); }
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void InstallOverOurDatabaseUpdatesIt()
        {
            string db = NewName("ITAUPD"), dir = Path.Combine(Path.GetTempPath(), db), login = NewName("itaweb");
            try
            {
                Install(db, login, "first", "", dir);
                using (var conn = Admin())
                {
                    new SqlCommand("UPDATE [" + db + "].dbo.ITA_GeneralConfiguration SET DBVersion = '3.1.0'", conn).ExecuteNonQuery();
                    var form = InstallForm(db, "");
                    Assert.Equal(3, Call<int>(form, "blnCheckDatabase", conn));
                    Assert.True(Call<bool>(form, "updateDatabase", conn, db));
                    publicFun.LoginUser = login;
                    publicFun.loginPassword = "second";
                    Assert.Equal(1, publicFun.SetLoginUser(null, conn, Sql, db, 1));
                }
                Assert.Equal(1, publicFun.writeInstallConfig(Sql, Server, db, "1", "ITA", dir, 0));
                var web = new DbProvider(WebConfig(dir));
                try { Assert.Equal("3.3.0", new GeneralConfiguration(web).GetDBVersion()); }
                finally { web.CloseConnection(); }
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void UninstallDropsTheDatabase()
        {
            string db = NewName("ITADEL"), dir = Path.Combine(Path.GetTempPath(), db);
            try
            {
                Install(db, NewName("itaweb"), "pw", "", dir);
                using (var conn = Admin())
                {
                    // what frmUnInstallTitle does when the database is not to be kept
                    Assert.Equal(1, publicFun.blnDeleteDb(null, conn, db));
                    Assert.Equal(1, Call<int>(InstallForm(db, ""), "blnCheckDatabase", conn));
                }
                var e = Assert.Throws<SqlException>(() => new SqlConnection(WebConfig(dir).dbConnectionString.Value).Open());
                Assert.Equal(4060, e.Number);
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void ADatabaseThatIsNotOursIsNeitherCreatedNorUpdated()
        {
            string db = NewName("OTHER");
            using (var conn = Admin())
            {
                Assert.True(publicFun.blnCreateDb(null, conn, db, ""));
                new SqlCommand("USE [" + db + "] CREATE TABLE ITA_GeneralConfiguration (ITADBTag nvarchar(50), DBVersion nvarchar(50)) "
                    + "INSERT INTO ITA_GeneralConfiguration VALUES ('Other.Tracker', '3.3.0') USE master", conn).ExecuteNonQuery();
                // the installer stops to ask whether to try again. There is no display here, so the question
                // throws, and so does the error box of the catch it lands in; the catch keeps the first
                // exception in Err: the question's, where a failed query would leave a SqlException.
                var e = Record.Exception(() => Call<int>(InstallForm(db, ""), "blnCheckDatabase", conn));
                Assert.IsType<TypeInitializationException>(e);
                Assert.IsType<TypeInitializationException>(Microsoft.VisualBasic.Information.Err().GetException());
                Assert.Equal(1, publicFun.blnDeleteDb(null, conn, db));
            }
        }

        [Fact]
        public void WrongPasswordIsRefusedAtLogin()
        {
            string db = NewName("ITAPWD"), dir = Path.Combine(Path.GetTempPath(), db), login = NewName("itaweb");
            try
            {
                Install(db, login, "right", "", dir);
                var e = Assert.Throws<SqlException>(() => new SqlConnection(publicFun.strCreateConnStirng(Sql, Server, login, "wrong", db)).Open());
                Assert.Equal(18456, e.Number);
                using (var conn = new SqlConnection(publicFun.strCreateConnStirng(Sql, Server, login, "right", db)))
                    conn.Open();
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
