/*
 * Loads, for one project, flat result tables that pair each issue type with its field
 * configurations, workflow transitions, workflow states or transition field configurations. Each
 * method puts the project id into a fixed SELECT, wraps it in a SqlStatement and runs it through
 * the DbProvider given to the constructor, returning the provider's DataResultTable. Every query
 * sorts by issue type name first, so rows for the same issue type name come together, then by the
 * child name. The methods share nothing but the provider and can be called in any order.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// A helper class used to load from database.    
    /// </summary>
    public class ProjectTreeAccess
    {
        /// <summary>
        /// Provider used by all four queries; it is set once in the constructor and not checked for
        /// null here.
        /// </summary>
        private DbProvider m_objDbProvider;
        public ProjectTreeAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }
        /// <summary>
        /// Joins field configurations to issue types by matching IssueTypeOrStateOrTransitionId
        /// against IssueTypeId, and keeps only configurations with FromType = 1.
        /// </summary>
        public DataResultTable LoadFieldConfiguration(int iProjectId)
        {
            // iProjectId is an int, so the concatenation adds only digits; for example 12 gives
            // "WHERE ITA_IssueType.ProjectId = 12".
            String strSqlStatement = " SELECT ITA_IssueType.IssueTypeId AS IssueTypeId, " +
                " ITA_FieldConfiguration.FieldConfigurationId AS FieldConfigurationId, " +
                " ITA_Field.[Name] AS FieldName, " +
                " ITA_Field.CanAddRules AS CanAddRules " +
                " FROM ITA_IssueType INNER JOIN ITA_FieldConfiguration " +
                " ON ITA_IssueType.IssueTypeId = ITA_FieldConfiguration.IssueTypeOrStateOrTransitionId " +
                " INNER JOIN ITA_Field ON " +
                " ITA_FieldConfiguration.FieldId = ITA_Field.FieldId " +
                " WHERE ITA_IssueType.ProjectId = " + iProjectId +
                " AND ITA_FieldConfiguration.FromType = 1 " +
                " ORDER BY ITA_IssueType.IssueTypeName, ITA_Field.[Name] ";
            SqlStatement objSqlStatement = new SqlStatement(strSqlStatement);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        /// <summary>
        /// Lists the transitions of each issue type in the project, sorted by issue type name and
        /// then transition name; the inner join drops issue types that have no transitions.
        /// </summary>
        public DataResultTable LoadTransitions(int iProjectId)
        {
            String strSqlStatement = " SELECT ITA_IssueType.IssueTypeId AS IssueTypeId, " +
                " ITA_WorkflowTransition.WorkflowTransitionId AS WorkflowTransitionId, " +
                " ITA_WorkflowTransition.TransitionName AS TransitionName " +
                " FROM ITA_IssueType INNER JOIN ITA_WorkflowTransition " +
                " ON ITA_WorkflowTransition.IssueTypeId = ITA_IssueType.IssueTypeId " +
                " WHERE ITA_IssueType.ProjectId = " + iProjectId +
                " ORDER BY ITA_IssueType.IssueTypeName, ITA_WorkflowTransition.TransitionName ";

            SqlStatement objSqlStatement = new SqlStatement(strSqlStatement);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        /// <summary>
        /// Same shape as LoadTransitions but for workflow states; the brackets around the WHERE
        /// condition do not change its result.
        /// </summary>
        public DataResultTable LoadStates(int iProjectId)
        {
            String strSqlStatement = " SELECT ITA_IssueType.IssueTypeId AS IssueTypeId, " +
                " ITA_WorkflowState.WorkflowStateId AS WorkflowStateId, " +
                " ITA_WorkflowState.StateName AS StateName " +
                " FROM ITA_IssueType INNER JOIN ITA_WorkflowState " +
                " ON ITA_WorkflowState.IssueTypeId = ITA_IssueType.IssueTypeId " +
                " WHERE (ITA_IssueType.ProjectId = " + iProjectId + ")" +
                " ORDER BY ITA_IssueType.IssueTypeName, ITA_WorkflowState.StateName ";

            SqlStatement objSqlStatement = new SqlStatement(strSqlStatement);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        /// <summary>
        /// Here IssueTypeOrStateOrTransitionId is matched against the transition id with FromType =
        /// 3, and the ordering puts transition name between issue type name and field name.
        /// </summary>
        public DataResultTable LoadTransitionFields(int iProjectId)
        {
            String strSqlStatement = " SELECT ITA_IssueType.IssueTypeId AS IssueTypeId, " +
                " ITA_WorkflowTransition.WorkflowTransitionId AS WorkflowTransitionId, " +
                " ITA_FieldConfiguration.FieldConfigurationId AS FieldConfigurationId, ITA_Field.[Name] AS FieldName " +
                " FROM ITA_IssueType INNER JOIN ITA_WorkflowTransition on ITA_WorkflowTransition.IssueTypeId = ITA_IssueType.IssueTypeId " +
                " INNER JOIN ITA_FieldConfiguration on ITA_WorkflowTransition.WorkflowTransitionId = ITA_FieldConfiguration.IssueTypeOrStateOrTransitionId " +
                " INNER JOIN ITA_Field on ITA_FieldConfiguration.FieldId = ITA_Field.FieldId " +
                " WHERE ITA_IssueType.ProjectId = " + iProjectId +
                " AND ITA_FieldConfiguration.FromType = 3 " +
                " ORDER BY ITA_IssueType.IssueTypeName, ITA_WorkflowTransition.TransitionName, " +
                " ITA_Field.[Name] ";

            SqlStatement objSqlStatement = new SqlStatement(strSqlStatement);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
    }
}
