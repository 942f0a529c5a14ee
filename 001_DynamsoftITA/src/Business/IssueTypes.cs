/*
 * Manages the issue types that belong to one project or template, using the DbProvider given at
 * construction. Reads turn rows from IssueTypeAccess into IssueType objects. Every change opens a
 * serializable transaction on that provider and commits on success. On ITAException or
 * SystemException it rolls back, logs and rethrows. Adding an issue type inserts its row first,
 * then initializes its fields, notifications and form layout under the new id.
 */
using System;
using System.Reflection;
using System.Data;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for IssueTypes.
	/// </summary>
	public class IssueTypes
	{
		/// <summary>
		/// Id of the project or template whose issue types this instance reads and inserts; the
		/// select, the existence check and the duplicate-name check all pass it.
		/// </summary>
		private int m_iProjectOrTemplateId = 0;
		/// <summary>
		/// Handed to every access object and every IssueType built here; all transactions in this
		/// class are begun, committed and rolled back on it.
		/// </summary>
		private DbProvider m_objDbProvider = null;

		public int GetProjectOrTemplateId()
		{
			return m_iProjectOrTemplateId;
		}

		public IssueTypes(int iProjectOrTemplateId, DbProvider objDbProvider)
		{
			m_iProjectOrTemplateId = iProjectOrTemplateId;
			m_objDbProvider = objDbProvider;
		}
		
		/// <summary>
		/// Builds a fresh array from the rows selected for the project or template id, so with no
		/// rows the result is empty rather than null; each IssueType gets the same DbProvider.
		/// </summary>
		public IssueTypeArray GetAllIssueTypes()
		{
			IssueTypeArray objIssueTypeArray = null;

			try
			{
				objIssueTypeArray = new IssueTypeArray();

				IssueTypeAccess objIssueTypeAccess = new IssueTypeAccess(m_objDbProvider);

				DataResultTable objTable = objIssueTypeAccess.SelectByProjectOrTemplateId(m_iProjectOrTemplateId);

				IssueType objIssueType = null;

				foreach(DataResultRow row in objTable.GetRows())
				{
					objIssueType = new IssueType(row.GetInt32(IssueTypeAccess.IssueTypeId), row.GetString(IssueTypeAccess.IssueTypeName), row.GetString(IssueTypeAccess.Description), row.GetInt32(IssueTypeAccess.ProjectOrTemplateId), row.GetBoolean(IssueTypeAccess.IsProjectTemplate), m_objDbProvider);

					objIssueTypeArray.Add(objIssueType);
				}
			}
			catch(ITAException e)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}

			return objIssueTypeArray;
		}

		public int AddIssueType(string strName, string strDescription)
		{
			int iIssueTypeId = 0;

			try
			{
				// Begun before AddIssueTypeSelf, which begins and commits its own transaction; the
				// three Init steps below need the id it returns, so they must follow the insert.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				iIssueTypeId = AddIssueTypeSelf(strName, strDescription);

				FieldsInIssueType objFieldsInIssueType = new FieldsInIssueType(iIssueTypeId, m_objDbProvider);

				objFieldsInIssueType.InitFieldsInIssueType();

				Notifications objNotifications = new Notifications(iIssueTypeId, m_objDbProvider);

				objNotifications.InitNotifications();

				LayoutControls objFormLayout = new LayoutControls(iIssueTypeId, m_objDbProvider);

				objFormLayout.InitForm();

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				// ITA errors are wrapped with the issue type name for context, while system
				// exceptions below are rethrown as they are.
				throw new ITAException("issue type \"" + strName + "\"", e);
			}
			catch(SystemException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}

			return iIssueTypeId;
		}
		
		/// <summary>
		/// For each source issue type, inserts a row here with the same name and description, then
		/// copies the rest from the source into it. A name already used here makes AddIssueTypeSelf
		/// throw, which stops the loop and reaches the rollback below.
		/// </summary>
		public void CopyFromIssueTypes(IssueTypes objSourceIssueTypes)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				int iIssueTypeId = 0;

				foreach(IssueType objSourceIssueType in objSourceIssueTypes.GetAllIssueTypes())
				{
					iIssueTypeId = AddIssueTypeSelf(objSourceIssueType.GetName(), objSourceIssueType.GetDescription());

					// Takes the new id and this instance's project or template id, but the
					// project-template flag comes from the source issue type.
					IssueType objIssueType = new IssueType(iIssueTypeId, objSourceIssueType.GetName(), objSourceIssueType.GetDescription(), m_iProjectOrTemplateId, objSourceIssueType.GetIsProjectTemplate(), m_objDbProvider);

					objIssueType.CopyFromIssueType(objSourceIssueType);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
		}

		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				// Read after the transaction begins; each Delete then runs on this provider, and
				// any failure rolls back and rethrows.
				IssueTypeArray objIssueTypeArray = GetAllIssueTypes();

				foreach(IssueType objIssueType in objIssueTypeArray)
				{
					objIssueType.Delete();
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
		}

		/// <summary>
		/// Returns true at the first issue type using the field and false when none do, including
		/// when there are no issue types; unlike the methods around it, it opens no transaction.
		/// </summary>
		public bool IsFieldUsed(int iFieldId)
		{
			IssueTypeArray objIssueTypeArray = GetAllIssueTypes();

			foreach(IssueType objIssueType in objIssueTypeArray)
			{
				if(objIssueType.IsFieldUsed(iFieldId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes the user from each issue type in turn within one transaction;
		/// DeleteTheGroupInIssueTypes below does the same for a group.
		/// </summary>
		public void DeleteTheUserInIssueTypes(int iUserId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				IssueTypeArray objIssueTypeArray = GetAllIssueTypes();

				foreach(IssueType objIssueType in objIssueTypeArray)
				{
					objIssueType.DeleteTheUserInIssueType(iUserId);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
		}

		public void DeleteTheGroupInIssueTypes(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				IssueTypeArray objIssueTypeArray = GetAllIssueTypes();

				foreach(IssueType objIssueType in objIssueTypeArray)
				{
					objIssueType.DeleteTheGroupInIssueType(iGroupId);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
		}

		/// <summary>
		/// Inserts one issue-type row and returns its new id. The name is trimmed before
		/// validation, so " Bug " is checked and stored as "Bug", and a name of only spaces fails
		/// as empty.
		/// </summary>
		private int AddIssueTypeSelf(string strName, string strDescription)
		{
			int iIssueTypeId = 0;

			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				strName = strName.Trim();

				ValidateFields(strName, strDescription);

				ProjectOrTemplateAccess objProjectAccess = new ProjectOrTemplateAccess(m_objDbProvider);

				DataResultTable objTable = objProjectAccess.SelectByProjectOrTemplateId(m_iProjectOrTemplateId);

				// No row for the id means the project or template does not exist, so nothing is
				// inserted.
				if(objTable.GetRows().Count < 1)
				{
					throw new ITAException(EnumITAException.enumProjectOrTemplateNotExist);
				}

				IssueTypeAccess objIssueTypeAccess = new IssueTypeAccess(m_objDbProvider);

				iIssueTypeId = objIssueTypeAccess.Insert(strName, strDescription, m_iProjectOrTemplateId);

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}
			catch(SystemException e)
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);

				throw e;
			}

			return iIssueTypeId;
		}

		private void ValidateFields(string strName, string strDescription)
		{
			IsValidName(strName);

			IsValidDescription(strDescription);
		}

		/// <summary>
		/// Checks run in order: empty, then length, then already used; the first one that fails
		/// decides which ITAException is thrown.
		/// </summary>
		private void IsValidName(string strName)
		{
			if(strName == null || strName == "")
			{
				throw new ITAException(EnumITAException.enumIssueTypeNameEmpty);
			}

			if(!Common.CheckLenIsNotLargerThan256(strName))
			{
				throw new ITAException(EnumITAException.enumIssueTypeLengthError);
			}

			if(IsNameUsedByOther(strName))
			{
				throw new ITAException(EnumITAException.enumIssueTypeExist);
			}
		}

		private void IsValidDescription(string strDescription)
		{
			// The description is not trimmed, and only its length is checked here, not whether it
			// is empty.
			if(!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				throw new ITAException(EnumITAException.enumIssueTypeDescriptionLengthError);
			}
		}

		private bool IsNameUsedByOther(string strName)
		{
			// Check in this project
			IssueTypeAccess objAccess = new IssueTypeAccess(m_objDbProvider);

			// The query is given this instance's project or template id and the trimmed name; a
			// null table or zero rows means the name is free.
			DataResultTable objUserTable = objAccess.SelectByIssueTypeNameInTheProject(m_iProjectOrTemplateId, strName);

			if(objUserTable == null || objUserTable.GetRows().Count <= 0)
			{
				return false;
			}

			return true;
		}
	}
}
