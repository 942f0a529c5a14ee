/*
 * Queries the workflow of one issue type, fixed at construction, together with the provider. Two
 * methods read the ITA_V_Workflow view with the same seven columns: one fetches the transition
 * whose origin state id is 0, the other fetches the transitions leaving a given state. A third
 * checks the transitions table to see whether any transition starts or ends at a state, and a
 * fourth lists the issue type's states by name. Column names come from static fields of other
 * access classes, and each call builds and runs its own statement.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// WorkflowAccess
    /// </summary>
    public class WorkflowAccess
    {
        /// <summary>
        /// Issue type that every query filters on; it cannot change after construction.
        /// </summary>
        private int m_iIssueTypeId;
        private DbProvider m_objDbProvider;
        /// <summary>
        /// Public so other code can name the same view that the two transition queries read.
        /// </summary>
        public static string GetViewName()
        {
            return "ITA_V_Workflow";
        }

        /// <summary>
        /// The provider is asserted non-null here, and each query method asserts it again before
        /// use.
        /// </summary>
        public WorkflowAccess(int iIssueTypeId, DbProvider objDbProvider)
        {
            // check parameters.ex:DbProvider
            AssertHelper.AssertNotNull(objDbProvider, "DbProvider");

            m_iIssueTypeId = iIssueTypeId;
            m_objDbProvider = objDbProvider;
        }
        
        /// <summary>
        /// Get first transitions when issue was created.
        /// </summary>
        /// <returns></returns>
        public DataResultRow GetFirstTransitionWhenCreateIssue()
        {
            AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

            // The column list is the same as in GetNextWorkflowTransitions, and the two state name
            // columns come from the view rather than from the transitions table.
            System.Text.StringBuilder strBuilder = new StringBuilder("SELECT ");

            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.WorkflowTransitionId);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.TransitionName);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.OrigWorkflowStateId);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.DestWorkflowStateId);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.IssueTypeId);
            strBuilder.AppendFormat("{0},", OrigWorkflowStateName);
            strBuilder.AppendFormat("{0}", DestWorkflowStateName);

            strBuilder.AppendFormat(" FROM {0}", GetViewName());
            strBuilder.AppendFormat(" WHERE {0}={1}", RuleAccess.IssueTypeId, m_iIssueTypeId);
            // Only transitions whose origin state id is 0 are selected, with no current state
            // given by the caller.
            strBuilder.AppendFormat(" AND {0}=0", WorkflowTransitionAccess.OrigWorkflowStateId);
           
            SqlStatement objSqlStatement = new SqlStatement(strBuilder);

            DataResultTable objDataResultTable = m_objDbProvider.SelectTable(objSqlStatement);
            DataResultRow objDataResultRow = null;
            // A null table or zero rows both give null; exactly one row is returned; more than one
            // row goes to AssertHelper.Assert(false, ...) instead of choosing one of them.
            if (objDataResultTable != null)
            {
                int iCount = objDataResultTable.GetRows().Count;
                if (iCount == 1)
                    objDataResultRow = objDataResultTable.GetRow(0);
                else if (iCount == 0)
                    objDataResultRow = null;
                else
                    AssertHelper.Assert(false, "Error getting first transition when create issue.");
            }
            return objDataResultRow;
        }
        /// <summary>
        /// Current state 5, for example, returns every transition of this issue type whose origin
        /// state id is 5, or an empty table if there is none.
        /// </summary>
        public DataResultTable GetNextWorkflowTransitions(int iCurrentWorkflowStateId)
        {
            AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

            System.Text.StringBuilder strBuilder = new StringBuilder("SELECT ");

            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.WorkflowTransitionId);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.TransitionName);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.OrigWorkflowStateId);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.DestWorkflowStateId);
            strBuilder.AppendFormat("{0},", WorkflowTransitionAccess.IssueTypeId);
            strBuilder.AppendFormat("{0},", OrigWorkflowStateName);
            strBuilder.AppendFormat("{0}", DestWorkflowStateName);

            strBuilder.AppendFormat(" FROM {0}", GetViewName());
            strBuilder.AppendFormat(" WHERE {0}={1}", RuleAccess.IssueTypeId, m_iIssueTypeId);
            strBuilder.AppendFormat(" AND {0}={1}", WorkflowTransitionAccess.OrigWorkflowStateId, iCurrentWorkflowStateId);
            // The current state id is an int, so only digits are added to the WHERE clause.
            SqlStatement objSqlStatement = new SqlStatement(strBuilder.ToString());
            
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// If issue is the in middle of its' workflow the function will
        /// return false. Otherwise return true.
        /// </summary>
        /// <returns></returns>
        public bool IsStandAloneWorkflowState(int iCurrentWorkflowStateId)
        {
            // Reads the transitions table instead of the view, because only transition ids are
            // needed.
            AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

            System.Text.StringBuilder strBuilder = new StringBuilder("SELECT ");

            strBuilder.AppendFormat("{0}",WorkflowTransitionAccess.WorkflowTransitionId);

            strBuilder.AppendFormat(" FROM {0}", WorkflowTransitionAccess.GetTableName());
            strBuilder.AppendFormat(" WHERE {0}={1}", WorkflowTransitionAccess.IssueTypeId, m_iIssueTypeId);
            // Placeholder {2} is used twice, so both columns are compared with the same id; for
            // state 5 a transition matches if it starts at 5 or ends at 5.
            strBuilder.AppendFormat(" AND ({0}={2} OR {1}={2})",
                                                    WorkflowTransitionAccess.OrigWorkflowStateId,
                                                    WorkflowTransitionAccess.DestWorkflowStateId,
                                                    iCurrentWorkflowStateId);
            SqlStatement objSqlStatement = new SqlStatement(strBuilder.ToString());

            DataResultTable objReturnTable = m_objDbProvider.SelectTable( objSqlStatement );
            // A null table or an empty result means no transition touches the state, which gives
            // true; a single matching row gives false.
            if( objReturnTable == null || objReturnTable.GetRows().Count <= 0 )
                return true;
            else
                return false;
        }
        /// <summary>
        /// Column names for the state names in ITA_V_Workflow; they are defined here because the
        /// transitions table has no such columns.
        /// </summary>
        public static string OrigWorkflowStateName =            "OrigWorkflowStateName";
        public static string DestWorkflowStateName =            "DestWorkflowStateName";

        /// <summary>
        /// Get all work flow state ordered by name for combobox and so on.
        /// </summary>
        /// <returns></returns>
        public DataResultTable GetWorkflowStateListOrderByName( )
        {
            // Returns the id and name of every workflow state of this issue type, sorted by name,
            // whether or not any transition uses the state.
            AssertHelper.AssertNotNull(m_objDbProvider, "DbProvider");

            System.Text.StringBuilder strBuilder = new StringBuilder("SELECT ");

            strBuilder.AppendFormat("{0},", WorkflowStateAccess.WorkflowStateId);
            strBuilder.AppendFormat("{0}", WorkflowStateAccess.StateName);

            strBuilder.AppendFormat(" FROM {0}", WorkflowStateAccess.GetTableName());
            strBuilder.AppendFormat(" WHERE {0}={1}", WorkflowStateAccess.IssueTypeId, m_iIssueTypeId);
            strBuilder.AppendFormat(" ORDER BY {0}", WorkflowStateAccess.StateName );

            SqlStatement objSqlStatement = new SqlStatement(strBuilder.ToString());

            return m_objDbProvider.SelectTable(objSqlStatement);
        }
    }
}
