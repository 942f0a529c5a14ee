/*
 * Represents one workflow state of an issue type, holding its id, issue type id and name in memory
 * along with the DbProvider that every database call goes through. Two constructors load the row
 * through WorkflowStateAccess, one by id and one by name within an issue type, and throw
 * ITAException when no row matches. A third constructor builds the object from values already in
 * hand without querying. SetStateInfo renames the state inside a transaction after checking the
 * issue type, the name's emptiness and length, and its uniqueness among the issue type's states,
 * and only then updates the cached name. Delete first runs the transition usage check, then
 * removes the row in a serializable transaction.
 */
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using System.Data;
using System.Reflection;

using System;

namespace Dynamsoft.ITA.Business
{

	#region WorkflowState

	public class WorkflowState
	{
		private int m_iWorkflowStateId;
		private int m_iIssueTypeId;
		private string m_strStateName;
		/// <summary>
		/// Shared with each WorkflowStateAccess created here and used to begin, commit and roll
		/// back the transactions in SetStateInfo and Delete.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetWorkflowStateId()
		{
			return this.m_iWorkflowStateId;
		}
		public int GetIssueTypeId()
		{
			return this.m_iIssueTypeId;
		}
		public string GetStateName()
		{
			return this.m_strStateName;
		}
		public DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}		
		public WorkflowState(int iWorkflowStateId,DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(!(objDbProvider == null),"DbProvider cannot be null.");

				this.m_objDbProvider = objDbProvider;

				DataResultTable drtWorkflowState = null;
				WorkflowStateAccess objWorkflowStateAccess = new WorkflowStateAccess(this.m_objDbProvider);
				drtWorkflowState = objWorkflowStateAccess.SelectById(iWorkflowStateId);
				AssertHelper.AssertNotNull(drtWorkflowState,"DataResultTable drtWorkflowState  cannot be null.");
				// More than one row fails this assertion and zero rows become enumStateNotExist
				// just below, so only a single match reaches GetRow(0).
				AssertHelper.Assert(drtWorkflowState.GetRows().Count < 2, "State value in issue type should be unique.");
				if(0 == drtWorkflowState.GetRows().Count)
				{
					throw new ITAException(EnumITAException.enumStateNotExist);
				}
				DataResultRow objWorkflowStateRow = drtWorkflowState.GetRow(0);
				this.m_iWorkflowStateId = objWorkflowStateRow.GetInt32(WorkflowStateAccess.WorkflowStateId);
				this.m_iIssueTypeId = objWorkflowStateRow.GetInt32(WorkflowStateAccess.IssueTypeId);
				this.m_strStateName = objWorkflowStateRow.GetString(WorkflowStateAccess.StateName);
			}
			catch(ITAException ex)
			{
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(),ex.Message);
				throw ex;
			}
			catch(System.SystemException ex)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;
			}

		}
		/// <summary>
		/// Loads the state by name within the given issue type, and requires exactly one match.
		/// </summary>
		public WorkflowState(string strStateName,int iIssueTypeId,DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(!(objDbProvider == null),"DbProvider cannot be null.");
				AssertHelper.Assert(strStateName != null, "StateName cannot be null.");

				this.m_objDbProvider = objDbProvider;
				// Stored before the query because SelectByName reads it from this field; it is
				// then overwritten with the value from the matched row.
				this.m_iIssueTypeId = iIssueTypeId;

				DataResultTable drtWorkflowState = null;
				WorkflowStateAccess objWorkflowStateAccess = new WorkflowStateAccess(this.m_objDbProvider);			
				drtWorkflowState = objWorkflowStateAccess.SelectByName(strStateName,m_iIssueTypeId);
				AssertHelper.AssertNotNull(drtWorkflowState,"DataResultTable drtWorkflowState  cannot be null.");
				AssertHelper.Assert(drtWorkflowState.GetRows().Count < 2, "State value in issue type should be unique.");
				if(0 == drtWorkflowState.GetRows().Count)
				{
					throw new ITAException(EnumITAException.enumStateNotExist);
				}
				DataResultRow objWorkflowStateRow = drtWorkflowState.GetRow(0);
				this.m_iWorkflowStateId = objWorkflowStateRow.GetInt32(WorkflowStateAccess.WorkflowStateId);
				this.m_iIssueTypeId = objWorkflowStateRow.GetInt32(WorkflowStateAccess.IssueTypeId);
				this.m_strStateName = objWorkflowStateRow.GetString(WorkflowStateAccess.StateName);
			}
			catch(ITAException ex)
			{
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(),ex.Message);
				throw ex;
			}
			catch(System.SystemException ex)
			{
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;
			}

		}
		/// <summary>
		/// Builds the object from the given values without a database lookup; only the provider is
		/// checked, so the id and name are not verified against the table.
		/// </summary>
		public WorkflowState
			(
			int iWorkflowStateId,
			int iIssueTypeId,
			string strStateName,			
			DbProvider objDbProvider
			)
		{
			AssertHelper.Assert(!(objDbProvider == null),"DbProvider cannot be null.");

			this.m_objDbProvider = objDbProvider;
			this.m_iWorkflowStateId = iWorkflowStateId;
			this.m_iIssueTypeId = iIssueTypeId;
			this.m_strStateName = strStateName;			
		}
		public void SetStateInfo
			(			
			string strStateName
			)
		{
			DataResultTable drtState = null;
			try
			{
				// RepeatableRead keeps the row read below stable until commit; an ITAException or
				// SystemException thrown after this point rolls the transaction back.
				this.m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

				ValidateFields
					(					
					strStateName
					);

				WorkflowStateAccess objStateAccess = new WorkflowStateAccess(this.m_objDbProvider);			
				drtState = objStateAccess.SelectById(this.m_iWorkflowStateId);
				AssertHelper.AssertNotNull(drtState,"DataResultTable drtState  cannot be null.");
				AssertHelper.Assert(drtState.GetRows().Count < 2, "State value in issue type should be unique!");
				if(0 == drtState.GetRows().Count)
				{
					throw new ITAException(EnumITAException.enumStateNotExist);
				}
				objStateAccess.Update(this.m_iWorkflowStateId ,strStateName);
				this.m_objDbProvider.CommitTransaction();

				// The cached name changes only after commit, so on failure the object still holds
				// the old name, and that old name is what the wrapping exception message below
				// reports.
				this.m_strStateName = strStateName;
			}
			catch(ITAException ex)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(),ex.Message);
				throw new ITAException( " state \"" + this.m_strStateName + "\"",ex);
			}
			catch(System.SystemException ex)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;
			}
		}
		public void Delete()
		{
			try
			{
				// The usage check runs before the transaction begins, against the transitions of
				// this state's own issue type.
				WorkflowTransitions objWorkflowTransitions = new WorkflowTransitions(this.m_iIssueTypeId,this.m_objDbProvider);
				objWorkflowTransitions.CheckStateIsUsedByTransition(this.m_iWorkflowStateId);				
				this.m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				WorkflowStateAccess objStateAccess = new WorkflowStateAccess(this.m_objDbProvider);			
				objStateAccess.Delete(this.m_iWorkflowStateId);
				this.m_objDbProvider.CommitTransaction();
			}
			catch(ITAException ex)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(),ex.Message);
				throw new ITAException(" state \"" + this.m_strStateName + "\"",ex);
			}
			catch(System.SystemException ex)
			{
				this.m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;
			}
		}
		private void ValidateFields
			(			
			string strStateName
			)
		{
			IsValidIssueType();
			IsValidState(strStateName);
			
		}
		/// <summary>
		/// Its only effect is constructing an IssueType for the cached issue type id; any exception
		/// that constructor raises aborts the rename.
		/// </summary>
		private void IsValidIssueType()
		{
			IssueType tmpObjIssueType = new IssueType(this.m_iIssueTypeId,this.m_objDbProvider);			
		}		
		private void IsValidState(string strStateName)
		{
			// Checks run in order: null or empty name first, then length, then a clash with
			// another state, and each maps to its own ITAException code.
			if(strStateName == null || strStateName == "")
			{
				throw new ITAException(EnumITAException.enumStateEmpty);
			}
			if(false == Common.CheckLenIsNotLargerThan256(strStateName))
			{
				throw new ITAException(EnumITAException.enumStateLengthError);
			}
			if(this.IsNameUsedByOther(strStateName))
			{
				throw new ITAException(EnumITAException.enumStateExist);
			}
		}		
		/// <summary>
		/// Scans every state of the issue type, compares names with case-sensitive string equality,
		/// and skips this state's own id. For example, renaming state 5 from "Open" to "Open"
		/// matches only itself and returns false, while renaming it to "Closed" when state 7 is
		/// "Closed" returns true.
		/// </summary>
		private bool IsNameUsedByOther(string strStateName)
		{			
			WorkflowStates objWorkflowStates = new WorkflowStates(this.m_iIssueTypeId,this.m_objDbProvider);	
			WorkflowStateArray arrayAllWorkflowStates = objWorkflowStates.GetAllWorkflowStatesInIssueType();
			foreach(WorkflowState tmpObjWorkflowState in arrayAllWorkflowStates)
			{
				if( (tmpObjWorkflowState.GetStateName() == strStateName) 
					&& (tmpObjWorkflowState.GetIssueTypeId() == this.m_iIssueTypeId)
					&& (tmpObjWorkflowState.GetWorkflowStateId() != this.m_iWorkflowStateId)  )
				{
					return true;
				}
			}
			return false;
		}
	}
	#endregion
}
