/*
 * Binds one issue type id to a DbProvider and hands out WorkflowStates and WorkflowTransitions
 * objects built from that pair, created anew on each call. Delete, CopyFromWorkflow, DeleteTheUser
 * and DeleteTheGroup each open a serializable transaction on the shared provider, do their work
 * through those objects and commit. On ITAException they roll back, log and throw a new
 * ITAException wrapping the original; on any other SystemException they roll back, log and rethrow
 * the same exception object. CheckTheFieldIsUsedInWorkflow runs the transition check with the same
 * logging but no transaction.
 */
using System.Data;
using Dynamsoft.ITA.Framework;
using System.Reflection;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Workflow
	/// </summary>
	public class Workflow 
	{
		private int m_iIssueTypeId;
		private DbProvider m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public Workflow(int iIssueTypeId, DbProvider objDbProvider)
		{	
			// Every collection and every transaction goes through this provider, so a null one is
			// checked here rather than at first use.
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
		}

		public WorkflowStates GetWorkflowStates()
		{
			return new WorkflowStates(m_iIssueTypeId, m_objDbProvider);
		}

		public WorkflowTransitions GetWorkflowTransitions()
		{
			return new WorkflowTransitions(m_iIssueTypeId, m_objDbProvider);
		}
			
		public WorkflowState GetStartState()
		{
			return GetWorkflowStates().GetStartState();
		}

		public void Delete()
		{
			try
			{
				// Both deletions share this transaction, so if the second one throws, the rollback
				// below also undoes the first.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				
				GetWorkflowTransitions().DeleteAllTransionInIssueType();
				GetWorkflowStates().DeleteAllStateInIssueType();

				m_objDbProvider.CommitTransaction();
			}			
			catch(ITAException ex)
			{
				// Rollback comes before logging and rethrowing, so the provider has left the
				// transaction before the caller sees the error.
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" workflow", ex);
			}
			catch(System.SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		public void CopyFromWorkflow(Workflow objSourceWorkflow)
		{
			try
			{
				// States must be copied first: their copy returns the
				// WorkflowStateCopyResultMapping array that the transition copy takes as input,
				// and both copies commit or roll back together.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// copy the workflow state
				WorkflowStateCopyResultMapping[] objWorkflowStateCopyResultMappingList = 
					GetWorkflowStates().CopyFromWorkflowStates(objSourceWorkflow.GetWorkflowStates());
				// copy the workflow state transition
				GetWorkflowTransitions().CopyFromWorkflowTransitions(
					objSourceWorkflow.GetWorkflowTransitions(), objWorkflowStateCopyResultMappingList);
				m_objDbProvider.CommitTransaction() ;
			}			
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction() ;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" workflow", ex);
			}
			catch(System.SystemException ex)
			{
				m_objDbProvider.RollbackTransaction() ;
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		public void DeleteTheUser(int iUserId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				// Removing a user touches only the transitions; workflow states are left as they
				// are.
				GetWorkflowTransitions().DeleteTheUser(iUserId);
				m_objDbProvider.CommitTransaction();
			}			
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" workflow", ex);
			}
			catch(System.SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		public void DeleteTheGroup(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GetWorkflowTransitions().DeleteTheGroup(iGroupId);
				m_objDbProvider.CommitTransaction();
			}			
			catch(ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" workflow", ex);
			}
			catch(System.SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// No transaction is begun here; the caller rolls back its own.
		/// </summary>
		public void CheckTheFieldIsUsedInWorkflow(int iFieldId)
		{
			try
			{
				GetWorkflowTransitions().CheckTheFieldIsUsedInTransitions(iFieldId);
			}			
			catch(ITAException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException(" workflow", ex);
			}
			catch(System.SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	}
}
