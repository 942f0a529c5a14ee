/*
 * Keeps the ITA_WorkflowTransition table, where each row is a named move from an origin workflow
 * state to a destination state within one issue type. Lookups by id or by issue type go through
 * GetSelectStatement, which lists the five columns and appends the caller's filter. Insert, Update
 * and Delete build statement objects and pass them to the DbProvider given at construction.
 */
using System;
using Dynamsoft.ITA.Framework;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
    public class WorkflowTransitionAccess
    {
        #region Private Data Member
        private DbProvider m_objDbProvider;

        #endregion
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        #region Constructor
        public WorkflowTransitionAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }
        #endregion

        public DataResultTable SelectById(int iWorkflowTransitionId)
        {
            SqlStatement sqlStr = this.GetSelectStatement(" Where " + WorkflowTransitionId + " = " + iWorkflowTransitionId);

            return m_objDbProvider.SelectTable(sqlStr);
        }


        public DataResultTable GetList(int iIssueTypId)
        {
            SqlStatement sqlStr = this.GetSelectStatement(" Where " + IssueTypeId + " = " + iIssueTypId);

            return m_objDbProvider.SelectTable(sqlStr);
        }

        public int Insert(string strTransitionName, int iOrigWorkflowStateId, int iDestWorkflowStateId, int iIssueTypeId)
        {
            // New ids are drawn from SequenceAccess for this table and returned to the caller once
            // the row is added.
            int iNew_Id = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

            AddStatement add = new AddStatement();
            add.SetTableName(GetTableName());
            add.AddDbParameter(new DbParameter(WorkflowTransitionId, iNew_Id));
            // The name is sent as an NVarChar parameter sized 256, the same size Update uses.
            add.AddDbParameter(new DbParameter(TransitionName, DBTYPE.NVarChar, 256, strTransitionName));
            add.AddDbParameter(new DbParameter(OrigWorkflowStateId, iOrigWorkflowStateId));
            add.AddDbParameter(new DbParameter(DestWorkflowStateId, iDestWorkflowStateId));
            add.AddDbParameter(new DbParameter(IssueTypeId, iIssueTypeId));

            m_objDbProvider.Add(add);

            return iNew_Id;
        }

        public void Update(int iWorkflowTransitionId, string strTransitionName, int iOrigWorkflowStateId, int iDestWorkflowStateId)
        {
            UpdateStatement upd = new UpdateStatement();
            upd.SetTableName(GetTableName());
            // The condition matches on the key alone, so only the named transition changes;
            // IssueTypeId is not among the parameters, so a transition keeps the issue type it was
            // inserted with.
            upd.SetCondition((WorkflowTransitionId + " = " + iWorkflowTransitionId));
            upd.AddDbParameter(new DbParameter(TransitionName, DBTYPE.NVarChar, 256, strTransitionName));
            upd.AddDbParameter(new DbParameter(OrigWorkflowStateId, iOrigWorkflowStateId));
            upd.AddDbParameter(new DbParameter(DestWorkflowStateId, iDestWorkflowStateId));

            m_objDbProvider.Update(upd);
        }

        public void Delete(int iWorkflowTransitionId)
        {
            DeleteStatement del = new DeleteStatement();
            del.SetTableName(GetTableName());
            del.SetCondition((WorkflowTransitionId + " = " + iWorkflowTransitionId));

            m_objDbProvider.Delete(del);
        }


        public static string GetTableName()
        {
            return "ITA_WorkflowTransition";
        }


        private SqlStatement GetSelectStatement(String sqlJoinFilter)
        {
            StringBuilder sb = new StringBuilder("SELECT ");

            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), WorkflowTransitionId);
            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId);
            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), TransitionName);
            sb.AppendFormat("{0}.{1} AS {1},", GetTableName(), OrigWorkflowStateId);
            sb.AppendFormat("{0}.{1} AS {1}", GetTableName(), DestWorkflowStateId);

            // For id 7, SelectById yields SELECT ITA_WorkflowTransition.WorkflowTransitionId AS
            // WorkflowTransitionId, ... FROM ITA_WorkflowTransition  Where WorkflowTransitionId =
            // 7; the double space comes from the filter's own leading space.
            sb.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement sqlStr = new SqlStatement(sb);
            return sqlStr;
        }


        /// <summary>
        /// Column names used in every generated statement; they are static but not readonly, so
        /// assigning one changes the SQL of all later calls.
        /// </summary>
        public static string WorkflowTransitionId = "WorkflowTransitionId";
        public static string IssueTypeId = "IssueTypeId";
        public static string TransitionName = "TransitionName";
        public static string OrigWorkflowStateId = "OrigWorkflowStateId";
        public static string DestWorkflowStateId = "DestWorkflowStateId";

    }
}
