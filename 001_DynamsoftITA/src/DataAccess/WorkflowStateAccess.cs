/*
 * Reads and writes workflow states in ITA_WorkflowState, each a state name tied to an issue type,
 * through the injected DbProvider. Most selects go through GetSelectStatement, which builds a
 * fixed column list and appends WHERE text supplied by the caller. SelectStateValue instead
 * queries ITA_Issue_History directly. Insert gets a new id from SequenceAccess before adding the
 * row and returns it. Update and Delete each target one row by WorkflowStateId.
 */
using System;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Summary description for WorkflowStateAccess.
	/// </summary>
	public class WorkflowStateAccess
	{
		
		private Framework.DbProvider m_objDbProvider;
		public Framework.DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}
		public WorkflowStateAccess(Framework.DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		public Framework.DataResultTable SelectStateValue(int iIssueTypeId)
		{
			// Reads the State column from ITA_Issue_History, not from this class's table, for
			// every history row of the given issue type. There is no DISTINCT, so repeated states
			// come back repeatedly.
			string sql= "Select State From ITA_Issue_History Where IssueTypeId= " + iIssueTypeId;
			Framework.SqlStatement stmt = new Framework.SqlStatement(sql); 
			return m_objDbProvider.SelectTable(stmt);
			
		}
		public Framework.DataResultTable SelectById(int iWorkflowStateId)
		{
			Framework.SqlStatement stmt = GetSelectStatement(" Where WorkflowStateId = " + iWorkflowStateId);
			return m_objDbProvider.SelectTable(stmt);
		}

		public Framework.DataResultTable SelectByName(string strStateName, int iIssueTypeId)
		{
			// The filter keeps the {0} and {1} placeholders, and the two DbParameters are added in
			// that order: name first, then issue type. Binding them to the placeholders is left to
			// SqlStatement and DbProvider.
			Framework.SqlStatement stmt = GetSelectStatement(" Where StateName = {0} and IssueTypeId={1}");
			stmt.AddDbParameter(new Framework.DbParameter(WorkflowStateAccess.StateName,strStateName));
			stmt.AddDbParameter(new Framework.DbParameter(WorkflowStateAccess.IssueTypeId,iIssueTypeId));
			return m_objDbProvider.SelectTable(stmt);
		}
		
		public Framework.DataResultTable GetList(int iIssueTypId)
		{
			// Returns all states of one issue type in whatever order the database yields, since no
			// ORDER BY is added.
			Framework.SqlStatement stmt = GetSelectStatement(" Where IssueTypeId = " + iIssueTypId);
			return m_objDbProvider.SelectTable(stmt);
		}
	
		public int Insert(string strStateName, int iIssueTypeId)
		{
			int iNewId = Framework.SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

			Framework.AddStatement stmt = new Framework.AddStatement();
			stmt.SetTableName(GetTableName());
			stmt.AddDbParameter(new Framework.DbParameter(WorkflowStateAccess.WorkflowStateId, iNewId));
			// The name is sent as NVarChar with size 256, the same type and size that Update uses
			// for this column.
			stmt.AddDbParameter(new Framework.DbParameter(WorkflowStateAccess.StateName, Framework.DBTYPE.NVarChar,256, strStateName));
			stmt.AddDbParameter(new Framework.DbParameter(WorkflowStateAccess.IssueTypeId, iIssueTypeId));

			m_objDbProvider.Add(stmt);

			return iNewId;
		}
	
		public void Update(int iWorkflowStateId, string strStateName)
		{
			Framework.UpdateStatement stmt = new Framework.UpdateStatement();
			stmt.SetTableName(GetTableName());
			// Only the name is changed; the state keeps the issue type it was inserted with.
			stmt.SetCondition(WorkflowStateId + " = " + iWorkflowStateId);
			stmt.AddDbParameter(new Framework.DbParameter(WorkflowStateAccess.StateName, Framework.DBTYPE.NVarChar,256,strStateName));

			m_objDbProvider.Update(stmt);
		}

		public void Delete(int iWorkflowStateId) 
		{
			Framework.DeleteStatement stmt = new Framework.DeleteStatement();
			stmt.SetTableName(GetTableName());
			stmt.SetCondition(WorkflowStateId + " = " + iWorkflowStateId);
			m_objDbProvider.Delete(stmt);
		}
		
		public static String GetTableName()
		{
			return "ITA_WorkflowState";
		}
		
		static public String WorkflowStateId = "WorkflowStateId";
		
		static public String IssueTypeId = "IssueTypeId";

		static public String StateName = "StateName";
		private Framework.SqlStatement GetSelectStatement(string sqlJoinFilter) 
		{
			StringBuilder strBuilder = new StringBuilder("SELECT ");
			
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(),WorkflowStateId);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(),IssueTypeId);
			strBuilder.AppendFormat("{0}.{1} AS {1}", GetTableName(),StateName);
			strBuilder.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			Framework.SqlStatement stmt = new Framework.SqlStatement(strBuilder); 
			return stmt;			
		}
	}
}
