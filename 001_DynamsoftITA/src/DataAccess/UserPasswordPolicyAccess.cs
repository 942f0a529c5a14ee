/*
 * Reads and updates rows of the ITA_UserPasswordPolicy table through the DbProvider given to the
 * constructor. Both select methods go through GetSelectStatement, which lists all six columns and
 * then appends whatever filter text the caller passes. The two Update overloads fill an
 * UpdateStatement whose condition matches the policy id and whose new values are DbParameter
 * entries keyed by the column-name fields, then hand it to the provider.
 */
using System.Text;
using System.Data.SqlClient;

using Dynamsoft.ITA.Framework;

///<summary>
///UserPasswordPolicy Table Data Access Layer.
///</summary>

namespace Dynamsoft.ITA.DataAccess
{
	public class  UserPasswordPolicyAccess
	{
		private DbProvider m_objDbProvider;

		public DbProvider GetDbProvider(  )
		{
			return m_objDbProvider;
		}

		public UserPasswordPolicyAccess( DbProvider objDbProvider )
		{
			m_objDbProvider = objDbProvider;
		}

		public DataResultTable Select()
		{
			// An empty filter leaves the query without a WHERE clause, so every policy row is
			// returned.
			SqlStatement objSqlStatement = GetSelectStatement( "" );
			return m_objDbProvider.SelectTable( objSqlStatement );
		}

		public DataResultTable SelectById(int iUserPasswordPolicyId)
		{		
			// The id is concatenated into the text, so 7 gives "... FROM ITA_UserPasswordPolicy
			// where UserPasswordPolicyId=7".
			SqlStatement objSqlStatement = GetSelectStatement(  "where " +   UserPasswordPolicyAccess.UserPasswordPolicyId + "=" + iUserPasswordPolicyId );
			return m_objDbProvider.SelectTable( objSqlStatement );
		}
		
		public void Update(int iUserPasswordPolicyId, bool isPasswordComplexityRequired, int iPasswordMinLength, int iPasswordMaxDay, int iPasswordHistoryCount, bool isEnableSecurity)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName( GetTableName() );
			// The row is picked by a literal condition on the id, while the five new values below
			// travel as parameters named after their columns.
			objUpdateStatement.SetCondition( UserPasswordPolicyAccess.UserPasswordPolicyId + "=" + iUserPasswordPolicyId );
			
			objUpdateStatement.AddDbParameter( new DbParameter( UserPasswordPolicyAccess.IsPasswordComplexityRequired, isPasswordComplexityRequired ) );	
			objUpdateStatement.AddDbParameter( new DbParameter( UserPasswordPolicyAccess.PasswordMinLength, iPasswordMinLength ) );
			objUpdateStatement.AddDbParameter( new DbParameter( UserPasswordPolicyAccess.PasswordMaxDay, iPasswordMaxDay ) );
			objUpdateStatement.AddDbParameter( new DbParameter( UserPasswordPolicyAccess.PasswordHistoryCount, iPasswordHistoryCount ) );
			objUpdateStatement.AddDbParameter( new DbParameter( UserPasswordPolicyAccess.IsEnableSecurity, isEnableSecurity ) );
			
			m_objDbProvider.Update( objUpdateStatement );

		}
		
		/// <summary>
		/// Touches only IsEnableSecurity and leaves the other policy columns as stored.
		/// </summary>
		public void Update(int iUserPasswordPolicyId, bool isEnableSecurity)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName( GetTableName() );
			objUpdateStatement.SetCondition( UserPasswordPolicyAccess.UserPasswordPolicyId + "=" + iUserPasswordPolicyId );
			
			objUpdateStatement.AddDbParameter( new DbParameter( UserPasswordPolicyAccess.IsEnableSecurity, isEnableSecurity ) );
			
			m_objDbProvider.Update( objUpdateStatement );

		}

		/// <summary>
		/// These names are used for the select list, the id condition and the parameter names, so
		/// each must match a column of the table.
		/// </summary>
		public static string UserPasswordPolicyId = "UserPasswordPolicyId";
		public static string IsPasswordComplexityRequired = "IsPasswordComplexityRequired";
		public static string PasswordMinLength = "PasswordMinLength";
		public static string PasswordMaxDay = "PasswordMaxDay";
		public static string PasswordHistoryCount = "PasswordHistoryCount";
		public static string IsEnableSecurity = "IsEnableSecurity";

		public static string GetTableName() 
		{
			return "ITA_UserPasswordPolicy";
		}

		
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder sqlSelect = new StringBuilder("SELECT ");
			// Each column is qualified by the table and aliased to its bare name, e.g.
			// ITA_UserPasswordPolicy.PasswordMinLength AS PasswordMinLength, so result columns
			// keep the plain names.
			sqlSelect.AppendFormat ( "{0}.{1} AS {1},",		GetTableName(),    UserPasswordPolicyId );
			sqlSelect.AppendFormat ( "{0}.{1} AS {1},",		GetTableName(),    IsPasswordComplexityRequired );
			sqlSelect.AppendFormat ( "{0}.{1} AS {1},",		GetTableName(),    PasswordMinLength );
			sqlSelect.AppendFormat ( "{0}.{1} AS {1},",		GetTableName(),    PasswordMaxDay );
			sqlSelect.AppendFormat ( "{0}.{1} AS {1},",		GetTableName(),    PasswordHistoryCount );
			// The last column has no trailing comma, so a column added after it must bring its own
			// comma.
			sqlSelect.AppendFormat ( "{0}.{1} AS {1}",		GetTableName(),    IsEnableSecurity );

			// The filter follows the table name after a space and must carry its own keyword, such
			// as "where".
			sqlSelect.AppendFormat (" FROM {0} {1}",GetTableName(), sqlJoinFilter);
			SqlStatement objSqlStatement = new SqlStatement ( sqlSelect );
			return objSqlStatement;	
		}

		
	}
}
