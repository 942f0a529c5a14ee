/*
 * Loads the field rules attached to a set of workflow transitions for one issue type, reading from
 * the ITA_V_WorkflowTransitionFieldRule view. The issue type is fixed per instance, while each
 * call to GetWorkflowTransitionRuleTable passes the transition ids. GetSelectFromView turns those
 * ids into an IN list and builds the whole SELECT, taking its column names from RuleAccess,
 * WorkflowTransitionAccess and RuleTypeAccess.
 */
using System;
using System.Text;
using System.Data.SqlClient;

using Dynamsoft.ITA.Framework;

///<summary>
///ITA_V_WorkflowTransitionFieldRule View Data Access Layer.
///</summary>
namespace Dynamsoft.ITA.DataAccess
{
	public class WorkflowTransitionRuleAccess
	{
		/// <summary>
		/// Fixed at construction; every query built by this instance filters on this issue type.
		/// </summary>
		private int m_iIssueTypeId;
		private DbProvider m_objDbProvider;

		private static string GetViewName()
		{
			return "ITA_V_WorkflowTransitionFieldRule";
		}

		public WorkflowTransitionRuleAccess(int iIssueTypeId, DbProvider objDbProvider)
		{
			AssertHelper.AssertNotNull( objDbProvider, "DbProvider" );
			m_iIssueTypeId = iIssueTypeId;
			m_objDbProvider = objDbProvider;
		}

       public DataResultTable GetWorkflowTransitionRuleTable(IntArray aryTransitionId)
		{
			return m_objDbProvider.SelectTable( GetSelectFromView( aryTransitionId ) );
		}

		private SqlStatement GetSelectFromView(IntArray aryTransitionId)
		{
			// bStart keeps the comma off the first id, so ids 3, 8, 12 become "3,8,12"; an empty
			// array leaves the list empty and the clause reads "in ()".
			bool bStart = true;
			StringBuilder sbTransition = new StringBuilder("");
			foreach( int iTransitionId in aryTransitionId )
			{
				if( bStart )
				{
					sbTransition.AppendFormat( "{0}", iTransitionId );
					bStart = false;
				}
				else
				{
					sbTransition.AppendFormat( ",{0}", iTransitionId );
				}
			}

			StringBuilder sqlSelect = new StringBuilder("SELECT ");
			sqlSelect.AppendFormat( "{0},", RuleAccess.RuleId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.RuleType );
			sqlSelect.AppendFormat( "{0},", RuleAccess.ValueType );
			sqlSelect.AppendFormat( "{0},", RuleAccess.FieldConfigurationId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.FromFieldId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.ConstantUserorGroupId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.ConstantValue );
			sqlSelect.AppendFormat( "{0},", RuleAccess.ParentRuleId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.ConditionFieldId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.IsExpand );
			sqlSelect.AppendFormat( "{0},", RuleAccess.IsShowGroup );
			sqlSelect.AppendFormat( "{0},", RuleAccess.FieldId );
			sqlSelect.AppendFormat( "{0},", RuleAccess.FromType );
			// Selecting the transition id lets each returned rule row be matched to its
			// transition.
			sqlSelect.AppendFormat( "{0}" , WorkflowTransitionAccess.WorkflowTransitionId );
			sqlSelect.AppendFormat(" FROM {0}", GetViewName());
			sqlSelect.AppendFormat(" WHERE {0}={1}", RuleAccess.IssueTypeId, m_iIssueTypeId );
			sqlSelect.AppendFormat(" AND {0} in ({1})", WorkflowTransitionAccess.WorkflowTransitionId, sbTransition.ToString() );
			// Rows come grouped by transition, then by field, then by the operate order of the
			// rule type.
			sqlSelect.AppendFormat( " ORDER BY {0},{1},{2}", WorkflowTransitionAccess.WorkflowTransitionId, RuleAccess.FieldId, RuleTypeAccess.OperateOrder );
			
			SqlStatement objSqlStatement = new SqlStatement(sqlSelect);
			return objSqlStatement;
		}
	}
}
