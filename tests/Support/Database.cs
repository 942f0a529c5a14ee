using System;
using Dynamsoft.ITA.Framework;

namespace ITA.Tests
{
    /// <summary>Joins the Framework to the test database as the web application does: a DbConfigs
    /// XML with a SQL Server connection string to the site's database (scripts/test starts the
    /// site on a database created from the installer's scripts on the SQL Server stand-in).</summary>
    public static class Database
    {
        public static readonly string ConnectionString = Environment.GetEnvironmentVariable("ITA_TEST_CONNECTION")
            ?? "Data Source=127.0.0.1,24330;Initial Catalog=ITA;User ID=sa;Password=sa";

        static Database()
        {
            ConfigController.SetXmlContent("<dbConfigs><dbConfig><dbType value=\"SQL Server\" /><dbConnectionString value=\""
                + ConnectionString + "\" /></dbConfig></dbConfigs>");
        }

        public static DbProvider Open()
        {
            return new DbProvider();
        }
    }
}
