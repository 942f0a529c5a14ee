/*
 * Loads one revision of an issue's history into a read-only snapshot when it is constructed.
 * Inside a single transaction it reads the issue type recorded for that revision, resolves the
 * type's name and owning project, then reads the history row's text fields and its change and
 * creation dates. The string getters turn a null field into an empty string, while the two date
 * getters return either a converted date or null. Any ITAException or SystemException during
 * loading rolls back the transaction and is logged and rethrown, so the caller gets an exception
 * instead of the object.
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// This represents a History object.
	/// </summary>
	public class IssueHistory
	{
		private long m_lIssueId;
		private long m_lRev;
		private int m_iProjectId;
		private string m_strProjectName;
		/// <summary>
		/// Issue type as recorded in the history for this revision, which can differ from the
		/// issue's current type.
		/// </summary>
		private int m_iIssueTypeIdInHistory;
		private string m_strIssueTypeName;
		private string m_strTitle;
		private string m_strState;
		private string m_strAssignee;
		private string m_strDescription;
		private string m_strChangedBy;
		/// <summary>
		/// Holds the value produced by DateTimeHelper.ToDate, or null when the column was empty or
		/// could not be converted.
		/// </summary>
		private object m_dtChangedDate;
		private string m_strCreatedBy;
		private object m_dtCreatedDate;
		
		private DbProvider m_objDbProvider;

		
		public long GetIssueId()
		{
			return m_lIssueId;
		}

		public long GetRev()
		{
			return m_lRev;
		}

		public int GetIssueTypeId()
		{
			return m_iIssueTypeIdInHistory;
		}

		public string GetIssueTypeName()
		{
			if (null == m_strIssueTypeName)
			{
				return "";
			}
			else
			{		
				return m_strIssueTypeName;
			}
		}

		public int GetProjectId()
		{
			return m_iProjectId;
		}

		public string GetProjectName()
		{
			if (null == m_strProjectName)
			{
				return "";
			}
			else
			{		
				return m_strProjectName;
			}
		}

		public string GetTitle()
		{
			if (null == m_strTitle)
			{
				return "";
			}
			else
			{		
				return m_strTitle;
			}
		}

		public string GetState()
		{
			if (null == m_strState)
			{
				return "";
			}
			else
			{		
				return m_strState;
			}
		}
		
		public string GetAssignee()
		{
			if (null == m_strAssignee)
			{
				return "";
			}
			else
			{		
				return m_strAssignee;
			}
		}
		
		public string GetDescription()
		{
			if (null == m_strDescription)
			{
				return "";
			}
			else
			{		
				return m_strDescription;
			}
		}
		
		public string GetChangedBy()
		{
			if (null == m_strChangedBy)
			{
				return "";
			}
			else
			{		
				return m_strChangedBy;
			}
		}
		
		public object GetChangedDate()
		{
			return m_dtChangedDate;
		}
		
		public string GetCreatedBy()
		{
			if (null == m_strCreatedBy)
			{
				return "";
			}
			else
			{		
				return m_strCreatedBy;
			}
		}
		
		public object GetCreatedDate()
		{
			return m_dtCreatedDate;
		}
		
		/// <summary>
		/// The transaction opened here is committed or rolled back before the constructor returns.
		/// </summary>
		public IssueHistory(long lIssueId, long lRev, DbProvider objDbProvider)
		{
			try
			{
				m_lIssueId = lIssueId;
				m_lRev = lRev;
				m_objDbProvider = objDbProvider;
				
				m_objDbProvider.BeginTransaction();
				
				HistoryAccess objHistoryAccess = new HistoryAccess(m_objDbProvider);
				m_iIssueTypeIdInHistory = objHistoryAccess.GetIssueTypeIdInHistory(lIssueId, lRev);
				
				IssueType objIssueType = new IssueType(m_iIssueTypeIdInHistory, m_objDbProvider);
				m_strIssueTypeName = objIssueType.GetName();
				
				// The project comes from the issue type, not from the history row, so it is the
				// project that owns the type recorded for this revision.
				m_iProjectId = objIssueType.GetProjectOrTemplateId();
				Project objProject = new Project(m_iProjectId, m_objDbProvider);
				m_strProjectName = objProject.GetName();
				
				// A missing row is only detected after the type and project lookups have run; the
				// throw lands in the ITAException handler, which rolls back.
				DataResultRow drHistory = objHistoryAccess.GetHistoryInfoByIssueId(lIssueId, lRev);
				if (null == drHistory)
				{
					throw new ITAException(EnumITAException.enumIssueHistoryNotExist);
				}
				
				m_strTitle = drHistory.GetString(HistoryAccess.Title);
				m_strState = drHistory.GetString(HistoryAccess.State);
				m_strAssignee = drHistory.GetString(HistoryAccess.AssignedTo);
				m_strDescription = drHistory.GetString(HistoryAccess.Description);
				m_strChangedBy = drHistory.GetString(HistoryAccess.ChangedBy);
				object changedDate = drHistory.GetValue(HistoryAccess.ChangedDate);
				if (changedDate != null)
				{
					// Unboxing to long succeeds only for a boxed long; any other stored type, or a
					// failure inside ToDate, leaves the date null instead of failing the load.
					try
					{
						long ldtChangedDate = (long)changedDate;
						changedDate = DateTimeHelper.ToDate(ldtChangedDate);
					}
					catch (Exception)
					{
						changedDate = null;
					}
				}
				m_dtChangedDate = changedDate;
								
				m_strCreatedBy = drHistory.GetString(HistoryAccess.CreatedBy);
				object createdDate = drHistory.GetValue(HistoryAccess.CreatedDate);
				if (createdDate != null)
				{
					try
					{
						long ldtCreatedDate = (long)createdDate;
						createdDate = DateTimeHelper.ToDate(ldtCreatedDate);
					}
					catch (Exception)
					{
						createdDate = null;
					}
				}
				m_dtCreatedDate = createdDate;

				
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

	}
}
