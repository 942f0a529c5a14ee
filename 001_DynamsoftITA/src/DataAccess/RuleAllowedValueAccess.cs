/*
 * Reads, inserts and deletes the allowed values of rules in ITA_Rule_AllowedValue, where each row
 * holds an AllowedValueId, a RuleId and the value text. Every query goes through
 * GetSelectStatement, which aliases each column to its own name so rows can be read by the static
 * column-name fields. Ids for new rows come from SequenceAccess.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class RuleAllowedValueAccess
	{
		private DbProvider m_objDbProvider;
		public DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}
		public RuleAllowedValueAccess(DbProvider objDbProvider)
		{
			this.m_objDbProvider = objDbProvider;
		}
		public DataResultTable SelectByValue(string strValue,int iRuleId)
		{
			// The filter carries {0} and {1} placeholders, and the two DbParameters are added in
			// that same order, the value first and the rule id second.
			SqlStatement objSqlStatement = GetSelectStatement(string.Concat(" Where AllowedValue={0} AND RuleId={1}"));
			
			objSqlStatement.AddDbParameter(new DbParameter(RuleAllowedValueAccess.AllowedValue,strValue));
			objSqlStatement.AddDbParameter(new DbParameter(RuleAllowedValueAccess.AllowedValueId,iRuleId));

			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}
		public DataResultTable SelectById(int iAllowedValueId)
		{
			SqlStatement objSqlStatement = GetSelectStatement(" Where AllowedValueId = "+iAllowedValueId);

			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}
		public DataResultTable GetList(int iRuleId)
		{
			SqlStatement objSqlStatement = this.GetSelectStatement(" Where RuleId = "+iRuleId);

			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}
		public int Insert(int iRuleId,string strAllowedValue)
		{
			int iId = SequenceAccess.GetNextId(RuleAllowedValueAccess.GetTableName(),this.m_objDbProvider);

			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(RuleAllowedValueAccess.GetTableName());
			objAddStatement.AddDbParameter(new DbParameter(RuleAllowedValueAccess.AllowedValueId,iId));
			objAddStatement.AddDbParameter(new DbParameter(RuleAllowedValueAccess.RuleId,iRuleId));
			// The value text is sent as an NVarChar parameter of length 256; the id returned is
			// the one taken from SequenceAccess before the insert.
			objAddStatement.AddDbParameter(new DbParameter(RuleAllowedValueAccess.AllowedValue,DBTYPE.NVarChar,256,strAllowedValue));
			this.m_objDbProvider.Add(objAddStatement);
			return iId;
		}
		public void Delete(int iAllowedValueId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(RuleAllowedValueAccess.GetTableName());
			objDeleteStatement.SetCondition(RuleAllowedValueAccess.AllowedValueId+" = "+iAllowedValueId);

			this.m_objDbProvider.Delete(objDeleteStatement);
		}
		/// <summary>
		/// Removes all allowed values of one rule with a single RuleId condition, unlike Delete,
		/// which removes one row by its AllowedValueId.
		/// </summary>
		public void DeleteAllowedValuesInRule(int iRuleId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(RuleAllowedValueAccess.GetTableName());
			objDeleteStatement.SetCondition(RuleAllowedValueAccess.RuleId+" = "+iRuleId);

			this.m_objDbProvider.Delete(objDeleteStatement);
		}
		public static string GetTableName()
		{
			return "ITA_Rule_AllowedValue";
		}
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
            StringBuilder sqlStatement = new StringBuilder("SELECT ");
            // Produces SELECT ITA_Rule_AllowedValue.AllowedValueId AS
            // AllowedValueId,ITA_Rule_AllowedValue.RuleId AS
            // RuleId,ITA_Rule_AllowedValue.AllowedValue AS AllowedValue FROM
            // ITA_Rule_AllowedValue, followed by the filter text.
            sqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleAllowedValueAccess.AllowedValueId);
            sqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName(), RuleAllowedValueAccess.RuleId);
            sqlStatement.AppendFormat("{0}.{1} AS {1}", GetTableName(), RuleAllowedValueAccess.AllowedValue);
            sqlStatement.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
            SqlStatement statement = new SqlStatement(sqlStatement);
            return statement;
		}
		public static string AllowedValueId = "AllowedValueId";
		public static string RuleId = "RuleId";
		public static string AllowedValue = "AllowedValue";
	}
}
