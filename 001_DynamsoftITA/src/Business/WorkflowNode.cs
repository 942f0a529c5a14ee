/*
 * Builds, for one issue type and a current state name, the states and transitions the current user
 * may move to, and attaches the field rules defined on those transitions. The constructor resets
 * its state, then runs three loaders in a fixed order. The first fills the state and transition
 * arrays and settles the current state. The second is empty. The third reads the transition array
 * the first filled, looks up the rules for those transition ids, and hangs them on per-transition
 * field nodes. TabNameComparer orders LayoutControl items by Y, then X, then a fixed rank of
 * control types, and can reverse that order.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class WorkflowNode
	{
		/// <summary>
		/// Starts at -1. It stays -1 only when, outside issue creation, no state of this issue type
		/// has the given name.
		/// </summary>
		private int	m_iCurrentStateId;
		private string	m_strCurrentStateName;
		private DbProvider m_objDbProvider;
		private IssueTypeNode m_objIssueTypeNode;
		private WorkflowStateNodeArray m_aryWorkflowStateNodeArray;
		private WorkflowTransitionNodeArray m_aryWorkflowTransitionNodeArray;
		/// <summary>
		/// Distinct field ids that received at least one top-level rule on any loaded transition.
		/// Filled by LoadRulesInWorkflowTransition.
		/// </summary>
		private IntArray m_aryFieldIdArrayUsedInTransitions;

		/// <summary>
		/// The order of the three calls matters. LoadRulesInWorkflowTransition does nothing unless
		/// LoadNextWorkflowTransitions has already added transition nodes. Exceptions from any
		/// loader propagate out of the constructor.
		/// </summary>
		public WorkflowNode(bool isCreateIssue, string currentStateName, IssueTypeNode objIssueTypeNode, DbProvider objDbProvider)
		{
			m_objIssueTypeNode = objIssueTypeNode;
			m_objDbProvider = objDbProvider;

			m_iCurrentStateId = -1;
			m_strCurrentStateName = currentStateName;
			m_aryWorkflowStateNodeArray = new WorkflowStateNodeArray();
			m_aryWorkflowTransitionNodeArray = new WorkflowTransitionNodeArray();
			m_aryFieldIdArrayUsedInTransitions = new IntArray();

			LoadNextWorkflowTransitions(isCreateIssue, currentStateName);
			LoadRulesInWorkflowState();
			LoadRulesInWorkflowTransition();
		}

		public IssueTypeNode GetIssueTypeNode()
		{
			return m_objIssueTypeNode;
		}

		public string GetCurrentStateName()
		{
			return m_strCurrentStateName;
		}

		public WorkflowStateNodeArray GetWorkflowStateNodeArray()
		{
			return m_aryWorkflowStateNodeArray;
		}

		public WorkflowTransitionNodeArray GetWorkflowTransitionNodeArray()
		{
			return m_aryWorkflowTransitionNodeArray;
		}

		public IntArray GetFieldIdArrayUseInTransitions()
		{
			return m_aryFieldIdArrayUsedInTransitions;
		}

		/// <summary>
		/// Handles two cases. If the issue type has a first transition for issue creation, the user
		/// must be allowed to reach its destination from its origin. The node then holds exactly
		/// one state (the destination) and one transition. If there is no such transition, every
		/// state becomes a node and no transition is added, so no rules are loaded afterwards.
		/// </summary>
		private void LoadCreateIssueStates()
		{
			int			iIssueTypeId		= m_objIssueTypeNode.GetIssueTypeId();
			WorkflowAccess	objWorkflowAccess = new WorkflowAccess(iIssueTypeId, m_objDbProvider);
			DataResultRow	dr = objWorkflowAccess.GetFirstTransitionWhenCreateIssue();
			if(dr != null)
			{
				int	iTransitionId			= dr.GetInt32(WorkflowTransitionAccess.WorkflowTransitionId);
				string	strTransitionName		= dr.GetString(WorkflowTransitionAccess.TransitionName);
				int iCurrentStateId	= dr.GetInt32(WorkflowTransitionAccess.OrigWorkflowStateId);
				string strCurrentStateName = dr.GetString(WorkflowAccess.OrigWorkflowStateName);
				int iNextStateId		= dr.GetInt32(WorkflowTransitionAccess.DestWorkflowStateId);
				string strNextStateName = dr.GetString(WorkflowAccess.DestWorkflowStateName);
				
				// Validate whether the records permit
				int iUserId		= m_objIssueTypeNode.GetCurrentUserId();
				WorkflowTransitions	objWorkflowTransitions	= new WorkflowTransitions(iIssueTypeId, m_objDbProvider);
				// The ids of the states this user may move to from the origin, collected so the
				// destination can be tested by id.
				WorkflowStateArray objStateArray = objWorkflowTransitions.GetNextStateByUser(iCurrentStateId, iUserId);
				IntArray aryStateId = new IntArray();
				foreach(WorkflowState o in objStateArray)
				{
					aryStateId.Add(o.GetWorkflowStateId());
				}
				if(aryStateId.Exists(iNextStateId))
				{
					WorkflowStateNode	objWorkflowStateNode	= new WorkflowStateNode(m_objIssueTypeNode, iNextStateId, strNextStateName);
					m_aryWorkflowStateNodeArray.Add(objWorkflowStateNode);
					WorkflowTransitionNode	objWorkflowTransitionNode = new WorkflowTransitionNode(m_objIssueTypeNode, iTransitionId, strTransitionName, iCurrentStateId, strCurrentStateName, iNextStateId, strNextStateName);
					m_aryWorkflowTransitionNodeArray.Add(objWorkflowTransitionNode);
					// The destination, not the origin, becomes the reported current state.
					m_iCurrentStateId	= iNextStateId;
					m_strCurrentStateName = strNextStateName;
				}
				else
				{
					throw new ITAException(EnumITAException.enumTransitionPermissionNotAssignmentWhenCreateIssue);
				}
			}
			else
			{
				DataResultTable dt = objWorkflowAccess.GetWorkflowStateListOrderByName();
				// Having neither a creation transition nor any state is an error for this issue
				// type.
				if(dt.GetRows().Count <= 0)
				{
					throw new ITAException(EnumITAException.enumStateUndefinedInIssueType);
				}

				// Only the first row, in name order, becomes current. For states "Closed" and
				// "Open", both are added and "Closed" is current.
				bool bFirst = true;
				foreach(DataResultRow dr2 in dt.GetRows())
				{
					int workflowStateId = dr2.GetInt32(WorkflowStateAccess.WorkflowStateId);
					string strWorkflowStateName = dr2.GetString(WorkflowStateAccess.StateName);
					WorkflowStateNode	objWorkflowStateNode	= new WorkflowStateNode(m_objIssueTypeNode, workflowStateId, strWorkflowStateName);
					m_aryWorkflowStateNodeArray.Add(objWorkflowStateNode);
					if(bFirst)
					{
						m_iCurrentStateId = workflowStateId;
						m_strCurrentStateName = strWorkflowStateName;
						bFirst = false;
					}
				}
			}
		}

		/// <summary>
		/// Outside creation, the name is resolved to an id through SelectByName. isStandAloneNode
		/// ends up false when the name is unknown or when IsStandAloneWorkflowState returns true.
		/// In that case every state of the issue type is listed with no transitions. Otherwise only
		/// the permitted transitions out of the current state are loaded.
		/// </summary>
		private void LoadNextWorkflowTransitions(bool isCreateIssue, string strCurrentStateName)
		{
			if(isCreateIssue)
			{
				LoadCreateIssueStates();
			}
			else
			{
				bool	isStandAloneNode = false;
				int iIssueTypeId = m_objIssueTypeNode.GetIssueTypeId();
				WorkflowAccess	objWorkflowAccess = new WorkflowAccess(iIssueTypeId, m_objDbProvider);
				WorkflowStateAccess	objWorkflowStateAccess = new WorkflowStateAccess(m_objDbProvider);
				DataResultTable		dataResultTable = objWorkflowStateAccess.SelectByName(strCurrentStateName, iIssueTypeId);

				if(dataResultTable == null || dataResultTable.GetRows().Count <= 0)
				{
					m_iCurrentStateId = -1;
					m_strCurrentStateName = strCurrentStateName;
					isStandAloneNode = false;
				}
				else
				{
					// If several states share the name, only the first row is used.
					DataResultRow drWorkflowState = dataResultTable.GetRow(0);
					m_iCurrentStateId	= drWorkflowState.GetInt32(WorkflowStateAccess.WorkflowStateId);
					m_strCurrentStateName = strCurrentStateName;
					bool	isStandAlone = objWorkflowAccess.IsStandAloneWorkflowState(m_iCurrentStateId);
					if(isStandAlone)
					{
						isStandAloneNode = false;
					}
					else
					{
						isStandAloneNode = true;
						// Validate whether the records permit
						int iUserId		= m_objIssueTypeNode.GetCurrentUserId();
						WorkflowTransitions	objWorkflowTransitions	= new WorkflowTransitions(iIssueTypeId, m_objDbProvider);
						WorkflowStateArray objStateArray = objWorkflowTransitions.GetNextStateByUser(m_iCurrentStateId, iUserId);
						IntArray aryStateId = new IntArray();
						foreach(WorkflowState o in objStateArray)
						{
							aryStateId.Add(o.GetWorkflowStateId());
						}

						// A transition out of the current state is kept only if its destination is
						// among the user's permitted state ids. Example: transitions lead to
						// states 5 and 7, and the user may reach only 5. The result is one state
						// node and one transition, both for 5. Two transitions to the same
						// permitted state give two state nodes.
						DataResultTable objWorkflowTransitionTable = objWorkflowAccess.GetNextWorkflowTransitions(m_iCurrentStateId);
						if(objWorkflowTransitionTable != null)
						{
							int count = objWorkflowTransitionTable.GetRows().Count;
							if(count > 0)
							{
								foreach(DataResultRow dr in objWorkflowTransitionTable.GetRows())
								{
									int	iTransitionId		= dr.GetInt32(WorkflowTransitionAccess.WorkflowTransitionId);
									string	strTransitionName		= dr.GetString(WorkflowTransitionAccess.TransitionName);
									int iNextStateId	= dr.GetInt32(WorkflowTransitionAccess.DestWorkflowStateId);
									string strNextStateName = dr.GetString(WorkflowAccess.DestWorkflowStateName);

									if(aryStateId.Exists(iNextStateId))
									{
										WorkflowStateNode objWorkflowStateNode	= new WorkflowStateNode(m_objIssueTypeNode, iNextStateId, strNextStateName);
										m_aryWorkflowStateNodeArray.Add(objWorkflowStateNode);
										WorkflowTransitionNode  objWorkflowTransitionNode = new WorkflowTransitionNode(m_objIssueTypeNode, iTransitionId, strTransitionName, m_iCurrentStateId, m_strCurrentStateName, iNextStateId, strNextStateName);
										m_aryWorkflowTransitionNodeArray.Add(objWorkflowTransitionNode);
									}
								}
							}
						}
					}
				}

				// This fallback lists every state of the issue type, the current one included, and
				// adds no transition nodes.
				if(!isStandAloneNode)
				{
					DataResultTable objWorkflowStateTable = objWorkflowAccess.GetWorkflowStateListOrderByName();
					foreach(DataResultRow dr in objWorkflowStateTable.GetRows())
					{
						int	iNextStateId		= dr.GetInt32(WorkflowStateAccess.WorkflowStateId);
						string strNextStateName	= dr.GetString(WorkflowStateAccess.StateName);
								
						WorkflowStateNode objWorkflowStateNode	= new WorkflowStateNode(m_objIssueTypeNode, iNextStateId, strNextStateName);
						m_aryWorkflowStateNodeArray.Add(objWorkflowStateNode);
					}
				}
			}
		}

		/// <summary>
		/// Has an empty body, so the constructor's call to it has no effect.
		/// </summary>
		private void LoadRulesInWorkflowState()
		{

		}

		
		/// <summary>
		/// Works in two passes. In the first, each rule row for a loaded transition becomes a
		/// FieldRuleNode registered by rule id. A top-level rule is attached to the FieldNode for
		/// its field under its own transition; a rule with a parent is held back. In the second
		/// pass, each held-back rule is linked to its parent by id. This way a parent that appears
		/// later in the result is still found.
		/// </summary>
		private void LoadRulesInWorkflowTransition()
		{
			if(m_aryWorkflowTransitionNodeArray.Count > 0)
			{
				FieldRuleNodeArray aryChildFieldRuleNodeArray = new FieldRuleNodeArray();
				IntArray aryWorkflowTransitionId = new IntArray();
				Hashtable htWorkflowTransitionIdAndNode = new Hashtable();
				int workflowTransitionId;
				foreach(WorkflowTransitionNode objWorkflowTransitionNode in m_aryWorkflowTransitionNodeArray)
				{
					workflowTransitionId = objWorkflowTransitionNode.GetWorkflowTransitionId();
					// Hashtable.Add throws on a duplicate key, so each transition id must occur
					// only once in the transition array.
					htWorkflowTransitionIdAndNode.Add(workflowTransitionId, objWorkflowTransitionNode);
					aryWorkflowTransitionId.Add(workflowTransitionId);
				}

				Hashtable htRuleIdAndRuleNode = new Hashtable();
				FieldNodeArray		aryFieldNode	= m_objIssueTypeNode.GetFieldNodeArray();
				WorkflowTransitionRuleAccess	objWorkflowTransitionRuleAccess = new WorkflowTransitionRuleAccess(m_objIssueTypeNode.GetIssueTypeId(), m_objDbProvider);
				DataResultTable		dataResultTable					= objWorkflowTransitionRuleAccess.GetWorkflowTransitionRuleTable(aryWorkflowTransitionId);
				foreach(DataResultRow dr in dataResultTable.GetRows())
				{
					int ruleWorkflowTransitionId = dr.GetInt32(WorkflowTransitionAccess.WorkflowTransitionId);
					// Rows for transitions not loaded into this node are skipped.
					if(htWorkflowTransitionIdAndNode.ContainsKey(ruleWorkflowTransitionId))
					{
						WorkflowTransitionNode	objWorkflowTransitionNode = (WorkflowTransitionNode)htWorkflowTransitionIdAndNode[ruleWorkflowTransitionId];
						EnumFieldRuleType	enumRuleType	= (EnumFieldRuleType)dr.GetInt32(RuleAccess.RuleType);
						int iParentRuleId	= dr.GetInt32(RuleAccess.ParentRuleId);
						// For When and WhenNot rules, a positive parent id is reset to 0, so the
						// condition is attached at top level to its own field. A parent id of 0
						// drops the row. Example: a When rule with parent 12 is stored with parent
						// 0 and goes to the field node branch below.
						if(enumRuleType == EnumFieldRuleType.enumWhen || enumRuleType == EnumFieldRuleType.enumWhenNot)
						{
							if(iParentRuleId > 0)
							{
								iParentRuleId = 0;
							}
							else if(iParentRuleId == 0)
							{
								continue;
							}
							else
							{
								AssertHelper.Assert(false,"Error parent Id.");
							}
						}
						int	iFieldId			= dr.GetInt32(RuleAccess.FieldId);
						EnumFieldsConfigurationFromType enumFromType = (EnumFieldsConfigurationFromType)dr.GetInt32(RuleAccess.FromType);
						int	iRuleId				= dr.GetInt32(RuleAccess.RuleId);
						int	iValueType			= dr.GetInt32(RuleAccess.ValueType);
						int iFieldConfigurationId = dr.GetInt32(RuleAccess.FieldConfigurationId);
						int	iFromFieldId		= dr.GetInt32(RuleAccess.FromFieldId);
						int iConstantUserorGroupId = dr.GetInt32(RuleAccess.ConstantUserorGroupId);
						string strConstantValue = dr.GetString(RuleAccess.ConstantValue);
						int	iConditionFieldId	= dr.GetInt32(RuleAccess.ConditionFieldId);
						bool	bxpand			= dr.GetBoolean(RuleAccess.IsExpand);
						bool	bShowGroup		= dr.GetBoolean(RuleAccess.IsShowGroup);

						FieldRuleNode	objFieldRuleNode = new FieldRuleNode(iRuleId, enumRuleType, iValueType, iFieldConfigurationId, iFromFieldId, iConstantUserorGroupId, strConstantValue, iParentRuleId, iConditionFieldId, bxpand, bShowGroup, iFieldId, enumFromType);
						// Hashtable.Add throws if the same rule id appears twice in the result.
						htRuleIdAndRuleNode.Add(iRuleId, objFieldRuleNode);
						// A child rule is only queued here, because its parent may not have been
						// read yet.
						if(iParentRuleId > 0)
						{
							aryChildFieldRuleNodeArray.Add(objFieldRuleNode);
						}
						else if(iParentRuleId == 0)
						{
							FieldNodeArray objFieldNodeArray = objWorkflowTransitionNode.GetFieldNodeArray();
							FieldNode	   objFieldNode;
							// There is one FieldNode per field per transition. It is reused when
							// this field already holds a rule on this transition.
							if(objFieldNodeArray.Exists(iFieldId))
							{
								objFieldNode = objFieldNodeArray.GetFieldNodeByFieldId(iFieldId);
							}
							else
							{
								FieldNode	objFieldNodeInIssueType = aryFieldNode.GetFieldNodeByFieldId(iFieldId);

								// The field must exist among the issue type's field nodes. The new
								// node copies name, data type, digits and CanAddRules from it, but
								// takes the from-type from this rule row.
								AssertHelper.AssertNotNull(objFieldNodeInIssueType, "Field node in issue type");
								objFieldNode = new FieldNode(iFieldId, enumFromType, objFieldNodeInIssueType.GetFieldName(), objFieldNodeInIssueType.GetFieldDataType(), objFieldNodeInIssueType.GetDigitNum(), objFieldNodeInIssueType.IsCanAddRules());
								objFieldNodeArray.Add(objFieldNode);
							}
							objFieldNode.AddFieldRuleNode(objFieldRuleNode);
							// Keeps each id once, whichever transition added it first.
							if(!m_aryFieldIdArrayUsedInTransitions.Exists(iFieldId))
							{
								m_aryFieldIdArrayUsedInTransitions.Add(iFieldId);
							}
						}
						else
						{
							AssertHelper.Assert(false,"Rule parent Id error.");
						}
					}
				}

				// Every rule id is registered before linking, so grandchildren attach as well. A
				// child whose parent id was not loaded is silently left unattached.
				foreach(FieldRuleNode o in aryChildFieldRuleNodeArray)
				{
					int iParentRuleId = o.GetParentRuleId();
					if(htRuleIdAndRuleNode.ContainsKey(iParentRuleId))
					{
						FieldRuleNode objFieldRuleNode = (FieldRuleNode)htRuleIdAndRuleNode[iParentRuleId];
						objFieldRuleNode.AddChildFieldRuleNode(o);
					}
				}
			}
		}
	}

	/// <summary>
	/// A descending order is obtained by swapping the two operands; the comparison logic itself
	/// does not change.
	/// </summary>
	public class TabNameComparer : IComparer
	{
		bool m_isAsc = true;
		public TabNameComparer(bool isAsc)
		{
			m_isAsc = isAsc;
		}

		/// <summary>
		/// Example: a control at y=10, x=5 against one at y=10, x=3 returns 1 in ascending mode,
		/// because equal Y falls through to X. Equal X as well falls through to the control type
		/// rank.
		/// </summary>
		int IComparer.Compare(object x,object y)
		{
			LayoutControl o1;
			LayoutControl o2;
			if(m_isAsc)
			{
				o1 = (LayoutControl)x;
				o2 = (LayoutControl)y;
			}
			else
			{
				o1 = (LayoutControl)y;
				o2 = (LayoutControl)x;
			}

			int YPosition1 = o1.GetYPosition();
			int YPosition2 = o2.GetYPosition();
			if(YPosition1 > YPosition2)
			{
				return 1;
			}
			else if(YPosition1 < YPosition2)
			{
				return -1;
			}
			else
			{
				int XPosition1 = o1.GetXPosition();
				int XPosition2 = o2.GetXPosition();
				if(XPosition1 > XPosition2)
				{
					return 1;
				}
				else if(XPosition1 < XPosition2)
				{
					return -1;
				}
				else
				{
					EnumFieldControlType enumFieldControlType1 = o1.GetFieldControlType();
					int iTabOrder1 = GetLayoutTabOrder(enumFieldControlType1);
					EnumFieldControlType enumFieldControlType2	= o2.GetFieldControlType();
					int iTabOrder2 = GetLayoutTabOrder(enumFieldControlType2);
					if(iTabOrder1 > iTabOrder2)
					{
						return 1;
					}
					else if(iTabOrder1 < iTabOrder2)
					{
						return -1;
					}
					else
					{
						return 0;
					}
				}
			}
		}

		/// <summary>
		/// Comment is ranked 1, Attachments 2, Links 3, History 4. Every other control type gets
		/// -1, so in ascending mode it sorts ahead of these four when positions are equal.
		/// </summary>
		private int GetLayoutTabOrder(EnumFieldControlType enumFieldControlType)
		{
			int	iTabOrder = -1;
			switch(enumFieldControlType)
			{
				case EnumFieldControlType.enumCommentControl:
					iTabOrder = 1;
					break;

				case EnumFieldControlType.enumAttachmentsControl:
					iTabOrder = 2;
					break;

				case EnumFieldControlType.enumLinksControl:
					iTabOrder = 3;
					break;

				case EnumFieldControlType.enumHistoryControl:
					iTabOrder = 4;
					break;
			}

			return iTabOrder;
		}
	}
}
