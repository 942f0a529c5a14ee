using System;
using System.Data;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// FieldInIssueType is a value object of the entity FieldConfiguration whose FromType is the
	/// issue type: one field configured in one issue type. It holds the field configuration id,
	/// the field id and the issue type id, read through FieldConfigurationAccess, and gives access
	/// to the field's rules in the issue type.
	/// </summary>
	public class FieldInIssueType
	{
		#region declaration
		/// <summary>
		/// The system generates an unique primary key for each entry within the system.
		/// </summary>
		private int m_iFieldConfigurationId;

		/// <summary>
		/// The field id
		/// </summary>
		private int m_iFieldId;

		/// <summary>
		/// The issue type ID
		/// </summary>
		private int m_iIssueTypeId;

		/// <summary>
		/// The database provider
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetFieldConfigurationId()
		{
			return m_iFieldConfigurationId;
		}	

		public int GetFieldId()
		{
			return m_iFieldId;
		}

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}
		
		/// <summary>
		/// Get field method
		/// </summary>
		/// <returns>Field: the field with the id m_iFieldId</returns>
		public Field GetField()
		{
			return new Field(GetFieldId(), m_objDbProvider);
		}
		#endregion

		/// <summary>
		/// Constructor method that loads an existing field configuration by its ID.
		/// </summary>
		/// <param name="iFieldConfigurationId">The ID of the component in FieldConfiguration database table</param>
		///<param name="objDbProvider">DB provider instance</param>
		public FieldInIssueType(int iFieldConfigurationId, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider!=null,"DbProvider cannot be null.");
				m_objDbProvider=objDbProvider;
				FieldConfigurationAccess objFieldConfigurationDataAccess=new FieldConfigurationAccess(m_objDbProvider);
				DataResultTable drtFieldInIssueType=objFieldConfigurationDataAccess.SelectById(iFieldConfigurationId);
				AssertHelper.AssertNotNull(drtFieldInIssueType,"DataResultTable drtFieldInIssueType cannot be null.");
				AssertHelper.Assert(drtFieldInIssueType.GetRows().Count <2,"Field in issue type should be unique.");
				if(drtFieldInIssueType.GetRows().Count==0)
				{
					throw new ITAException(EnumITAException.enumFieldsFieldNotExistInIssueType);
				}
				DataResultRow drr=drtFieldInIssueType.GetRow(0);
				m_iFieldConfigurationId =drr.GetInt32(FieldConfigurationAccess.FieldConfigurationId);
				m_iFieldId = drr.GetInt32(FieldConfigurationAccess.FieldId);
				m_iIssueTypeId=drr.GetInt32(FieldConfigurationAccess.IssueTypeId);
			}
			catch(ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			catch(SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
		}
		
		/// <summary>
		/// Constructor method that builds an instance from the given values; the database is not
		/// queried.
		/// </summary>
		public FieldInIssueType(int iFieldConfigurationId, int iFieldId, int iIssueTypeId, DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider!=null,"DbProvider cannot be null.");
			m_objDbProvider=objDbProvider;
			m_iFieldConfigurationId =iFieldConfigurationId;
			m_iFieldId = iFieldId;
			m_iIssueTypeId=iIssueTypeId;
		}

		/// <summary>
		/// Removes a field that is not a system field from the issue type. The field must not be
		/// used by the issue type's transitions, form or notifications.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				if (GetField().GetFieldCategory() == EnumFieldCategory.enumSystem)
				{
					throw new ITAException(EnumITAException.enumFieldsDeleteSystemFieldFail);
				}
				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
				objIssueType.GetWorkflow().CheckTheFieldIsUsedInWorkflow(m_iFieldId);
				objIssueType.GetLayoutControls().CheckTheFieldIsUsedInLayoutControls(m_iFieldId);
				if (objIssueType.GetNotifications().GetAllNotifications(m_iFieldId).Count > 0)
				{
					throw new ITAException(EnumITAException.enumFieldsFieldUsedByNotification);
				}
				DeleteFieldIncludeSystemField();
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				throw new ITAException(" field \"" + GetField().GetFieldName()+ "\" in issue type", objITAException );
			}
			catch(SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// Deletes the field configuration and its rules, whatever the field's category.
		/// </summary>
		public void DeleteFieldIncludeSystemField()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GetFieldRules().DeleteAllRules();
				FieldConfigurationAccess objFieldConfigurationAccess = new FieldConfigurationAccess(m_objDbProvider);
				objFieldConfigurationAccess.Delete(m_iFieldConfigurationId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				throw objITAException;
			}
			catch(SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objSystemException.Message);
				throw objSystemException;
			}
		}

		#region methods related to FieldsRule class
		/// <summary>
		/// The rules of the field in the issue type; When and WhenNot rules can be added at this
		/// level.
		/// </summary>
		public Rules GetFieldRules()
		{   
			return new Rules(m_iFieldConfigurationId, m_iIssueTypeId, m_iFieldId, true, EnumFieldsConfigurationFromType.enumIssueType, m_objDbProvider);
		}

		/// <summary>
		/// Delete the user -- iUserId - from each fields rules in the fieldInIssueType.
		/// </summary>
		public void DeleteTheUser(int iUserId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GetFieldRules().DeleteTheUser(iUserId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				throw new ITAException(" field \"" + GetField().GetFieldName()+ "\" in issue type", objITAException );
			}
			catch (SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		/// <summary>
		/// Delete the group -- iGroupId - from each fields rules in the fieldInIssueType.
		/// </summary>
		public void DeleteTheGroup(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GetFieldRules().DeleteTheGroup(iGroupId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),objITAException.Message);
				throw new ITAException(" field \"" + GetField().GetFieldName()+ "\" in issue type", objITAException );
			}
			catch (SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}
		#endregion
	}
}
