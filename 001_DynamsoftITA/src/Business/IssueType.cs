/*
 * Loads, edits, copies and deletes one issue type that belongs to a project or a project template,
 * using a DbProvider the caller supplies. Each write method opens a transaction on that provider,
 * works through the helper objects for fields, workflow, layout controls and notifications, and
 * then commits. On failure it rolls back, logs, and rethrows. The accessor methods build a fresh
 * helper bound to the issue type id on every call, so the helpers share only the provider and the
 * id.
 */
namespace Dynamsoft.ITA.Business
{
	using System;
	using System.Data;
	using System.Reflection;
	using Dynamsoft.ITA.Framework;
	using Dynamsoft.ITA.DataAccess;

	/// <summary>
	/// An issue type of a project or a project template.
	/// </summary>
	public class IssueType
	{
		/// <summary>
		/// Together with m_iProjectOrTemplateId and m_isProjectTemplate, these fields are filled
		/// once by a constructor. Only SetIssueTypeInfo changes name and description, and only
		/// after its commit succeeds.
		/// </summary>
		private int m_iIssueTypeId;
		private string m_strName;
		private string m_strDescription;
		private int m_iProjectOrTemplateId;
		private bool m_isProjectTemplate;
		private DbProvider m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}
		public int GetProjectOrTemplateId()
		{
			return m_iProjectOrTemplateId;
		}
		public string GetName()
		{
			return m_strName;
		}
		public string GetDescription()
		{
			return m_strDescription;
		}
		public bool GetIsProjectTemplate()
		{
			return m_isProjectTemplate;
		}

		/// <summary>
		/// Reads the row for iIssueTypeId. A result with two or more rows fails the assert; an
		/// empty result throws enumIssueTypeNotExist. Errors are logged and rethrown unchanged.
		/// </summary>
		public IssueType(int iIssueTypeId, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider!=null, "DbProvider cannot be null.");
				m_objDbProvider=objDbProvider;
				DataResultTable drtIssueType=null;
				IssueTypeAccess objIssueTypeAccess=new IssueTypeAccess(m_objDbProvider);
				drtIssueType=objIssueTypeAccess.SelectByIssueTypeId(iIssueTypeId);
				AssertHelper.AssertNotNull(drtIssueType, "DataResultTable drtIssueType");
				AssertHelper.Assert(drtIssueType.GetRows().Count<2, "Issue type id should be unique.");
				if(drtIssueType.GetRows().Count==0)
					throw new ITAException(EnumITAException.enumIssueTypeNotExist);
				DataResultRow drIssueType=drtIssueType.GetRow(0);
				m_iIssueTypeId=drIssueType.GetInt32(IssueTypeAccess.IssueTypeId);
				m_strName=drIssueType.GetString(IssueTypeAccess.IssueTypeName);
				m_strDescription=drIssueType.GetString(IssueTypeAccess.Description);
				m_iProjectOrTemplateId=drIssueType.GetInt32(IssueTypeAccess.ProjectOrTemplateId);
				m_isProjectTemplate=drIssueType.GetBoolean(IssueTypeAccess.IsProjectTemplate);
			}
			catch(ITAException err)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
			catch(SystemException err)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
		}

		/// <summary>
		/// Builds the object from values already known, with no database read, so nothing checks
		/// that the id exists.
		/// </summary>
		public IssueType(int iIssueTypeId, string strName, string strDescription, int iProjectOrTemplateId, bool isProjectTemplate, DbProvider objDbProvider)
		{
			m_iIssueTypeId=iIssueTypeId;
			m_iProjectOrTemplateId=iProjectOrTemplateId;
			m_strName=strName;
			m_strDescription=strDescription;
			m_isProjectTemplate=isProjectTemplate;
			m_objDbProvider=objDbProvider;
		}

		/// <summary>
		/// strName must not be null, because Trim runs before validation. Trimming first means a
		/// name of only spaces becomes "" and is rejected as empty. In the catch blocks m_strName
		/// still holds the old name, so the wrapped exception names the issue type as it was before
		/// the call.
		/// </summary>
		public void SetIssueTypeInfo(string strName, string strDescription)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);
				strName=strName.Trim();
				ValidateFields(strName, strDescription);
				// make sure the owning project or template still exists
				if(m_isProjectTemplate)
					new ProjectTemplate(m_iProjectOrTemplateId, m_objDbProvider);
				else
					new Project(m_iProjectOrTemplateId, m_objDbProvider);
				IssueTypeAccess objIssueTypeAccess=new IssueTypeAccess(m_objDbProvider);
				objIssueTypeAccess.Update(m_iIssueTypeId, strName, strDescription);
				m_objDbProvider.CommitTransaction();
				// The fields are updated only after the commit, so a failed update leaves this
				// object matching the stored row.
				m_strName=strName;
				m_strDescription=strDescription;
			}
			catch(ITAException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw new ITAException("issue type \""+m_strName+"\"", err);
			}
			catch(SystemException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
		}

		/// <summary>
		/// Removes, in order, the issue type's issues, notifications, layout controls, workflow and
		/// field list, and removes the issue type row itself last. All steps share one serializable
		/// transaction, so a failure at any step rolls back the ones before it.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				Issues objIssues=new Issues(m_objDbProvider);
				objIssues.DeleteByIssueTypeId(m_iIssueTypeId);
				Notifications objNotifications=new Notifications(m_iIssueTypeId, m_objDbProvider);
				objNotifications.Delete();
				LayoutControls objLayoutControls=new LayoutControls(m_iIssueTypeId, m_objDbProvider);
				objLayoutControls.Delete();
				Workflow objWorkflow=new Workflow(m_iIssueTypeId, m_objDbProvider);
				objWorkflow.Delete();
				FieldsInIssueType objFieldsInIssueType=new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
				objFieldsInIssueType.DeleteAllFieldsInIssueType();
				IssueTypeAccess objIssueTypeAccess=new IssueTypeAccess(m_objDbProvider);
				objIssueTypeAccess.Delete(m_iIssueTypeId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw new ITAException("issue type \""+m_strName+"\"", err);
			}
			catch(SystemException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
		}

		/// <summary>
		/// Each call below returns a new helper built from the issue type id and the shared
		/// provider; nothing is cached.
		/// </summary>
		public FieldsInIssueType GetFieldsInIssueType()
		{
			return new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
		}
		public Workflow GetWorkflow()
		{
			return new Workflow(m_iIssueTypeId, m_objDbProvider);
		}
		public LayoutControls GetLayoutControls()
		{
			return new LayoutControls(m_iIssueTypeId, m_objDbProvider);
		}
		public Notifications GetNotifications()
		{
			return new Notifications(m_iIssueTypeId, m_objDbProvider);
		}

		/// <summary>
		/// Removes references to the user from the fields, workflow and notifications of this issue
		/// type in one transaction. DeleteTheGroupInIssueType does the same for a group.
		/// </summary>
		public void DeleteTheUserInIssueType(int iUserId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				FieldsInIssueType objFieldsInIssueType=new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
				objFieldsInIssueType.DeleteTheUser(iUserId);
				Workflow objWorkflow=new Workflow(m_iIssueTypeId, m_objDbProvider);
				objWorkflow.DeleteTheUser(iUserId);
				Notifications objNotifications=new Notifications(m_iIssueTypeId, m_objDbProvider);
				objNotifications.DeleteTheUser(iUserId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw new ITAException("issue type \""+m_strName+"\"", err);
			}
			catch(SystemException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
		}

		public void DeleteTheGroupInIssueType(int iGroupId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				FieldsInIssueType objFieldsInIssueType=new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
				objFieldsInIssueType.DeleteTheGroup(iGroupId);
				Workflow objWorkflow=new Workflow(m_iIssueTypeId, m_objDbProvider);
				objWorkflow.DeleteTheGroup(iGroupId);
				Notifications objNotifications=new Notifications(m_iIssueTypeId, m_objDbProvider);
				objNotifications.DeleteTheGroup(iGroupId);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw new ITAException("issue type \""+m_strName+"\"", err);
			}
			catch(SystemException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
		}

		/// <summary>
		/// Replaces this issue type's fields, workflow, layout and notifications with copies from
		/// the source, in that order. The transaction is begun on this object's provider; reads
		/// through objSourceIssueType use that object's own provider. Unlike the other write
		/// methods, an ITAException is rethrown without being wrapped.
		/// </summary>
		public void CopyFromIssueType(IssueType objSourceIssueType)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				GetFieldsInIssueType().CopyFromFieldsInIssueType(objSourceIssueType.GetFieldsInIssueType());
				GetWorkflow().CopyFromWorkflow(objSourceIssueType.GetWorkflow());
				GetLayoutControls().CopyFromLayoutControls(objSourceIssueType.GetLayoutControls());
				GetNotifications().CopyFromNotifications(objSourceIssueType.GetNotifications());
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
			catch(SystemException err)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), err.Message);
				throw err;
			}
		}

		public bool IsFieldUsed(int iFieldId)
		{
			FieldsInIssueType objFieldsInIssueType=new FieldsInIssueType(m_iIssueTypeId, m_objDbProvider);
			return objFieldsInIssueType.GetIsExistInIssueType(iFieldId);
		}

		private void ValidateFields(string strName, string strDescription)
		{
			IsValidName(strName);
			IsValidDescription(strDescription);
		}

		/// <summary>
		/// Checks run in order: empty, then length through Common.CheckLenIsNotLargerThan256, then
		/// uniqueness. The first failure throws its own ITAException code.
		/// </summary>
		private void IsValidName(string strName)
		{
			if(strName==null||strName=="")
				throw new ITAException(EnumITAException.enumIssueTypeNameEmpty);
			if(!Common.CheckLenIsNotLargerThan256(strName))
				throw new ITAException(EnumITAException.enumIssueTypeLengthError);
			if(IsNameUsedByOther(strName))
				throw new ITAException(EnumITAException.enumIssueTypeExist);
		}

		private void IsValidDescription(string strDescription)
		{
			if(!Common.CheckLenIsNotLargerThan512(strDescription))
				throw new ITAException(EnumITAException.enumIssueTypeDescriptionLengthError);
		}

		/// <summary>
		/// Returns true only if a different issue type in the same project or template already has
		/// this name. Example: id 7 is named "Bug", and renaming id 7 to "Bug" finds only row 7, so
		/// the result is false; if id 9 is also "Bug", the result is true.
		/// </summary>
		private bool IsNameUsedByOther(string strName)
		{
			IssueTypeAccess objIssueTypeAccess=new IssueTypeAccess(m_objDbProvider);
			DataResultTable drtIssueType=objIssueTypeAccess.SelectByIssueTypeNameInTheProject(m_iProjectOrTemplateId, strName);
			if(drtIssueType==null||drtIssueType.GetRows().Count<=0)
				return false;
			foreach(DataResultRow drIssueType in drtIssueType.GetRows())
			{
				if(drIssueType.GetInt32(IssueTypeAccess.IssueTypeId)!=m_iIssueTypeId)
					return true;
			}
			return false;
		}
	}
}
