/*
 * Keeps the user or group entries tied to a rule, one row per entry. Each row holds its own id, a
 * rule id, an IsUser flag and a user or group id. All reads go through one private builder that
 * lists the four columns with aliases and appends the caller's filter text. Insert takes its new
 * id from SequenceAccess before adding the row, and returns that id. Delete removes one entry by
 * its id, and DeleteAllowedValuesInRule removes every entry of a rule.
 */
using System.Text;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// Summary description for RuleAllowedValueUserAccess.
    /// </summary>
    public class RuleAllowedValueUserAccess
    {
        //
        // Our DataBase
        //
        // DbProvider - our DataBase wrapper
        //
        private DbProvider m_objDbProvider = null;

        /// <summary>
        /// Exposes the same provider this instance uses, so callers can run related statements
        /// through it.
        /// </summary>
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        public RuleAllowedValueUserAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Column names used by the select builder and by the insert and delete statements below.
        /// </summary>
        public static string AllowedValueId = "AllowedValueId";
        public static string RuleId = "RuleId";
        public static string IsUser = "IsUser";
        public static string UserOrGroupId = "UserOrGroupId";

        ///<summary>
        /// get the allowed value with the given id.
        ///</summary>
        ///
        public DataResultTable SelectById(int iAllowedValueId)
        {
            // The filter starts with a space, because the builder appends it straight after the
            // table name.
            SqlStatement objSqlStatement = GetSelectStatement(" Where " + AllowedValueId + " = " + iAllowedValueId);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetList(int iRuleId)
        { 
	        // Returns every entry of the rule, for example " Where RuleId = 4".
	        SqlStatement objSqlStatement = GetSelectStatement(" Where " + RuleId + " = " + iRuleId);

	        return m_objDbProvider.SelectTable(objSqlStatement);
        }

        ///<summary>
        /// Add AllowedValue
        ///</summary>
        /// 
        public int Insert(int iRuleId, bool isUser, int iUserOrGroupId)
        {
	        // The id is taken from SequenceAccess by table name before the insert, and that same
	        // value is written to AllowedValueId and returned.
	        int iNId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

	        AddStatement objAddStatement = new AddStatement();
	        objAddStatement.SetTableName(GetTableName());

	        objAddStatement.AddDbParameter(new DbParameter(AllowedValueId, iNId));
	        objAddStatement.AddDbParameter(new DbParameter(RuleId, iRuleId));
	        objAddStatement.AddDbParameter(new DbParameter(IsUser, isUser));
	        objAddStatement.AddDbParameter(new DbParameter(UserOrGroupId, iUserOrGroupId));

	        m_objDbProvider.Add(objAddStatement);

	        return iNId;
        }

        ///<summary>
        /// Delete AllowedValue
        ///</summary>
        /// 
        public void Delete(int iAllowedValueId)
        {
	        DeleteStatement objDeleteStatement = new DeleteStatement();

	        objDeleteStatement.SetTableName(GetTableName());

	        objDeleteStatement.SetCondition(AllowedValueId + " = " + iAllowedValueId);

	        m_objDbProvider.Delete(objDeleteStatement);
        }

        public void DeleteAllowedValuesInRule(int iRuleId)
        {
	        DeleteStatement objDeleteStatement = new DeleteStatement();

	        objDeleteStatement.SetTableName(GetTableName());

	        // Removes every entry of the rule at once, and leaves entries of other rules in place.
	        objDeleteStatement.SetCondition(RuleId + " = " + iRuleId);

	        m_objDbProvider.Delete(objDeleteStatement);
        }

        ///<summary>
        /// Get table name of Allowed Value Table
        ///</summary>
        ///
        public static string GetTableName()
        {
	        return "ITA_Rule_AllowedValue_User";
        }

        ///<summary>
        /// Private function - Get standard select statement of Valid Value
        ///</summary>
        /// 
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
	        StringBuilder sbCommandText = new StringBuilder("SELECT ");

            // The result looks like "SELECT ITA_Rule_AllowedValue_User.AllowedValueId AS
            // AllowedValueId, … FROM ITA_Rule_AllowedValue_User  Where RuleId = 4". The aliases
            // keep plain column names in the result, and the last column has no trailing comma.
            sbCommandText.AppendFormat("{0}.{1} AS {1},", GetTableName(), AllowedValueId);
            sbCommandText.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleId);

            sbCommandText.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsUser);
            sbCommandText.AppendFormat("{0}.{1} AS {1}", GetTableName(), UserOrGroupId);


	        sbCommandText.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

	        SqlStatement objSqlStatement = new SqlStatement(sbCommandText);

            return objSqlStatement;
        }
    }
}
