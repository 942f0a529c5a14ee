/*
 * Builds an in-memory picture of one issue type: its name, its owning project or template id, its
 * fields as a FieldNodeArray, the field rules attached to those fields as trees, and a
 * WorkflowNode. All of this is read through one DbProvider inside a transaction that the
 * constructor opens. The field array must exist before LoadFieldRuleNodes runs, and both must come
 * before the WorkflowNode. The WorkflowNode is handed this node, so it can read the loaded fields
 * and rules through the getters.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class IssueTypeNode
	{
		DbProvider m_objDbProvider;
		int m_iIssueTypeId;
		int m_iProjectId;
		string m_strIssueTypeName;
		int m_iCurrentUserId;
		WorkflowNode m_objWorkflowNode;
		FieldNodeArray m_aryFieldNodeArray;

		public IssueTypeNode(bool isCreateIssue, string currentStateName, int iIssueTypeId, int iCurrentUserId, DbProvider objDbProvider)
		{
			AssertHelper.AssertNotNull(objDbProvider, "DbProvider");
			m_iIssueTypeId = iIssueTypeId;
			m_iCurrentUserId = iCurrentUserId;
			m_objDbProvider = objDbProvider;

            try
            {
                objDbProvider.BeginTransaction();

                IssueType objIssueType = new IssueType(iIssueTypeId, m_objDbProvider);
                m_strIssueTypeName = objIssueType.GetName();
                m_iProjectId = objIssueType.GetProjectOrTemplateId();

                m_aryFieldNodeArray = new FieldNodeArray(iIssueTypeId, m_objDbProvider);

                // Rules attach to nodes already in m_aryFieldNodeArray, so this call must follow
                // that array's construction. WorkflowNode receives this, so it is built last, once
                // the fields and rules are in place.
                LoadFieldRuleNodes();
                m_objWorkflowNode = new WorkflowNode(isCreateIssue, currentStateName, this, objDbProvider);

                objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                objDbProvider.RollbackTransaction();
                if (m_strIssueTypeName == null)
                {
                    m_strIssueTypeName = "";
                }
                throw new ITAException("issue type \"" + m_strIssueTypeName + "\"", objException);
            }
            catch (System.Exception objException)
            {
                objDbProvider.RollbackTransaction();
                throw objException;
            }
		}

		public int GetCurrentUserId()
		{
			return m_iCurrentUserId;
		}

		public int GetProjectId()
		{
			return m_iProjectId;
		}

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public string GetIssueTypeName()
		{
			return m_strIssueTypeName;
		}

		public WorkflowNode GetWorkflowNode()
		{
			return m_objWorkflowNode;
		}

		public FieldNodeArray GetFieldNodeArray()
		{
			return m_aryFieldNodeArray;
		}

		private void LoadFieldRuleNodes()
		{
			// With no fields there is nothing to attach rules to, so the rule table is not read at
			// all.
			if (m_aryFieldNodeArray.Count > 0)
            {
				FieldRuleNodeArray aryChildFieldRuleNodeArray = new FieldRuleNodeArray();
				Hashtable hashRuleId = new Hashtable();
                IssueTypeRuleAccess objRuleAccess = new IssueTypeRuleAccess(m_iIssueTypeId, m_objDbProvider);

                DataResultTable objRuleTable = objRuleAccess.GetIssueTypeRuleTable();
                foreach (DataResultRow objRuleRow in objRuleTable.GetRows())
                {
					EnumFieldRuleType enumRuleType = (EnumFieldRuleType)objRuleRow.GetInt32(RuleAccess.RuleType);
					int iParentRuleId = objRuleRow.GetInt32(RuleAccess.ParentRuleId);
					
					// When and WhenNot rules are handled specially. One with a positive parent id
					// is promoted to a top-level rule on its field by resetting its parent to 0.
					// One whose parent is already 0 is skipped entirely.
					if (enumRuleType == EnumFieldRuleType.enumWhen || 
                        enumRuleType == EnumFieldRuleType.enumWhenNot)
                    {
						if (iParentRuleId > 0)
                        {
							iParentRuleId = 0;
						}
                        else if (iParentRuleId == 0)
                        {
							continue;
						}
                        else
                        {
							AssertHelper.Assert(false, "Error parent Id.");
						}
					}

					int iFieldId = objRuleRow.GetInt32(RuleAccess.FieldId);
					EnumFieldsConfigurationFromType enumFromType = (EnumFieldsConfigurationFromType)objRuleRow.GetInt32(RuleAccess.FromType);
					int iRuleId = objRuleRow.GetInt32(RuleAccess.RuleId);
					int iValueType = objRuleRow.GetInt32(RuleAccess.ValueType);
					int iFieldConfigurationId = objRuleRow.GetInt32(RuleAccess.FieldConfigurationId);
					int iFromFieldId = objRuleRow.GetInt32(RuleAccess.FromFieldId);
					int iConstantUserorGroupId = objRuleRow.GetInt32(RuleAccess.ConstantUserorGroupId);
					string strConstantValue = objRuleRow.GetString(RuleAccess.ConstantValue);
					int iConditionFieldId = objRuleRow.GetInt32(RuleAccess.ConditionFieldId);
					bool bIsExpand = objRuleRow.GetBoolean(RuleAccess.IsExpand);
					bool bIsShowGroup = objRuleRow.GetBoolean(RuleAccess.IsShowGroup);
					FieldRuleNode objFieldRuleNode;
					objFieldRuleNode = new FieldRuleNode(iRuleId, enumRuleType, iValueType, iFieldConfigurationId, iFromFieldId, iConstantUserorGroupId, strConstantValue, iParentRuleId, iConditionFieldId, bIsExpand, bIsShowGroup, iFieldId, enumFromType);
					// Every kept rule is indexed by id so the second pass can find parents; a
					// duplicate rule id makes Hashtable.Add throw.
					hashRuleId.Add(iRuleId, objFieldRuleNode);

					// Children are set aside instead of linked now, because a child's row may come
					// before its parent's row in the table.
					if (iParentRuleId > 0)
                    {
						aryChildFieldRuleNodeArray.Add(objFieldRuleNode);
					}
                    else if (iParentRuleId == 0)
                    {
						// A top-level rule whose field is not in this issue type's field list is
						// reported through the assertion and is not attached.
						if (m_aryFieldNodeArray.Exists(iFieldId))
                        {
							FieldNode objFieldNode = m_aryFieldNodeArray.GetFieldNodeByFieldId(iFieldId);
							objFieldNode.AddFieldRuleNode(objFieldRuleNode);
						}
                        else
                        {
							AssertHelper.Assert(false, "Error getting field in issue type to append rules.");
						}
					}
                    else
                    {
						AssertHelper.Assert(false, "Error parent Id.");
					}
				}

                // This second pass links each deferred child under its parent, and a child can
                // itself be a parent. For example, rule 9 with parent 7 goes under rule 7 if rule
                // 7 was kept. A child whose parent was skipped or never read is dropped without
                // notice.
                foreach (FieldRuleNode objChildFieldRule in aryChildFieldRuleNodeArray)
                {
					int iParentRuleId = objChildFieldRule.GetParentRuleId();
					if (hashRuleId.ContainsKey(iParentRuleId))
                    {
						FieldRuleNode parentFieldRuleNode = (FieldRuleNode)hashRuleId[iParentRuleId];
						parentFieldRuleNode.AddChildFieldRuleNode(objChildFieldRule);
					}
				}
			}
		}
	}
}
