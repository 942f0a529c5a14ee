/*
 * Data access for the ITA_AuthentictionCode table. It builds SELECT text for lookups by code, or
 * by user within the last 72 hours, plus a parameterised insert that returns the new id and a
 * delete by code id. The public column names are used both in SQL and as the aliases result rows
 * are read by. Every statement runs on the DbProvider passed to the constructor, so the caller
 * controls any transaction on it.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// AuthenticatonAccess¿¿¿DataAccess¿¿¿¿¿
	/// </summary>
	public class AuthenticationAccess
	{
        /// <summary>
        /// These names appear both as column names in the generated SQL and as the aliases callers
        /// use to read result rows.
        /// </summary>
        public static string CodeID = "CodeID"; 
        public static string UserID = "UserID"; 
        public static string Code = "Code"; 
        public static string CreateTime ="CreateTime"; 

		private DbProvider m_objDbProvider;
		public DbProvider GetDbProvider(){return m_objDbProvider;}

		/// <summary>
		/// ¿¿DataAccess¿¿¿¿
		/// </summary>
		/// <param name="objDbProvider"></param>
		public AuthenticationAccess(DbProvider objDbProvider)
		{
			m_objDbProvider=objDbProvider;
		}	
		

        /// <summary>
        /// ¿¿¿¿¿¿
        /// </summary>
        /// <param name="strCode"></param>
        /// <returns></returns> 
        public DataResultTable SelectCodeContent(string strCode)
        {
            // Single quotes are doubled so the code stays inside the SQL string literal; a null
            // code concatenates as nothing, giving an empty literal.
            SqlStatement stmt=  GetSelectStatement(" Where " + Code + "='" + (strCode==null?null:strCode.Replace("'","''")) + "'");
            return m_objDbProvider.SelectTable(stmt);
        }

        /// <summary>
        /// ¿¿¿¿¿¿
        /// </summary>
        /// <param name="iUserId"></param>
        /// <returns></returns> 
        public DataResultTable SelectByUserId(Int32 iUserId)
        {
            // Keeps codes whose CreateTime is under 72 hour boundaries before the current system
            // time. For example, a code created at 10:00 drops out exactly at 10:00 three days
            // later, when datediff reaches 72.
            SqlStatement stmt=  GetSelectStatement(" Where " + UserID + "=" + iUserId + " And datediff(hh, "+CreateTime + ",'"+DateTimeHelper.GetSystemNow()+"')<72 ");
            return m_objDbProvider.SelectTable(stmt);
        }
				

        /// <summary>
        /// Insert a record into ITA_AuthentictionCode
        /// </summary>
        /// <param name="iUserID"></param>
        /// <param name="strCodeContent"></param>
        /// <param name="dtCreateTime"></param>
        /// <returns></returns>
        public Int64 Insert(Int32 iUserID, string strCodeContent, DateTime dtCreateTime)
        {
            AddStatement stmt = new AddStatement();
            stmt.SetTableName(GetTableName());
            stmt.AddDbParameter(new DbParameter(UserID, iUserID));
            // NVarChar(64) leaves room for the 32-character hex codes that Authentications.Add
            // stores.
            stmt.AddDbParameter(new DbParameter(Code, DBTYPE.NVarChar, 64, strCodeContent));
            stmt.AddDbParameter(new DbParameter(CreateTime, dtCreateTime));
            // The provider returns the id of the inserted row as Int64.
            return m_objDbProvider.AddReturnId(stmt);
        }

		/// <summary>
		/// ¿¿ITA_AuthentictionCode
		/// </summary>
		/// <param name="iCodeID"></param>
        public void Delete(Int32 iCodeID)
		{
			DeleteStatement objStatement=new DeleteStatement();
			objStatement.SetTableName(GetTableName());
			objStatement.SetCondition( CodeID +" = "+iCodeID);
			m_objDbProvider.Delete(objStatement);
		}
		//ITA_AuthentictionCode¿¿¿¿
        public static string GetTableName()
		{
			return "ITA_AuthentictionCode";
		}
		/// <summary>
		/// Qualifies each column with the table name and aliases it to its bare name, then appends
		/// the caller's filter text unchanged after FROM.
		/// </summary>
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
 
			StringBuilder sbSelect=new StringBuilder("SELECT ");

            sbSelect.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), CodeID);
            sbSelect.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), UserID);
            sbSelect.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), Code);
            sbSelect.AppendFormat("{0}.{1} AS {1} ", GetTableName(), CreateTime);
   
			sbSelect.AppendFormat(" FROM {0} {1}",GetTableName(), sqlJoinFilter); 
			SqlStatement objSqlStatement=new SqlStatement(sbSelect);
			return objSqlStatement;
		}
	}
}
