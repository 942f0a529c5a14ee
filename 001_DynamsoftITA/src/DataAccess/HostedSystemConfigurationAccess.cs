/*
 * Reads the whole system configuration table through the DbProvider given to the constructor and
 * returns it as a DataResultTable. The two public static strings hold values equal to their own
 * field names, and nothing in this class reads them.
 */
using System;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Hosted System Configuration Access Class.
	/// </summary>
	public class HostedSystemConfigurationAccess
	{
		private Framework.DbProvider m_objDbProvider;
		public Framework.DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}
		public HostedSystemConfigurationAccess(Framework.DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		public static String HowManyFailedLogInTimesWillLockAccount = "HowManyFailedLogInTimesWillLockAccount";
		public static String LockTime = "LockTime";

		/// <summary>
		/// Hosted System Configuration Select Method
		/// </summary>
		/// <returns>DataResultTable -- configuration setting</returns>
		public Framework.DataResultTable SelectSystemConfiguration()
		{
			// There is no WHERE clause, so every row and column comes back at once and the caller
			// has to pick out the settings it needs.
			string sql= "SELECT * FROM tbSystemConfiguration";
			Framework.SqlStatement stmt = new Framework.SqlStatement(sql); 
			Framework.DataResultTable iConfiguration = m_objDbProvider.SelectTable(stmt);
			return iConfiguration;	
		}
	}
}
