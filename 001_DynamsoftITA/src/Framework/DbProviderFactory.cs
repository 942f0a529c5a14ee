/*
 * Builds the database provider from configuration by reading the connection string and type name
 * from the DbConfig; "SQL Server" and any unrecognised type, matched case-sensitively, both get a
 * new SqlDbProvider on that connection string.
 */
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for DbProviderFactory.
	/// </summary>
	public class DbProviderFactory
	{
		private DbProviderFactory()
		{
		}

		public static IDatabaseProvider CreateDbProvider(DbConfig objDbConfig)
		{
            IDatabaseProvider objDbProvider = null;
            string strConnectionString = objDbConfig.dbConnectionString.Value;

            switch (objDbConfig.dbType.Value)
            {
                case "Access":
                    break;
                case "SQL Server":
                    objDbProvider = new SqlDbProvider(strConnectionString);
                    break;
                default:
                    objDbProvider = new SqlDbProvider(strConnectionString);
                    break;
            }
			AssertHelper.Assert(objDbProvider != null, "Cannot get database provider.");

			return objDbProvider;
		}
	}
}
