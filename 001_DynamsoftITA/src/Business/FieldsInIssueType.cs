/*
 * Manages which fields are configured for one issue type. It reads and writes field configuration
 * rows through FieldConfigurationAccess, using the from-type enumIssueType and the issue type id
 * held by the instance. Read methods turn each result row into a FieldInIssueType.
 * GetFieldsNotInIssueType, GetFieldsInIssueType and GetIsExistInIssueType then filter that list in
 * memory instead of querying again. Write methods open a serializable transaction on the shared
 * DbProvider; on ITAException or SystemException they roll it back, log the message and rethrow.
 * AddFieldInIssueType is the single insert path, and InitFieldsInIssueType and
 * CopyFromFieldsInIssueType call it once per field.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class FieldsInIssueType
	{
		/// <summary>
		/// Scopes every query and insert in this class. It is not checked at construction, only
		/// when AddFieldInIssueType loads the IssueType.
		/// </summary>
		private int m_iIssueTypeId;
		/// <summary>
		/// Passed to every access object and child object built here, so all their work runs on the
		/// same provider that the transactions below are opened on.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Only the provider is checked; any issue type id is accepted until a write validates it.
		/// </summary>
		public FieldsInIssueType( int iIssueTypeId, DbProvider objDbProvider )
		{
			AssertHelper.Assert( objDbProvider != null, "DbProvider cannot be null." );
			
			m_objDbProvider = objDbProvider;
			m_iIssueTypeId = iIssueTypeId;
		}

		//
		// GetFieldsNotInIssueType
		//
		public FieldArray GetFieldsNotInIssueType()
		{
			// Builds the list of non-system fields that have no configuration row for this issue
			// type, in the order GetAllFields returns them.
			FieldArray objFieldInIssueTypeArray = new FieldArray();

			try
			{
				Fields objFields = new Fields( m_objDbProvider );

				// Loaded once before the loop so the configured list is not queried again for each
				// field.
				FieldInIssueTypeArray objAllFieldInIssueTypeArray = GetAllFieldsInIssueType();

				Field lFieldInIssueTypeElement;

				int iIndex;
				foreach( Field objField in objFields.GetAllFields() )
				{
					lFieldInIssueTypeElement = objField;
					// System-category fields are never offered here; InitFieldsInIssueType adds
					// them separately.
					if ( lFieldInIssueTypeElement.GetFieldCategory() != EnumFieldCategory.enumSystem )
					{
						iIndex = 0;
						foreach( FieldInIssueType objFieldInIssueType in objAllFieldInIssueTypeArray )
						{
							if ( lFieldInIssueTypeElement.GetFieldId() == objFieldInIssueType.GetFieldId() )
								break;
							iIndex += 1;
						}

						// The inner loop stops at the first match, so iIndex equals Count only
						// when nothing matched. With 3 configured fields, a field matching the
						// second stops at 1 and is skipped; an unmatched field runs to 3 and is
						// added.
						if( iIndex == objAllFieldInIssueTypeArray.Count )
						{
							objFieldInIssueTypeArray.Add( objField );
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
		// GetAllowedValuesFieldId
		//
		public IntArray GetAllowedValuesFieldId()
		{
			// Collects the FieldId column of each row SelectAllowedValueField returns for this
			// issue type, in row order. An empty table gives an empty array.
			IntArray iaFieldId = new IntArray();

			try
			{
				DataResultTable drtFieldId = null;

				RuleAccess odbRules = new RuleAccess( m_objDbProvider );
				drtFieldId = odbRules.SelectAllowedValueField( m_iIssueTypeId );

				AssertHelper.AssertNotNull( drtFieldId, "DataResultTable drtFieldId cannot be null." );

				foreach ( DataResultRow drrFieldId in drtFieldId.GetRows() )
				{
					iaFieldId.Add( drrFieldId.GetInt32( RuleAccess.FieldId ) );
				}
			}
			catch( ITAException ex )
			{
				iaFieldId = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch( SystemException ex )
			{
				iaFieldId = null;
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return iaFieldId;
		}

		public void InitFieldsInIssueType()
		{
			try
			{
				// Adds every system-category field in one serializable transaction; a failure on
				// any field reaches the catch blocks, which roll back this transaction. Running
				// this on an issue type that already has one of those fields fails, because
				// AddFieldInIssueType rejects duplicates.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				Fields objFields = new Fields( m_objDbProvider );
				foreach( Field objField in 
					objFields.GetFieldsByFieldCategory( EnumFieldCategory.enumSystem ) )
				{
					AddFieldInIssueType( objField.GetFieldId() );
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

		//
		// AddFieldInIssueType
		//
		public int AddFieldInIssueType( int iFieldIdToAdd )
		{
			// Stays empty until the Field loads, so a failure in ValidateFields yields a message
			// with an empty quoted name.
			string sFieldName = "";

			try
			{
				// The duplicate check in ValidateFields and the insert run inside the same
				// serializable transaction.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				// Throws if the issue type cannot be loaded or the field already has a row for
				// this issue type.
				ValidateFields( iFieldIdToAdd );

				// Loaded here only to get the name used in the wrapped error message.
				Field objField = new Field( iFieldIdToAdd, m_objDbProvider );	
				sFieldName = objField.GetFieldName();

				FieldConfigurationAccess objFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				// The issue type id is passed both as the owner id and as the issue type id. The
				// returned row id becomes the configuration id of the FieldInIssueType that
				// callers build.
				int iInsertId = objFieldConfigurationAccess.Insert( 
					iFieldIdToAdd,
					EnumFieldsConfigurationFromType.enumIssueType,
					m_iIssueTypeId,
					m_iIssueTypeId );

				m_objDbProvider.CommitTransaction();

				return iInsertId;	
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				// ITAExceptions are rewrapped with the field name for context; SystemExceptions
				// below are rethrown unchanged.
				throw new ITAException( " field \"" + sFieldName + "\" in issue type", ex );
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		public void CopyFromFieldsInIssueType( FieldsInIssueType objSourceFieldsInIssueType )
		{
			try
			{
				// Re-adds each of the source's fields here, then copies its rules, all in one
				// transaction. If this issue type already has any of those fields,
				// AddFieldInIssueType throws and the whole copy is rolled back.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				int iFieldId;
				int iInsertId;
				FieldInIssueType objFieldInIssueType;

				foreach ( FieldInIssueType objSourceFieldInIssueType in objSourceFieldsInIssueType.GetAllFieldsInIssueType() )
				{
					iFieldId = objSourceFieldInIssueType.GetFieldId();

					iInsertId = this.AddFieldInIssueType( iFieldId );
					// Built from the insert id rather than reloaded, so the rules are copied onto
					// the row just inserted.
					objFieldInIssueType = new FieldInIssueType( iInsertId, iFieldId, m_iIssueTypeId, m_objDbProvider );
					objFieldInIssueType.GetFieldRules().CopyFromRules( objSourceFieldInIssueType.GetFieldRules() );
				}

				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw new ITAException( " fields in issue type", ex );
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		//
		// GetAllFieldsInIssueType
		//
		public FieldInIssueTypeArray GetAllFieldsInIssueType()
		{
			// Maps each configuration row of this issue type to a FieldInIssueType, using the
			// configuration id, field id and owner id columns, in the order GetList returns them.
			// No rows gives an empty array.
			FieldInIssueTypeArray objFieldInIssueTypeArray = new FieldInIssueTypeArray();
			try
			{
				FieldConfigurationAccess odbFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				DataResultTable objDrtFieldsInIssueType = odbFieldConfigurationAccess.GetList( 
					EnumFieldsConfigurationFromType.enumIssueType,
					m_iIssueTypeId );
				AssertHelper.AssertNotNull( objDrtFieldsInIssueType, "DataResultTable drtFieldsInIssueType cannot be null." );

				FieldInIssueType objFieldInIssueType;
				foreach ( DataResultRow objDrrFieldInIssueType in objDrtFieldsInIssueType.GetRows() )
				{
					objFieldInIssueType = new FieldInIssueType( 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.FieldConfigurationId ), 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.FieldId ), 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.IssueTypeOrStateOrTransitionId ), 
						m_objDbProvider );

					objFieldInIssueTypeArray.Add( objFieldInIssueType );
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

		public FieldInIssueTypeArray GetAllFieldsInIssueTypeSortByName()
		{
			// Same row mapping as GetAllFieldsInIssueType, but the rows come from
			// GetListSortByName.
			FieldInIssueTypeArray objFieldInIssueTypeArray = new FieldInIssueTypeArray();
			try
			{
				FieldConfigurationAccess odbFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				DataResultTable objDrtFieldsInIssueType = odbFieldConfigurationAccess.GetListSortByName( 
					EnumFieldsConfigurationFromType.enumIssueType,
					m_iIssueTypeId );
				AssertHelper.AssertNotNull( objDrtFieldsInIssueType, "DataResultTable drtFieldsInIssueType cannot be null." );

				FieldInIssueType objFieldInIssueType;
				foreach ( DataResultRow objDrrFieldInIssueType in objDrtFieldsInIssueType.GetRows() )
				{
					objFieldInIssueType = new FieldInIssueType( 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.FieldConfigurationId ), 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.FieldId ), 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.IssueTypeOrStateOrTransitionId ), 
						m_objDbProvider );

					objFieldInIssueTypeArray.Add( objFieldInIssueType );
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

		public FieldInIssueTypeArray GetFieldsInIssueTypeNoDateType()
		{
			// Same row mapping again, with rows from GetListNoDateTypeSortByName.
			FieldInIssueTypeArray objFieldInIssueTypeArray = new FieldInIssueTypeArray();
			try
			{
				FieldConfigurationAccess odbFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				DataResultTable objDrtFieldsInIssueType = odbFieldConfigurationAccess.GetListNoDateTypeSortByName( 
					EnumFieldsConfigurationFromType.enumIssueType,
					m_iIssueTypeId );
				AssertHelper.AssertNotNull( objDrtFieldsInIssueType, "DataResultTable drtFieldsInIssueType cannot be null." );

				FieldInIssueType objFieldInIssueType;
				foreach ( DataResultRow objDrrFieldInIssueType in objDrtFieldsInIssueType.GetRows() )
				{
					objFieldInIssueType = new FieldInIssueType( 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.FieldConfigurationId ), 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.FieldId ), 
						objDrrFieldInIssueType.GetInt32( FieldConfigurationAccess.IssueTypeOrStateOrTransitionId ), 
						m_objDbProvider );

					objFieldInIssueTypeArray.Add( objFieldInIssueType );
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

		public DataResultTable GetFieldListInIssueType()
		{
			// Returns the table from GetFieldList as is, without building FieldInIssueType
			// objects.
			DataResultTable objDrtFieldsInIssueType = null;

			try
			{
				FieldConfigurationAccess odbFieldConfigurationAccess = new FieldConfigurationAccess( m_objDbProvider );
				objDrtFieldsInIssueType = odbFieldConfigurationAccess.GetFieldList( 
					EnumFieldsConfigurationFromType.enumIssueType,
					m_iIssueTypeId );
				AssertHelper.AssertNotNull( objDrtFieldsInIssueType, "DataResultTable drtFieldsInIssueType cannot be null." );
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

			return objDrtFieldsInIssueType;
		}

		//
		// GetFieldsInIssueType
		//
		public FieldInIssueTypeArray GetFieldsInIssueType( EnumFieldDataType enumFieldDataType )
		{
			// Filters in memory: it loads every configured field and keeps those whose Field data
			// type equals the argument, loading each Field through GetField.
			FieldInIssueTypeArray objFieldInIssueTypeArray = new FieldInIssueTypeArray();
			try
			{
				foreach ( FieldInIssueType objFieldInIssueType in GetAllFieldsInIssueType() )
				{
					if ( objFieldInIssueType.GetField().GetFieldDataType() == enumFieldDataType )
					{
						objFieldInIssueTypeArray.Add( objFieldInIssueType );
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
		// GetIsExistInIssueType
		//
		public bool GetIsExistInIssueType( int iFieldId )
		{
			try
			{
				// A linear scan of the full configured list. The issue type test compares the
				// owner column, which GetList already limited to this id, so the field id decides.
				// An issue type with no rows gives false.
				FieldInIssueTypeArray objFieldInIssueTypeArray = GetAllFieldsInIssueType();
				foreach( FieldInIssueType objFieldInIssueType in objFieldInIssueTypeArray )
				{
					if ( objFieldInIssueType.GetFieldId() == iFieldId &&
						objFieldInIssueType.GetIssueTypeId() == m_iIssueTypeId )
					{
						return true;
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

			return false;
		}

		//
		// DeleteAllFieldsInIssueType
		//
		public void DeleteAllFieldsInIssueType()
		{
			try
			{
				// The list is read once before any delete. DeleteFieldIncludeSystemField is used
				// so the rows added by InitFieldsInIssueType are removed as well.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				foreach( FieldInIssueType objFieldInIssueType in GetAllFieldsInIssueType() )
				{
					objFieldInIssueType.DeleteFieldIncludeSystemField();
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
				// Hands the user id to every configured field in one transaction; an error from
				// any field rolls back the changes made for all of them.
				m_objDbProvider.BeginTransaction( IsolationLevel.Serializable );

				foreach( FieldInIssueType objFieldInIssueType in GetAllFieldsInIssueType() )
				{
					objFieldInIssueType.DeleteTheUser( iUserId );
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

				foreach( FieldInIssueType objFieldInIssueType in GetAllFieldsInIssueType() )
				{
					objFieldInIssueType.DeleteTheGroup( iGroupId );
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

		private void ValidateFields( int iFieldId )
		{
			// The issue type check runs before the duplicate check, so an unknown issue type fails
			// first.
			IsValidIssueType();
			IsFieldConfigurationExist( iFieldId );
		}

		private void IsValidIssueType()
		{
			// The IssueType constructor serves as the existence check; the object is discarded,
			// and the check relies on the constructor throwing for an id it cannot load.
			new IssueType( m_iIssueTypeId, m_objDbProvider );
		}

		//
		// IsFieldConfigurationExist
		//
		private void IsFieldConfigurationExist( int iFieldId )
		{
			// Throws enumFieldsFieldExist, which AddFieldInIssueType catches and rewraps with the
			// field name.
			if ( GetIsExistInIssueType( iFieldId ) )
			{
				throw new ITAException( EnumITAException.enumFieldsFieldExist );
			}
		}
	}
}
