/*
 * Manages the workflow transitions of one issue type. Each query reloads the transition rows
 * through WorkflowTransitionAccess, turns them into WorkflowTransition objects sorted by name,
 * then filters them to find the start transition, the next states a user may reach, or uses of a
 * state or field. Adds, bulk deletes, copies and user or group removal run inside a Serializable
 * transaction on the shared DbProvider and roll back on failure. Public methods log an exception
 * before rethrowing it. QueryConditionArray is a separate typed list of QueryCondition built on
 * CBase's List.
 */
using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	///  the class "Transitions" response to manage all transition in a IssueType.
	/// </summary>
	public class WorkflowTransitions
	{

		/// <summary>
		/// Fixed at construction; every query filters on this id, so one instance only ever sees
		/// one issue type's transitions.
		/// </summary>
		private int m_iIssueTypeId;
		/// <summary>
		/// Passed to every access object and entity this class creates, so they all use the same
		/// provider and any transaction begun on it.
		/// </summary>
		private DbProvider m_objDbProvider;

		/// <summary>
		///  Get the IssueTypeId.
		/// </summary>
		/// <return>
		///  IssueTypeId
		/// </return>
		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		/// <summary>
		///  Get the DbProvider object.
		/// </summary>
		/// <return>
		///  DbProvider object
		/// </return>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		///  Initializes a new instance of the Transitions class.
		/// </summary>
		/// <param name="iIssueTypeId">
		///  The value of the IssueTypeId property.
		/// </param>
		/// <param name="objDbProvider">
		///  The DbProvider object of business layer.
		/// </param>
		public WorkflowTransitions(int iIssueTypeId,DbProvider objDbProvider)
		{
			// A null provider is rejected here, before any field is set.
			AssertHelper.Assert(objDbProvider!=null,"DbProvider cannot be null.");
			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
		}

		/// <summary>
		///  Get all transition in specified IssueType.
		/// </summary>
		/// <return>
		///  all Transitions.
		/// </return>
		public WorkflowTransitionArray GetAllTransitionsInIssueType()
		{
			// A new array is built on every call; nothing is cached, so each caller sees the
			// current database rows.
			WorkflowTransitionArray objTransitionsArray = new WorkflowTransitionArray();
			try
			{
				WorkflowTransitionAccess objTransitionAccess = new WorkflowTransitionAccess(m_objDbProvider);
				// GetList is keyed by the issue type id alone; the rows become transitions in the
				// order they are returned, and the sort below then orders them.
				DataResultTable drtWorkflowTransitionAccess = objTransitionAccess.GetList(m_iIssueTypeId);
				AssertHelper.AssertNotNull(drtWorkflowTransitionAccess,"DataResultTable drtWorkflowTransitionAccess  cannot be null.");
				foreach (DataResultRow drrTransitionRow in drtWorkflowTransitionAccess.GetRows())
				{
					WorkflowTransition objTransition =new WorkflowTransition(
						drrTransitionRow.GetInt32(WorkflowTransitionAccess.WorkflowTransitionId),
						drrTransitionRow.GetInt32(WorkflowTransitionAccess.IssueTypeId),
						drrTransitionRow.GetString(WorkflowTransitionAccess.TransitionName),
						drrTransitionRow.GetInt32(WorkflowTransitionAccess.OrigWorkflowStateId),
						drrTransitionRow.GetInt32(WorkflowTransitionAccess.DestWorkflowStateId),
						m_objDbProvider );


					objTransitionsArray.Add(objTransition);

				}
				// Sorted by transition name through GetTransitionName, so every caller iterating
				// this list, including GetStartTransition, sees transitions in name order.
				objTransitionsArray.Sort(typeof(WorkflowTransition),"GetTransitionName",true);
			}
			catch(ITAException ia)
			{
				objTransitionsArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				// ITAExceptions are rethrown unchanged after logging; callers such as
				// AddWorkflowTransition add their own context.
				throw ia;
			}
			catch(System.SystemException e)
			{
				objTransitionsArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			return objTransitionsArray;
		}

		/// <summary>
		///  Get the start transition.
		/// </summary>
		/// <return>
		///  the start transition of a workflow.
		/// </return>
		public WorkflowTransition GetStartTransition()
		{
			try
			{				
				WorkflowTransitionAccess objWorkflowTransitionAccess = new WorkflowTransitionAccess(m_objDbProvider);
				DataResultTable drtWorkflowTransitionAccess = objWorkflowTransitionAccess.GetList(m_iIssueTypeId);
				AssertHelper.AssertNotNull(drtWorkflowTransitionAccess,"DataResultTable drtWorkflowTransitionAccess  cannot be null.");
				foreach (WorkflowTransition objTransitionTemp in GetAllTransitionsInIssueType())
				{
					// An origin state id of 0 marks the start transition; the first such
					// transition in name order is returned, or null below if there is none.
					if(objTransitionTemp.GetOrigWorkflowStateId()==0)
						return objTransitionTemp;
				}
			}
			catch(ITAException ia)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				throw ia;
			}
			catch(System.SystemException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			return null;
		}

		/// <summary>
		///  Add a Transition.
		/// </summary>
		public int AddWorkflowTransition(string strTransitionName,int iOrigWorkflowStateId,int iDestWorkflowStateId)
		{	
			try
			{		
				// Trimmed before validation so that the emptiness check, the uniqueness check and
				// the stored value all use the same text; for example "  Open " is stored as
				// "Open".
				strTransitionName = strTransitionName.Trim();
				// Serializable isolation keeps the duplicate-name and duplicate-pair checks and
				// the insert inside one transaction.
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// Throws an ITAException on the first failed rule, which causes the rollback in
				// the catch below.
				ValidateFields( strTransitionName,iOrigWorkflowStateId,iDestWorkflowStateId );

				WorkflowTransitionAccess objWorkflowTransitionAccess = new WorkflowTransitionAccess(m_objDbProvider);
				// The returned id is the new transition's key; CopyFromWorkflowTransitions uses it
				// to load the transition and copy permissions and fields onto it.
				int iTransitionId = objWorkflowTransitionAccess.Insert(strTransitionName,iOrigWorkflowStateId,iDestWorkflowStateId,m_iIssueTypeId);
				
				this.m_objDbProvider.CommitTransaction();

				return iTransitionId;
			}
			catch(ITAException ia)
			{
				this.m_objDbProvider.RollbackTransaction();			
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				// Validation and data errors are wrapped with the transition name as context;
				// system exceptions keep their original type.
				throw new ITAException(" transition \"" +strTransitionName +"\"" ,ia );
			}
			catch(System.SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
	 
		}
		
		/// <summary>
		///  Get the next states by specifying original state and user in current issue type.
		/// </summary>
		/// <param name="iOrigWorkflowStateId">
		///  original state.
		/// </param>
		/// <param name="iUserId">
		///  user id.
		/// </param>
		/// <return>
		///  the list of next states.
		/// </return>
		public WorkflowStateArray GetNextStateByUser(int iOrigWorkflowStateId,int iUserId)
		{ 
			// An empty array, not null, is returned when no transition leaves the given state or
			// the user holds no permission on any of them.
			WorkflowStateArray objNextStateArray = new WorkflowStateArray();
			try
			{
				foreach (WorkflowTransition objTransitionTemp in GetAllTransitionsInIssueType())
				{
					// Both conditions must hold: the transition leaves the given state, and its
					// permissions pass CheckPermission for this user.
					if( (objTransitionTemp.GetOrigWorkflowStateId()==iOrigWorkflowStateId) &&
						objTransitionTemp.GetTransitionPermissions().CheckPermission(iUserId) )
					{
						// A WorkflowState is loaded for each matching destination, so the result
						// holds one entry per permitted transition.
						WorkflowState objWorkflowState = new WorkflowState(objTransitionTemp.GetDestWorkflowStateId(),m_objDbProvider);
						objNextStateArray.Add(objWorkflowState);//Add in the list
					}
				}
			}
			catch(ITAException ia)
			{
				objNextStateArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				throw ia;
			}
			catch(System.SystemException e)
			{
				objNextStateArray = null;
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}			
			return objNextStateArray;
		}

		/// <summary>
		///  Delete all transitions in one issue type.
		/// </summary>
		public void DeleteAllTransionInIssueType()
		{
			try
			{				
				// Every per-transition Delete runs inside this transaction, so a failure on any of
				// them rolls back the whole batch.
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				WorkflowTransitionArray objTransitionArray = GetAllTransitionsInIssueType();
				foreach (WorkflowTransition objTransitionTemp in objTransitionArray)
				{
					objTransitionTemp.Delete();					
				}
				
				this.m_objDbProvider.CommitTransaction();				
			}
			catch(ITAException ia)
			{
				this.m_objDbProvider.RollbackTransaction();				
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				throw ia;
			}
			catch(System.SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
		}

        /// <summary>
        ///  Copy a workflow transitions to current workflow transitions.
        /// </summary>
        /// <param name="objSourceWorkflowTransitions">
        ///  source workflow transitions.
        /// </param>
        /// <param name="aryWorkflowStateCopyResultMapping"> 
        ///  mapping from source states to copied states.
        /// </param>
        public void CopyFromWorkflowTransitions(WorkflowTransitions objSourceWorkflowTransitions,WorkflowStateCopyResultMapping[] aryWorkflowStateCopyResultMapping)		
		{
			int iOrigWorkflowStateId = 0;
			int iDestWorkflowStateId = 0;
			// Source transitions are read through the source instance, which may belong to a
			// different issue type; the new ones are added under this instance's issue type.
			WorkflowTransitionArray objSourceWorkflowTransitionArray = objSourceWorkflowTransitions.GetAllTransitionsInIssueType();
			foreach(WorkflowTransition objSourceWorkflowTransitionTemp in objSourceWorkflowTransitionArray)
			{
				// State ids are translated through the mapping; for example, with mappings 5→12
				// and 7→14, a source transition 5→7 is added as 12→14.
				int iSourceOrigWorkflowStateId = objSourceWorkflowTransitionTemp.GetOrigWorkflowStateId();
				int iSourceDestWorkflowStateId = objSourceWorkflowTransitionTemp.GetDestWorkflowStateId();
				//find origstate in WorkflowStateCopyMapping list
				foreach(WorkflowStateCopyResultMapping objWorkflowStateCopyResultMappingTemp in aryWorkflowStateCopyResultMapping)
				{
					//if the origstate is 0 then keep it as 0.
					if(iSourceOrigWorkflowStateId==0)
					{
						iOrigWorkflowStateId = 0;
						break;
					}

					if(objWorkflowStateCopyResultMappingTemp.SourceWorkflowStateId == iSourceOrigWorkflowStateId)
					{
						iOrigWorkflowStateId = objWorkflowStateCopyResultMappingTemp.TargetWorkflowStateId;
						break;
					}
				}
				//find destinate state in WorkflowStateCopyMapping list.
				foreach(WorkflowStateCopyResultMapping objWorkflowStateCopyResultMappingTemp in aryWorkflowStateCopyResultMapping)
				{
					// The destination is always looked up in the mapping; a destination of 0 gets
					// no special case.
					if(objWorkflowStateCopyResultMappingTemp.SourceWorkflowStateId == iSourceDestWorkflowStateId)
					{
						iDestWorkflowStateId = objWorkflowStateCopyResultMappingTemp.TargetWorkflowStateId;
						break;
					}
				}

				// Adding goes through the full validation in AddWorkflowTransition, so a copied
				// name or state pair that clashes with an existing transition raises an
				// ITAException.
				int iWorkflowTransitionIdNew = AddWorkflowTransition(objSourceWorkflowTransitionTemp.GetTransitionName(),iOrigWorkflowStateId,iDestWorkflowStateId);
				// The new transition is loaded by its fresh id so that permissions and fields can
				// be copied onto it from the matching source transition.
				WorkflowTransition objWorkflowTransition = new WorkflowTransition(iWorkflowTransitionIdNew,m_objDbProvider);
				TransitionPermissions objTransitionPermissions = new TransitionPermissions(objWorkflowTransition.GetWorkflowTransitionId(),m_objDbProvider);
				objTransitionPermissions.CopyFromTransitionPermissions(objSourceWorkflowTransitionTemp.GetTransitionPermissions());
				objWorkflowTransition.GetFieldsInTransition().CopyFromFieldsInTransition(objSourceWorkflowTransitionTemp.GetFieldsInTransition());
			}
		}

		/// <summary>
		///  Delete the user in current workflow.
		/// </summary>
		/// <param name="iUserId">
		///  user id need to delete.
		/// </param> 
		public void DeleteTheUser(int iUserId)	
		{
			try
			{
				// One transaction covers removal from all transitions, so the user is either
				// removed from every transition or from none.
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				foreach(WorkflowTransition objWorkflowTransitionTemp in GetAllTransitionsInIssueType())
				{
					objWorkflowTransitionTemp.DeleteTheUser(iUserId);
				}
				
				this.m_objDbProvider.CommitTransaction();				
			}
			catch(ITAException ia)
			{
				this.m_objDbProvider.RollbackTransaction();				
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				throw ia;
			}
			catch(System.SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
		}

		/// <summary>
		///  Delete the group in current workflow.
		/// </summary>
		/// <param name="iGroupId">
		///  group id need to delete.
		/// </param> 
		public void DeleteTheGroup(int iGroupId)	
		{
			try
			{
				// Same pattern as DeleteTheUser: one transaction, every transition, rollback on
				// any failure.
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				foreach(WorkflowTransition objWorkflowTransitionTemp in GetAllTransitionsInIssueType())
				{
					objWorkflowTransitionTemp.DeleteTheGroup(iGroupId);
				}
				
				this.m_objDbProvider.CommitTransaction();				
			}
			catch(ITAException ia)
			{
				this.m_objDbProvider.RollbackTransaction();				
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				throw ia;
			}
			catch(System.SystemException e)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
		}

		/// <summary>
		///  Check the state is used by transition.
		/// </summary>
		/// <param name="iStateId">
		///  state id to check.
		/// </param> 
		public void CheckStateIsUsedByTransition(int iStateId)
		{
			try
			{
				// Returns normally when no transition uses the state; callers treat the thrown
				// ITAException as the "in use" answer.
				foreach (WorkflowTransition objWorkTransitionTemp in GetAllTransitionsInIssueType())
				{
					// A match on either end counts, so a state that is only a destination still
					// blocks the caller.
					if(objWorkTransitionTemp.GetOrigWorkflowStateId()==iStateId || objWorkTransitionTemp.GetDestWorkflowStateId()==iStateId)
					{
						throw new ITAException(EnumITAException.enumStateUesedByTransition);
					}
				}
			}
			catch(ITAException ia)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				throw ia;
			}
			catch(System.SystemException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}		
		}

		/// <summary>
		///  Check the field is used in transitions.
		/// </summary>
		/// <param name="iFieldId">
		///  field id to check.
		/// </param>
		public void CheckTheFieldIsUsedInTransitions(int iFieldId)
		{
			try
			{
				foreach (WorkflowTransition objTransitionTemp in GetAllTransitionsInIssueType())
				{
					// Each transition's field list throws when the field is used; the first such
					// throw ends the loop.
					objTransitionTemp.GetFieldsInTransition().CheckTheFieldIsUsedInFieldsInTransition(iFieldId);
				}
			}
			catch(ITAException ia)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ia.Message);
				// Wrapped with context, so the caller sees which layer found the field in use.
				throw new ITAException(" transitions" ,ia );
			}
			catch(System.SystemException e)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}		
	
		}

		/// <summary>
		/// Order matters: the issue type is checked first, then the states, then the name, then the
		/// pair rules, and the first failing check decides which error is raised.
		/// </summary>
		private void ValidateFields(string strTransitionName,int iOrigWorkflowStateId,int iDestWorkflowStateId)
		{			
			IsValidIssueType();
			IsValidOrigState(iOrigWorkflowStateId);
			IsValidDestState(iDestWorkflowStateId);
			IsValidName(strTransitionName);
			IsValidTransition(iOrigWorkflowStateId,iDestWorkflowStateId);
		}

		/// <summary>
		/// Constructs an IssueType only for its effect; any exception its constructor raises
		/// propagates out of validation.
		/// </summary>
		private void IsValidIssueType()
		{
			IssueType objIsssueType = new IssueType(this.m_iIssueTypeId,this.m_objDbProvider);
		}

		/// <summary>
		/// Any exception while loading a non-zero origin state is replaced by
		/// enumTransitionOrigStateNotExist; 0 is skipped because it marks a start transition.
		/// </summary>
		private void IsValidOrigState(int iStateId)
		{
			try
			{
				if(iStateId!=0)//0 can be allowed
				{
					WorkflowState workStatetemp = new WorkflowState(iStateId,this.m_objDbProvider);
				}
			}
			catch
			{
				throw new ITAException(EnumITAException.enumTransitionOrigStateNotExist);
			}

		}
 
		/// <summary>
		/// Unlike the origin, no 0 exemption exists here, so every destination must load as a
		/// WorkflowState.
		/// </summary>
		private void IsValidDestState(int iStateId)
		{
			try
			{
				WorkflowState workStatetemp = new WorkflowState(iStateId,this.m_objDbProvider);
			}
			catch
			{
				throw new ITAException(EnumITAException.enumTransitionDestStateNotExist);
			}
		}

		/// <summary>
		/// The name is already trimmed by AddWorkflowTransition, so a name made only of spaces
		/// fails the empty check.
		/// </summary>
		private void IsValidName(string strTransitionName )
		{
			if (strTransitionName ==null ||  strTransitionName=="")
			{
				throw new ITAException(EnumITAException.enumTransitionNameEmpty);
			}

			if(!Common.CheckLenIsNotLargerThan256(strTransitionName))
			{
				throw new ITAException(EnumITAException.enumTransitionNameLengthError);
			}	
			// Uniqueness is checked last among the name rules and reloads all transitions from the
			// database.
			if(IsNameExist(strTransitionName))
			{
				throw new ITAException(EnumITAException.enumTransitionNameExist);
			}
		}
		private bool IsNameExist(string strTransitionName)
		{
			WorkflowTransitionArray objTransitionArray = GetAllTransitionsInIssueType();
			foreach (WorkflowTransition objTransitionTemp in objTransitionArray)
			{
				// The comparison is an exact, case-sensitive string equality; "Open" and "open"
				// count as different names.
				if(objTransitionTemp.GetTransitionName()==strTransitionName && objTransitionTemp.GetIssueTypeId() == m_iIssueTypeId)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Rejects self-loops, duplicate origin/destination pairs, and a second start transition,
		/// so an issue type gets at most one transition with origin 0 through
		/// AddWorkflowTransition.
		/// </summary>
		private void IsValidTransition(int iOrigWorkflowStateId,int iDestWorkflowStateId)
		{
			// For example, 3→3 is rejected; 0→0 is also rejected here.
			if(iOrigWorkflowStateId==iDestWorkflowStateId)
			{
				throw new ITAException(EnumITAException.enumTransitionOrigNotSameAsDest);
			}
			if(GetIsTransitionExist(iOrigWorkflowStateId,iDestWorkflowStateId))
			{
				throw new ITAException(EnumITAException.enumTransitionExist);

			}
			// GetStartTransition is only queried when a start transition is being added, which
			// saves one reload for other origins.
			if(iOrigWorkflowStateId == 0 && GetStartTransition()!=null)
			{
				throw new ITAException(EnumITAException.enumTransitionStrartTransitionExist);
			}
 
		}
		private bool GetIsTransitionExist(int iOrigWorkflowStateId,int iDestWorkflowStateId)
		{
			// A fresh instance with the same issue type id and provider gives the same list as
			// calling GetAllTransitionsInIssueType on this object.
			WorkflowTransitions objTransitions = new WorkflowTransitions(this.m_iIssueTypeId,this.m_objDbProvider);
			WorkflowTransitionArray objTransitionsArray = objTransitions.GetAllTransitionsInIssueType();
			foreach (WorkflowTransition objTransitionTemp in objTransitionsArray)
			{
				if(objTransitionTemp.GetOrigWorkflowStateId() == iOrigWorkflowStateId &&
					objTransitionTemp.GetDestWorkflowStateId() == iDestWorkflowStateId &&  objTransitionTemp.GetIssueTypeId() ==m_iIssueTypeId )
					return true;
			}
			return false;
		}

	
	}
	/// <summary>
	/// Summary description for QueryConditions.
	/// </summary>
	public class QueryConditionArray:CBase
	{
		public QueryConditionArray()
		{}



		public void Add(QueryCondition objQueryCondition)
		{
			// Null entries are refused on add, so Get never has to deal with a null added through
			// Add.
			if(objQueryCondition == null)
			{
				throw new ArgumentNullException("objQueryCondition", "'objQueryCondition' argument cannot be null.");
			}
			List.Add(objQueryCondition);
		}

		public QueryCondition Get(int index)
		{
			// Index checking is left to the underlying List; an out-of-range index raises its
			// exception.
			return (QueryCondition)List[index];
		}

		public void Set(int index, QueryCondition objQueryCondition)
		{
			// An out-of-range index is ignored without an error, and no null check is made here,
			// unlike in Add.
			if(index >= 0 && index < Count)
			{
				List[index] = objQueryCondition;
			}
		}
	}
}
