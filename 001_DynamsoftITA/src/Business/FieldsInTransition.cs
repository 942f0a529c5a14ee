/*
 * Manages which fields of an issue type are configured on one workflow transition. It stores rows
 * through FieldConfigurationAccess with the from-type enumWorkflowTransition and the transition
 * id. A field can be added only if it is already configured on the issue type (checked through
 * FieldsInIssueType), is not yet on this transition, and is not field id 4, which is refused
 * outright. Reads map each row to a FieldInTransition carrying both the transition id and the
 * issue type id. Writes open a serializable transaction on the shared DbProvider; on ITAException
 * or SystemException they roll back, log and rethrow.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class FieldsInTransition
	{
		/// <summary>
		/// Never read from result rows; the value given to the constructor is copied into every
		/// FieldInTransition and into each insert.
		/// </summary>
		private int m_iIssueTypeId;
		/// <summary>
		/// The owner id used to select and insert configuration rows for this transition.
		/// </summary>
		private int m_iWorkflowTransitionId;

		private DbProvider m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public int GetWorkflowTransitionId()
		{
			return m_iWorkflowTransitionId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Neither id is checked here; AddFieldInTransition validates both before inserting.
		/// </summary>
		public FieldsInTransition( int iWorkflowTransitionId, int iIssueTypeId, DbProvider objDbProvider )
		{
			AssertHelper.Assert( objDbProvider != null, "DbProvider cannot be null." );
			
			m_objDbProvider = objDbProvider;
			m_iWorkflowTransitionId = iWorkflowTransitionId;
			m_iIssueTypeId = iIssueTypeId;
		}

		//
		// GetFieldsNotInTransition
		//
		public FieldArray GetFieldsNotInTransition()
		{
			// Candidates are the fields configured on the issue type whose Field allows rules.
			// Each is returned unless this transition already has a row with the same field id.
			FieldArray objFieldInIssueTypeArray = new FieldArray();

			try
			{
				FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType( m_iIssueTypeId, m_objDbProvider );

				// Loaded once so the inner loop does not query again for each candidate.
				FieldInTransitionArray objAllFieldInTransitionArray = GetAllFieldsInTransition();

				FieldInIssueType lFieldInIssueTypeElement;

				int iIndex;
				foreach( FieldInIssueType objFieldInIssueType in objFieldsInIssueType.GetAllFieldsInIssueType() )
				{
					lFieldInIssueTypeElement = objFieldInIssueType;
					if ( lFieldInIssueTypeElement.GetField().GetCanAddRules() )
					{
						iIndex = 0;
						foreach( FieldInTransition objFieldInTransition in objAllFieldInTransitionArray )
						{
							if ( lFieldInIssueTypeElement.GetFieldId() == objFieldInTransition.GetFieldId() )
								break;
							iIndex += 1;
						}
				
						// iIndex reaches Count only when the inner loop found no match. With 2
						// rows on the transition, an unmatched field leaves iIndex at 2 and its
						// Field is added.
						if( iIndex == objAllFieldInTransitionArray.Count )
						{
							objFieldInIssueTypeArray.Add( objFieldInIssueType.GetField() );
						}
					}
				}
			}
			catch( ITAException ex )
			{
				objFieldInIssueTypeArray = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				objFieldInIssueTypeArray = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objFieldInIssueTypeArray;
			
		}

		//
		// AddFieldInTransition
		//
		public int AddFieldInTransition( int iFieldIdToAdd )
		{
			// Field id 4 is refused before any transaction opens. Nothing is rolled back or
			// logged, and the exception is not rewrapped with a field name. A copy whose source
			// holds this id fails for the same reason.
			if( iFieldIdToAdd == 4 )
			{
				throw new ITAException( EnumITAException.enumFieldsCannotAddStateInTransition );
			}

			string sFieldName = "";

			try
			{
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				// Checks that the field is on the issue type, that the transition and issue type
				// load, and that the field is not already here, in that order.
				ValidateFields( iFieldIdToAdd );

				Field objField = new Field( iFieldIdToAdd, m_objDbProvider );	
				sFieldName = objField.GetFieldName();

				FieldConfigurationAccess objFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				// The transition id is the owner id; the issue type id travels in the last
				// argument.
				int iInsertId = objFieldConfigurationAccess.Insert( 
					iFieldIdToAdd,
					EnumFieldsConfigurationFromType.enumWorkflowTransition,
					m_iWorkflowTransitionId,
					m_iIssueTypeId );

				m_objDbProvider.CommitTransaction();

				return iInsertId;	
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				// ITAExceptions gain the field name; SystemExceptions are rethrown unchanged.
				throw new ITAException( " field \"" + sFieldName + "\" in transition", ex );
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		public void CopyFromFieldsInTransition( FieldsInTransition objSourceFieldsInTransition )
		{
			try
			{
				// Every source field must also be configured on this object's issue type and
				// absent from this transition. Otherwise AddFieldInTransition throws and the whole
				// copy rolls back with a wrapped exception.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				int iFieldId;
				int iInsertId;
				FieldInTransition objFieldInTransition;

				foreach ( FieldInTransition objSourceFieldInTransition in objSourceFieldsInTransition.GetAllFieldsInTransition() )
				{
					iFieldId = objSourceFieldInTransition.GetFieldId();

					iInsertId = this.AddFieldInTransition( iFieldId );
					// Built from the new row id, so the copied rules attach to the inserted row.
					objFieldInTransition = new FieldInTransition( iInsertId, iFieldId, m_iWorkflowTransitionId, m_iIssueTypeId, m_objDbProvider );
					objFieldInTransition.GetFieldRules().CopyFromRules( objSourceFieldInTransition.GetFieldRules() );
				}

				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException( " fields in transition", ex );
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		//
		// GetAllFieldsInTransition
		//
		public FieldInTransitionArray GetAllFieldsInTransition()
		{
			FieldInTransitionArray objFieldInTransitionArray = new FieldInTransitionArray();
			try
			{
				// Rows are selected by transition id. The third column is that owner id, while the
				// issue type id comes from this instance, not from the row.
				FieldConfigurationAccess odbFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				DataResultTable objDrtFieldsInTransition = odbFieldConfigurationAccess.GetList( 
					EnumFieldsConfigurationFromType.enumWorkflowTransition,
					m_iWorkflowTransitionId );
				AssertHelper.AssertNotNull( objDrtFieldsInTransition, "DataResultTable drtFieldsInTransition cannot be null." );

				FieldInTransition objFieldInTransition;
				foreach ( DataResultRow objDrrFieldInTransition in objDrtFieldsInTransition.GetRows() )
				{
					objFieldInTransition = new FieldInTransition( 
						objDrrFieldInTransition.GetInt32( FieldConfigurationAccess.FieldConfigurationId ), 
						objDrrFieldInTransition.GetInt32( FieldConfigurationAccess.FieldId ), 
						objDrrFieldInTransition.GetInt32( FieldConfigurationAccess.IssueTypeOrStateOrTransitionId ), 
						m_iIssueTypeId, m_objDbProvider );

					objFieldInTransitionArray.Add( objFieldInTransition );
				}

			}
			catch( ITAException ex )
			{
				objFieldInTransitionArray = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				objFieldInTransitionArray = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objFieldInTransitionArray;
		}

		public DataResultTable GetFieldListInTransition()
		{
			DataResultTable objDrtFieldsInTransition = null;

			try
			{
				// Returns the table from GetFieldList as is, without building FieldInTransition
				// objects.
				FieldConfigurationAccess odbFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				objDrtFieldsInTransition = odbFieldConfigurationAccess.GetFieldList( 
					EnumFieldsConfigurationFromType.enumWorkflowTransition,
					m_iWorkflowTransitionId );
				AssertHelper.AssertNotNull( objDrtFieldsInTransition, "DataResultTable drtFieldsInTransition cannot be null." );
			}
			catch( ITAException ex )
			{
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objDrtFieldsInTransition;
		}

		//
		// GetFieldsInTransition
		//
		public FieldInTransitionArray GetFieldsInTransition( EnumFieldDataType enumFieldDataType )
		{
			FieldInTransitionArray objFieldInTransitionArray = new FieldInTransitionArray();
			try
			{
				// Filters in memory by the data type of each row's Field.
				foreach ( FieldInTransition objFieldInTransition in GetAllFieldsInTransition() )
				{
					if ( objFieldInTransition.GetField().GetFieldDataType() == enumFieldDataType )
					{
						objFieldInTransitionArray.Add( objFieldInTransition );
					}
				}

			}
			catch( ITAException ex )
			{
				objFieldInTransitionArray = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				objFieldInTransitionArray = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return objFieldInTransitionArray;
		}

		public void DeleteAllFieldsInTransition()
		{
			try
			{
				// The list is read once before any row is deleted; all deletes share one
				// transaction.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				foreach( FieldInTransition objFieldInTransition in GetAllFieldsInTransition() )
				{
					objFieldInTransition.Delete();
				}

				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

		}

		public void DeleteTheUser( int iUserId )
		{
			try
			{
				// Hands the user id to every row on this transition; an error from any row rolls
				// back all of them.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				foreach( FieldInTransition objFieldInTransition in GetAllFieldsInTransition() )
				{
					objFieldInTransition.DeleteTheUser( iUserId );
				}

				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

		}

		public void DeleteTheGroup( int iGroupId )
		{
			try
			{
				// Same pattern as DeleteTheUser, applied to a group id.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				foreach( FieldInTransition objFieldInTransition in GetAllFieldsInTransition() )
				{
					objFieldInTransition.DeleteTheGroup( iGroupId );
				}

				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

		}

		public void CheckTheFieldIsUsedInFieldsInTransition( int iFieldId )
		{
			// Acts as a guard: it throws enumFieldsFieldUsedByTransition when the field id has a
			// row on this transition and returns normally otherwise.
			try
			{
				foreach( FieldInTransition objFieldInTransition in GetAllFieldsInTransition() )
				{
					if ( objFieldInTransition.GetFieldId()  == iFieldId )
					{
						throw new ITAException( EnumITAException.enumFieldsFieldUsedByTransition );
					}
				}
			}
			catch( ITAException ex )
			{
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		private void ValidateFields( int iFieldId )
		{
			IsValidField( iFieldId );
			IsValidTransition();
			IsValidIssueType();
			
			IsFieldConfigurationExist( iFieldId );
		}

		private void IsValidField( int iFieldId )
		{
			// Transition fields must come from the issue type's configured fields; an absent field
			// throws enumFieldsFieldNotExistInIssueType.
			FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType( m_iIssueTypeId, m_objDbProvider );
			if ( !objFieldsInIssueType.GetIsExistInIssueType( iFieldId ) )
			{
				throw new ITAException( EnumITAException.enumFieldsFieldNotExistInIssueType );
			}
		}

		private void IsValidIssueType()
		{
			// The IssueType constructor serves as the existence check; the object itself is
			// discarded.
			new IssueType( m_iIssueTypeId, m_objDbProvider );
		}

		private void IsValidTransition()
		{
			// The same constructor check, applied to the transition id.
			new WorkflowTransition( m_iWorkflowTransitionId, m_objDbProvider );
		}

		//
		// IsFieldConfigurationExist
		//
		private void IsFieldConfigurationExist( int iFieldId )
		{
			// Throws enumFieldsFieldExistInTransition, which AddFieldInTransition rewraps with the
			// field name.
			if ( GetIsExistInTransition( iFieldId ) )
			{
				throw new ITAException( EnumITAException.enumFieldsFieldExistInTransition );
			}
		}

		//
		// GetIsExistInTransition
		//
		private bool GetIsExistInTransition( int iFieldId )
		{
			// Each row already belongs to this transition, and each row's issue type id is this
			// instance's own, so in practice only the field id comparison can fail.
			FieldInTransitionArray objFieldInTransitionArray = GetAllFieldsInTransition();
			foreach( FieldInTransition objFieldInTransition in objFieldInTransitionArray )
			{
				if ( objFieldInTransition.GetFieldId() == iFieldId &&
					objFieldInTransition.GetIssueTypeId() == m_iIssueTypeId &&
					objFieldInTransition.GetWorkflowTransitionId() == m_iWorkflowTransitionId )
				{
					return true;
				}
			}

			return false;
		}
	}
}
