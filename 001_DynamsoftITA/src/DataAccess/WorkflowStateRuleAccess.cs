/*
 * Reads the field rules attached to workflow states for one issue type from the view
 * ITA_V_WorkflowStateFieldRule. The public GetWorkflowStateRuleTable runs the statement built by
 * the private GetSelectFromView on the provider fixed in the constructor. Column names come from
 * static fields of RuleAccess and WorkflowStateAccess, and the rows are sorted so that all rules
 * for one state and field come together.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// WorkflowStateRuleAccess
    /// </summary>
    public class WorkflowStateRuleAccess
    {
        /// <summary>
        /// Issue type used in the WHERE clause; it is set once in the constructor.
        /// </summary>
        private int m_iIssueTypeId;
        private DbProvider m_objDbProvider;
        private static string GetViewName()
        {
            return "ITA_V_WorkflowStateFieldRule";
        }

        /// <summary>
        /// The provider is asserted non-null only here, and GetWorkflowStateRuleTable uses it
        /// without another check.
        /// </summary>
        public WorkflowStateRuleAccess(int iIssueTypeId, DbProvider objDbProvider)
        {
            // check parameters.ex:DbProvider
            AssertHelper.AssertNotNull(objDbProvider, "DbProvider");           

            m_iIssueTypeId = iIssueTypeId;
            m_objDbProvider = objDbProvider;
        }
        /// <summary>
        /// Get workflow State Rule list.
        /// Select * from ITA_V_WorkflowStateFieldRule
        /// </summary>
        /// <returns></returns>
        public DataResultTable GetWorkflowStateRuleTable()
        {
            // Builds a new statement on every call, so each call reads the current rows.
            return m_objDbProvider.SelectTable(GetSelectFromView());
        }
        private SqlStatement GetSelectFromView()
        {
            System.Text.StringBuilder strBuilder = new StringBuilder("SELECT ");            
            // Add column names.
            strBuilder.AppendFormat("{0},", RuleAccess.RuleId);
            strBuilder.AppendFormat("{0},", RuleAccess.RuleType);
            strBuilder.AppendFormat("{0},", RuleAccess.ValueType);
            strBuilder.AppendFormat("{0},", RuleAccess.FieldConfigurationId);
            strBuilder.AppendFormat("{0},", RuleAccess.FromFieldId);
            strBuilder.AppendFormat("{0},", RuleAccess.ConstantUserorGroupId);
            strBuilder.AppendFormat("{0},", RuleAccess.ConstantValue);
            strBuilder.AppendFormat("{0},", RuleAccess.ParentRuleId);
            strBuilder.AppendFormat("{0},", RuleAccess.ConditionFieldId);
            strBuilder.AppendFormat("{0},", RuleAccess.IsExpand);
            strBuilder.AppendFormat("{0},", RuleAccess.IsShowGroup);            
            strBuilder.AppendFormat("{0},", RuleAccess.FieldId);
            strBuilder.AppendFormat("{0},", RuleAccess.FromType);            
            strBuilder.AppendFormat("{0},", WorkflowStateAccess.WorkflowStateId);
            // The last selected column has no trailing comma so the FROM clause can follow it.
            strBuilder.AppendFormat("{0}", WorkflowStateAccess.StateName);   

            strBuilder.AppendFormat(" FROM {0}", GetViewName());

            //Add conditions
            strBuilder.AppendFormat(" WHERE {0}={1}",RuleAccess.IssueTypeId, m_iIssueTypeId);
            // Sorts by state, then field, then RuleTypeAccess.OperateOrder; the rule type order is
            // used for sorting but is not among the selected columns.
            strBuilder.AppendFormat(" ORDER BY {0},{1},{2}", 
                                     WorkflowStateAccess.WorkflowStateId,
                                     RuleAccess.FieldId, 
                                     RuleTypeAccess.OperateOrder);

            SqlStatement objSqlStatement = new SqlStatement(strBuilder.ToString());
            return objSqlStatement;
        }
    }
}
