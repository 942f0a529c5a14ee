/*
 * Reads field allowed values as FieldId/AllowedValue rows. They come either from the
 * ITA_V_FieldAllowValue view filtered by field id, or, for state names, from a join of workflow
 * states through issue types to projects.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class ConditionAllowedValueAccess
	{
		private DbProvider m_objDbProvider;
		public DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}
		public ConditionAllowedValueAccess(DbProvider objDbProvider)
		{
			this.m_objDbProvider = objDbProvider;
		}
		public DataResultTable SelectByFieldId(int iFieldId)
		{
			string sqlJoinFilter = " WHERE "+ConditionAllowedValueAccess.FieldId+" = "+iFieldId;
			SqlStatement objSqlStatement = GetSelectStatement(sqlJoinFilter);

			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}
		public DataResultTable SelectStatesInAllProjects()
		{
			// Emits the constant 4 as FieldId on every row, so the result has the same two columns
			// as SelectByFieldId. DISTINCT folds a state name shared by several issue types or
			// projects into one row, and IsTemplate = 0 leaves out template projects.
			string sql = "SELECT DISTINCT "+4+" AS "+ConditionAllowedValueAccess.FieldId+",ITA_WorkflowState.StateName AS "+ConditionAllowedValueAccess.AllowedValue+@" FROM ITA_WorkflowState INNER JOIN
						ITA_IssueType ON 
						ITA_WorkflowState.IssueTypeId = ITA_IssueType.IssueTypeId INNER JOIN
						ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId
					WHERE (ITA_Project.IsTemplate = 0)	";
			SqlStatement objSqlStatement = new SqlStatement(sql);

			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}
		public static string GetViewName()
		{
			return  "ITA_V_FieldAllowValue";
		}
		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
            StringBuilder sqlStatement = new StringBuilder("SELECT ");
		    // Yields SELECT ITA_V_FieldAllowValue.FieldId AS FieldId,
		    // ITA_V_FieldAllowValue.AllowedValue AS AllowedValue FROM ITA_V_FieldAllowValue,
		    // followed by the filter text.
		    sqlStatement.AppendFormat("{0}.{1} AS {1}, ", GetViewName(), ConditionAllowedValueAccess.FieldId);
		    sqlStatement.AppendFormat("{0}.{1} AS {1} ", GetViewName(), ConditionAllowedValueAccess.AllowedValue);
		    sqlStatement.AppendFormat(" FROM {0} {1}", GetViewName(), sqlJoinFilter);
            SqlStatement statement = new SqlStatement(sqlStatement);
		    return statement;
		}
		public static string FieldId = "FieldId";
		public static string AllowedValue = "AllowedValue";
	}
}
