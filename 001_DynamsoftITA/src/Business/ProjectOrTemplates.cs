/*
 * Shared base for project and project-template collections. It creates a project or template row
 * together with its initial permissions and queries, and it copies permissions and issue types
 * from one project or template to another. Both operations run in a Serializable transaction on
 * the provider given at construction and roll back on any ITAException or SystemException.
 * Creation first validates the trimmed name and the description, including a lookup for an
 * existing entry with the same name, and reports each error as its project or template variant.
 */
using System;
using System.Reflection;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public abstract class ProjectOrTemplates
	{
		protected DbProvider m_objDbProvider;

		protected ProjectOrTemplates(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		
		/// <summary>
		/// Returns the id produced by Insert, only after commit; any failure throws instead.
		/// Example: adding a template named "  Bugs " with isActive false trims the name to "Bugs",
		/// then ValidateFields throws enumProjectTemplateCannotSetActive and the transaction is
		/// rolled back.
		/// </summary>
		protected int AddProjectOrTemplate(bool isTemplate, string strName, string strDescription, bool isActive, int iCreatorId)
		{
			int iProjectOrTemplateId = 0;
			try
			{
				// Serializable isolation keeps the name lookup in ValidateFields and the insert
				// inside one transaction.
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);	
				strName = strName.Trim();
				ValidateFields(isTemplate, strName, strDescription, isActive);	
				ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess(m_objDbProvider);
				iProjectOrTemplateId = objProjectOrTemplateAccess.Insert(isTemplate, strName, strDescription, isActive);
				// Creator permissions and default queries are created before commit, so a failure
				// in either also rolls back the inserted row.
				ProjectPermissions objProjectPermissions = new ProjectPermissions(iProjectOrTemplateId,m_objDbProvider);
				objProjectPermissions.InitProjectPermission(iCreatorId);
				Queries objQueries =  new Queries(iCreatorId, m_objDbProvider);
				objQueries.InitQueries(iProjectOrTemplateId);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				if (isTemplate)
				{
					// The wrapping message carries the trimmed name and says whether a template or
					// a project was being added.
					throw new ITAException("project template \"" + strName + "\"", ex);
				}
				else
				{
					throw new ITAException("project \"" + strName + "\"", ex);
				}
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return iProjectOrTemplateId;
		}


		/// <summary>
		/// Permissions are copied before issue types, and both copies share one transaction, so a
		/// failure in either rolls back both.
		/// </summary>
		protected void CopyFromSourceToTarget(int iSourceId, int iTargetId, int iOperatorId)
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
				ProjectPermissions objSource = new ProjectPermissions(iSourceId, m_objDbProvider);
				ProjectPermissions objTarget = new ProjectPermissions(iTargetId, m_objDbProvider);
				objTarget.CopyFromProjectPermission(objSource);
				IssueTypes oSourceIssueTypes = new IssueTypes(iSourceId, m_objDbProvider);
				IssueTypes oTargetIssueTypes = new IssueTypes(iTargetId, m_objDbProvider);
				oTargetIssueTypes.CopyFromIssueTypes(oSourceIssueTypes);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		
		private void ValidateFields(bool isTemplate, string strName, string strDescription, bool isActive)
		{
			IsValidName(isTemplate, strName);
			IsValidDescription(isTemplate, strDescription);
			// Templates must be stored as active; a template with isActive false is rejected.
			if (isTemplate && !isActive)
			{
				throw new ITAException(EnumITAException.enumProjectTemplateCannotSetActive);
			}
		}

		private void IsValidName(bool isTemplate, string strName)
		{
			if ((null == strName) || ("" == strName))
			{
				if (isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNameEmpty);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectNameEmpty);
				}
			}
			if (!Common.CheckLenIsNotLargerThan256(strName))
			{
				if (isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNameLengthError);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectNameLengthError);
				}
			}
			if (IsNameUsedByOther(isTemplate, strName))
			{
				if (isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateNameExist);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectNameExist);
				}
			}
		}

		private void IsValidDescription(bool isTemplate, string strDescription)
		{
			if (!Common.CheckLenIsNotLargerThan512(strDescription))
			{
				if (isTemplate)
				{
					throw new ITAException(EnumITAException.enumProjectTemplateDescriptionLengthError);
				}
				else
				{
					throw new ITAException(EnumITAException.enumProjectDescriptionLengthError);
				}
			}
		}

		/// <summary>
		/// The lookup passes isTemplate along with the name; any returned row counts as a clash,
		/// and a null result counts as none.
		/// </summary>
		private bool IsNameUsedByOther(bool isTemplate, string strName)
		{
			ProjectOrTemplateAccess objProjectOrTemplateAccess = new ProjectOrTemplateAccess(m_objDbProvider);
			DataResultTable results = objProjectOrTemplateAccess.SelectByProjectOrTemplateName(strName, isTemplate);
			if ((results != null) && (results.GetRows().Count > 0))
			{
				return true;
			}
			else
			{
				return false;
			}
		}		
	}
}
