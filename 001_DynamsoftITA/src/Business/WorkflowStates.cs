/*
 * Manages the workflow states of one issue type: it lists states, works out which states may still
 * start or end a new transition, adds, deletes and copies states, and finds the start state. Every
 * method works on the issue type id and DbProvider fixed at construction. Reads go through
 * WorkflowStateAccess and WorkflowTransitions. Add and delete-all wrap their writes in a
 * serializable transaction on that provider and roll it back on any ITAException or
 * SystemException. Adding runs trim, validation (issue type, empty, length, duplicate name) and
 * insert inside one transaction, and copying repeats that add for each source state.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class WorkflowStates
	{
		/// <summary>
		/// Issue type that every query, insert and validation here is scoped to; set once in the
		/// constructor.
		/// </summary>
		private int				m_iIssueTypeId;
		/// <summary>
		/// Passed to every access object, WorkflowTransitions and WorkflowState created here, so
		/// they all work through the provider on which this class begins and commits its
		/// transactions.
		/// </summary>
		private DbProvider		m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="iIssueTypeId">issue type Id</param>
		/// <param name="objDbProvider">DbProvider instance</param>
		public WorkflowStates(int iIssueTypeId, DbProvider objDbProvider)
		{
			// Only the provider is checked here; the issue type id is not examined until
			// AddWorkflowState calls IsValidIssueType.
			AssertHelper.Assert(objDbProvider!=null, "DbProvider cannot be null.");
			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
		}


		/// <summary>
		/// get state name in an issue type
		/// </summary>
		public StringArray GetStateValueInIssueType()
		{
			StringArray arrayState = new StringArray();
			try
			{
				DataResultTable resultTable = null;

				WorkflowStateAccess accessworkflowstate = new WorkflowStateAccess(m_objDbProvider);
				// Reads only the State column of each row, in the order the query returns them,
				// without building WorkflowState objects.
				resultTable = accessworkflowstate.SelectStateValue(m_iIssueTypeId);

				AssertHelper.AssertNotNull(resultTable, "DataResultTable drtState cannot be null.");
				foreach( DataResultRow ItemExpr in resultTable.GetRows() )
				{
					arrayState.Add(ItemExpr.GetString("State"));
				}
			}
			catch(ITAException ITAex)
			{
				// Failures are logged with the current method's name and rethrown, so callers
				// never get a partial list.
				arrayState = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), ITAex.Message);
				throw (ITAex);
			}
			catch(SystemException SysEX)
			{
				arrayState = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), SysEX.Message);
				throw(SysEX);
			}
			
			return arrayState;
		}
		/// <summary>
		/// get available original states when add new transition
		/// </summary>
		public WorkflowStateArray GetOrigStatesForAdd()
		{
			WorkflowStateArray arrayState = new WorkflowStateArray();
			
			try
			{
				WorkflowStateArray arrayAllState = GetAllWorkflowStatesInIssueType();
				WorkflowTransitions workflowtransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
				WorkflowTransitionArray workflowtransitionarray = workflowtransitions.GetAllTransitionsInIssueType();
				// With no transitions yet, every state can be an origin, so all are returned
				// sorted by name.
				if(workflowtransitionarray.Count==0)
				{
					foreach(WorkflowState workflowstate in arrayAllState)
					{
						arrayState.Add(workflowstate);
					}
					arrayState.Sort(typeof(WorkflowState), "GetStateName", true);
					return arrayState;
				}
				foreach(WorkflowState workflowstate in arrayAllState)
				{
					int iTemp=0;
					foreach(WorkflowTransition workflowtransition in workflowtransitionarray)
					{
						if(workflowstate.GetWorkflowStateId()==workflowtransition.GetOrigWorkflowStateId())
						{
							iTemp++;
						}
					}
					// A state qualifies only while it starts fewer transitions than there are
					// other states to reach. With 4 states, a state that already starts 3
					// transitions gives iTemp 3, and 3 < 4-1 fails, so it is left out; one that
					// starts 2 is kept.
					if(iTemp<arrayAllState.Count-1)
					{
						arrayState.Add(workflowstate);
					}
				}
				
				arrayState.Sort(typeof(WorkflowState), "GetStateName", true);
			}
			catch(ITAException ITAex)
			{
				arrayState = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), ITAex.Message);
				throw (ITAex);
			}
			catch(SystemException SysEX)
			{
				arrayState = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), SysEX.Message);
				throw(SysEX);
			}
			return arrayState;

		}

		/// <summary>
		/// get available destination states when add new transition
		/// </summary>
		public WorkflowStateArray GetDestStatesForAdd(int iOrigStateId)
		{
			WorkflowStateArray arrayState = new WorkflowStateArray();
			
			try
			{
				WorkflowStateArray arrayAllState = GetAllWorkflowStatesInIssueType();

				WorkflowTransitions workflowtransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
				WorkflowTransitionArray workflowtransitionarray = workflowtransitions.GetAllTransitionsInIssueType();

				foreach(WorkflowState workflowstate in arrayAllState)
				{
					int iTemp=0;
					// The origin itself is never offered as a destination.
					if(workflowstate.GetWorkflowStateId()!=iOrigStateId)
					{
						// iTemp counts the transitions scanned before one from iOrigStateId to
						// this state is found. The break leaves it below Count, so only states
						// with no such transition reach Count and are added. With 5 transitions
						// and a match at index 2, iTemp stops at 2 and the state is skipped; with
						// no transitions, 0 >= 0 admits every other state.
						foreach(WorkflowTransition workflowtransition in workflowtransitionarray)
						{
							if(workflowtransition.GetDestWorkflowStateId()==workflowstate.GetWorkflowStateId()
								&& workflowtransition.GetOrigWorkflowStateId()==iOrigStateId)
							{
								break;
							}
							iTemp++;
						}
						if(iTemp>=workflowtransitionarray.Count)
						{
							arrayState.Add(workflowstate);
						}
					}
				}
				arrayState.Sort(typeof(WorkflowState), "GetStateName", true);
			}
			catch(ITAException ITAex)
			{
				arrayState = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), ITAex.Message);
				throw (ITAex);
			}
			catch(SystemException SysEX)
			{
				arrayState = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), SysEX.Message);
				throw(SysEX);
			}
			return arrayState;
		}

		/// <summary>
		/// get all state name in an issue type
		/// </summary>
		public WorkflowStateArray GetAllWorkflowStatesInIssueType()
		{
			WorkflowStateArray array = new WorkflowStateArray();
			try
			{
				WorkflowStateAccess access = new WorkflowStateAccess(m_objDbProvider);
				DataResultTable result=access.GetList(m_iIssueTypeId);
				AssertHelper.AssertNotNull(result, "DataResultTable drtWorkflowStateAccess  cannot be null.");
				foreach( DataResultRow ItemExpr in result.GetRows() )
				{
					// Each row becomes a WorkflowState bound to the same provider, in the row
					// order GetList gives; callers that need name order sort afterwards.
					WorkflowState workflowstate = new WorkflowState(ItemExpr.GetInt32(WorkflowStateAccess.WorkflowStateId), ItemExpr.GetInt32(WorkflowStateAccess.IssueTypeId),
						ItemExpr.GetString(WorkflowStateAccess.StateName), m_objDbProvider);
					array.Add(workflowstate);
				}
			}
			catch(ITAException ITAex)
			{
				array = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), ITAex.Message);
				throw (ITAex);
			}
			catch(SystemException SysEX)
			{
				array = null;
				LogHelper.Write(MethodBase.GetCurrentMethod(), SysEX.Message);
				throw(SysEX);
			}
			return array;
		}

		
		public int AddWorkflowState(string strStateName)
		{
			try
			{
				// Trimming first means a name of only spaces reaches validation as "" and fails as
				// empty, and duplicates are compared on the trimmed text.
				strStateName = strStateName.Trim();

				// The transaction opens before validation, so the duplicate-name check and the
				// insert run under the same serializable transaction.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				ValidateFields(strStateName);

				WorkflowStateAccess objWorkflowStateAccess = new WorkflowStateAccess(m_objDbProvider);
				int iId = objWorkflowStateAccess.Insert(strStateName, m_iIssueTypeId);

				m_objDbProvider.CommitTransaction();

				return iId;
			
			}
			catch (ITAException objITAEx)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAEx.Message);
				// After the rollback, validation and data errors are rewrapped with the quoted
				// state name as the message and the original exception as the inner one.
				throw new ITAException(" state \"" + strStateName+"\"", objITAEx);
			}
			catch (SystemException objSysEx)
			{		
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodBase.GetCurrentMethod(),objSysEx.Message);
				throw (objSysEx);
			}

		}

		public void DeleteAllStateInIssueType()
		{
			try
			{
				// The states are read and each one is deleted inside one serializable transaction,
				// so a failure part way rolls back the deletions already made in it.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				WorkflowStateArray array = this.GetAllWorkflowStatesInIssueType();
				foreach(WorkflowState workflowstate in array)
				{
					workflowstate.Delete();
				}
				
				m_objDbProvider.CommitTransaction();
			}
				catch (ITAException objITAEx)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAEx.Message);
				throw objITAEx;
			}
					catch (SystemException objSysEx)
			{		
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objSysEx.Message);
				throw (objSysEx);
			}
		}

		public WorkflowStateCopyResultMapping[] CopyFromWorkflowStates(WorkflowStates sourceWorkflowStates)
		{
			ArrayList resultMapList = new ArrayList();

			// A fresh wrapper for this same issue type and provider, which receives the copied
			// states.
			WorkflowStates targetWorkflowStates = new WorkflowStates(m_iIssueTypeId, m_objDbProvider);

			WorkflowStateArray sourceWorkflowStateArray = sourceWorkflowStates.GetAllWorkflowStatesInIssueType();
			// Each source state is added here by name through AddWorkflowState, which begins and
			// commits its own transaction per state. A name already present in this issue type
			// throws enumStateExist and stops the copy, and the states committed before it remain.
			foreach(WorkflowState state in sourceWorkflowStateArray)
			{
				// The mapping is a struct filled field by field without new, so each loop pass
				// builds a fresh value, and a copy of it is stored in the list.
				WorkflowStateCopyResultMapping resultMap;
				resultMap.SourceWorkflowStateId = state.GetWorkflowStateId();
				resultMap.TargetWorkflowStateId = targetWorkflowStates.AddWorkflowState(state.GetStateName());

				resultMapList.Add(resultMap);
			}

			// Pairs each source state id with the id of its new copy, in source order.
			return (WorkflowStateCopyResultMapping[])(resultMapList.ToArray(typeof(WorkflowStateCopyResultMapping)));
		}

		public WorkflowState GetStartState()
		{
			WorkflowTransitions workflowTransitions = new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
			// The start state is the destination of the issue type's start transition; null when
			// there is none.
			WorkflowTransition workflowTransitions_Start = workflowTransitions.GetStartTransition();
			if(workflowTransitions_Start!=null)
				return new WorkflowState(workflowTransitions_Start.GetDestWorkflowStateId(), m_objDbProvider);
			else
				return null;
		}

		

		

		

		#region ValidateDimension
		private void ValidateFields(string strStateName)
		{
			IsValidIssueType();
			IsValidState(strStateName);
		}

		private void IsValidIssueType()
		{
			// The IssueType object is discarded; only what its constructor does with the id serves
			// as the check.
			IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
		}

		private void IsValidState(string strStateName)
		{
			// The rules are checked in the order empty, length, duplicate, so the first one that
			// fails decides the exception code.
			if(strStateName==null || strStateName=="")
				throw new ITAException(EnumITAException.enumStateEmpty);

			if(!Common.CheckLenIsNotLargerThan256(strStateName))
				throw new ITAException(EnumITAException.enumStateLengthError);

			if(IsNameExist(strStateName))
				throw new ITAException(EnumITAException.enumStateExist);

		}
		private bool IsNameExist(string strStateName)
		{
			WorkflowStateArray array = this.GetAllWorkflowStatesInIssueType();
			foreach(WorkflowState workflowstate in array)
			{
				// The comparison is exact and case-sensitive: "Open" and "open" count as different
				// names.
				if(workflowstate.GetStateName()== strStateName && workflowstate.GetIssueTypeId() == m_iIssueTypeId)
					return true;
			}
			return false;
		}
		#endregion


	}
}
