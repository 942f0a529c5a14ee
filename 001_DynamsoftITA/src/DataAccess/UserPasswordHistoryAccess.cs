/*
 * Builds and runs SQL against the ITA_UserPasswordHistory table, whose rows pair a user id with a
 * password value under their own UserPasswordHistoryId key. Every query goes through one of two
 * private builders that emit the same three aliased columns and then append a caller-supplied
 * WHERE/ORDER BY tail. The shared DbProvider then executes the statement. Select methods return a
 * DataResultTable, Insert returns the new row's id, and the two deletes build their condition as
 * plain text.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.DataAccess
{
	public class UserPasswordHistoryAccess
	{
		/// <summary>
		/// These public strings are used both as column names in the generated SQL and as
		/// DbParameter names, so changing one renames it in both places.
		/// </summary>
		public static string UserPasswordHistoryId = "UserPasswordHistoryId";
		public static string UserId = "UserId";		
		public static string Password = "Password";	


		private DbProvider m_objDbProvider;
		
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public UserPasswordHistoryAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		#region Select

		public DataResultTable SelectById(int iUserPasswordHistoryId)
		{
			SqlStatement objSqlStatement =
				GetSelectStatement(string.Format("Where {0}={1}", UserPasswordHistoryId, iUserPasswordHistoryId));
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable SelectByUserIdAndPassword(int iUserId, string strEncryptPassword)
		{
			// Doubled braces survive string.Format as literal markers, giving "Where UserId={0}
			// AND Password={1}"; the two parameters are then added in that same order.
			SqlStatement objSqlStatement =
				GetSelectStatement(string.Format("Where {0}={{0}} AND {1}={{1}}",UserId, Password));
			objSqlStatement.AddDbParameter(new DbParameter(UserId, iUserId));
			objSqlStatement.AddDbParameter(new DbParameter(Password, strEncryptPassword));
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable SelectUserPasswordHistoryListByTopNum(int iUserId, int iTopNum)
		{
			// With iTopNum 5 the statement starts "SELECT TOP 5", and the ORDER BY puts the
			// highest UserPasswordHistoryId first, so only that user's five highest-id rows come
			// back.
			SqlStatement objSqlStatement =
				GetTopNumSelectStatement(iTopNum,string.Format("Where {0}={{0}} order by {1} Desc", UserId, UserPasswordHistoryId));
			objSqlStatement.AddDbParameter(new DbParameter(UserId, iUserId));
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable SelectUserPasswordHistoryListByUserId(int iUserId)
		{
			SqlStatement objSqlStatement =
				GetSelectStatement(string.Format("Where {0}={{0}} order by {1} Desc", UserId, UserPasswordHistoryId));
			objSqlStatement.AddDbParameter(new DbParameter(UserId, iUserId));
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		#endregion

		#region Insert

		public int Insert(int iUserId, string strPassword)
		{			
			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(GetTableName());
			
			objAddStatement.AddDbParameter(new DbParameter(UserId,iUserId));
			objAddStatement.AddDbParameter(new DbParameter(Password, DBTYPE.NVarChar, 256, strPassword));
			
			// Convert.ToInt32 turns a null result into 0 and throws if the returned value is not
			// numeric or does not fit in an int.
			int iUserPasswordHistoryId = Convert.ToInt32(m_objDbProvider.AddReturnId(objAddStatement));
			return iUserPasswordHistoryId;
		}

		#endregion

		#region Delete

		public void DeleteByUserId(int iUserId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());			
			// The condition is plain text with the integer appended: iUserId 42 gives "UserId=42",
			// which removes every history row of that user.
			objDeleteStatement.SetCondition(UserId + "=" + iUserId);			
			m_objDbProvider.Delete(objDeleteStatement);
		}
		public void Delete(int iUserPasswordHistoryId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());			
			objDeleteStatement.SetCondition(UserPasswordHistoryId + "=" + iUserPasswordHistoryId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		#endregion

		public static string GetTableName()
		{
			return "ITA_UserPasswordHistory";
		}

		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			// For SelectById(7) the finished text reads "SELECT
			// ITA_UserPasswordHistory.UserPasswordHistoryId AS UserPasswordHistoryId, ... FROM
			// ITA_UserPasswordHistory Where UserPasswordHistoryId=7".
			StringBuilder sql = new StringBuilder("SELECT ");
			sql.AppendFormat("{0}.{1} AS {1},",GetTableName(), UserPasswordHistoryId);
			sql.AppendFormat("{0}.{1} AS {1},",GetTableName(), UserId);			
			sql.AppendFormat("{0}.{1} AS {1}",GetTableName(), Password);			
			sql.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			SqlStatement objSqlStatement = new SqlStatement(sql);
			return objSqlStatement;
		}

		private SqlStatement GetTopNumSelectStatement(int iTopNum, string sqlJoinFilter)
		{
			// Uses the same column list as GetSelectStatement and differs only by the TOP clause
			// built from the integer argument, so a column change must be made in both builders.
			StringBuilder sql = new StringBuilder("SELECT TOP " + iTopNum + " ");
			sql.AppendFormat("{0}.{1} AS {1},",GetTableName(), UserPasswordHistoryId);
			sql.AppendFormat("{0}.{1} AS {1},",GetTableName(), UserId);			
			sql.AppendFormat("{0}.{1} AS {1}",GetTableName(), Password);			
			sql.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			SqlStatement objSqlStatement = new SqlStatement(sql);
			return objSqlStatement;
		}
 	}
}
