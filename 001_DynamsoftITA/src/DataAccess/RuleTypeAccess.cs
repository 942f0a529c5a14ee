using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// Read access to the ITA_RuleType table. The columns are aliased to their own names so that
    /// rows can be read by the static name fields below.
    /// </summary>
    public class RuleTypeAccess
    {
        private Framework.DbProvider m_objDbProvider;

        /// <summary>
        /// This method is used to get the class member m_objDbProvider.
        /// </summary>
        /// <returns>The DbProvider object currently used.</returns>
        public Framework.DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// This is the construct function used to initialize the RuleTypeAccess class.
        /// </summary>
        /// <param name="objDbProvider">The DbProvider object to access the database.</param>
        public RuleTypeAccess(Framework.DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }

        public Framework.DataResultTable SelectById(int iRuleTypeId)
        {
            // The id is an int and is concatenated into the SQL text. The filter is appended after
            // the FROM clause.
            Framework.SqlStatement strStatement = GetSelectStatement(" Where RuleType = " + iRuleTypeId);
            return m_objDbProvider.SelectTable(strStatement);
        }

        public Framework.DataResultTable GetList()
        {
            // Rule types are returned in OperateOrder sequence.
            Framework.SqlStatement strStatement = GetSelectStatement(" order by OperateOrder");
            return m_objDbProvider.SelectTable(strStatement);
        }

        /// <summary>
        /// This method returns the table name.
        /// </summary>
        /// <returns>The table name</returns>
        public static string GetTableName()
        {
        	return "ITA_RuleType";
        }

        /// <summary>
        /// The sqlJoinFilter argument is appended verbatim after the table name. It must start with
        /// a space or a keyword, for example " Where RuleType = 3".
        /// </summary>
        private Framework.SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder strSql = new StringBuilder("SELECT ");

            strSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleType);
            strSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleName);
            strSql.AppendFormat("{0}.{1} AS {1},", GetTableName(), OperateOrder);
            strSql.AppendFormat("{0}.{1} AS {1}", GetTableName(), Description);

            strSql.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            Framework.SqlStatement sqlStatement = new Framework.SqlStatement(strSql);
            return sqlStatement;
        }

        /// <summary>
        /// These column names are public and mutable static fields. Changing one changes both the
        /// SELECT list and the keys that callers use to read rows.
        /// </summary>
        public static string RuleType = "RuleType";
        public static string RuleName = "RuleName";
        public static string OperateOrder = "OperateOrder";
        public static string Description = "Description";
    }
}
