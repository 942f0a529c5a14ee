/*
 * Loads one issue row, with its issue type name, project name and changed-by user, inside a
 * transaction. The issue's fields are kept as three parallel arrays: field ids, current values,
 * and the values as last read or saved. Callers change values through SetFieldValue and then call
 * Update. Update checks the client's revision against the loaded one and writes only the columns
 * whose value differs, plus the system columns. In the same transaction it records links,
 * attachments, comments, history and notification emails, then copies current values over the
 * saved ones. Delete removes the issue's dependent rows before the issue row itself.
 */
using System;
using System.Collections;
using System.Data;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class Issue
	{
		#region fields

		private long m_lIssueId;

		// The parents properies
		private int m_iProjectId;
		/// <summary>
		/// GetFieldValue and GetFieldOldValue return these names for the project and issue type
		/// field ids, before any array is searched.
		/// </summary>
		private string m_strProjectName;
		private int m_iIssueTypeId;
		private string m_strIssueTypeName;

		// In order to improve issue add and update performance
		private long m_lRev;
		/// <summary>
		/// m_lRev holds the revision read from the Rev column and is compared with the client's
		/// revision in Update. This field holds the changed-by user name read at load and is set
		/// only in the constructor. A custom notification on the changed-by field compares it with
		/// the operator's name.
		/// </summary>
		private string m_strOldChangedByUserName;

		// Fields proper	
		private int[] m_aryFieldIdList;
		/// <summary>
		/// Slot i holds the current value of the field whose id is at index i of m_aryFieldIdList.
		/// All three arrays share one length, fixed in the constructor. Update compares the two
		/// value arrays slot by slot to decide which columns to write.
		/// </summary>
		private object[] m_aryFieldValueList;
		/// <summary>
		/// Overwritten from m_aryFieldValueList only after a committed Update. Until then it is the
		/// baseline for change detection and the old value seen by custom notifications.
		/// </summary>
		private object[] m_aryOldFieldValueList;

		/// <summary>
		/// Passed to the data-access and business objects this class creates, so their reads and
		/// writes run on the provider whose transaction this class begins, commits or rolls back.
		/// </summary>
		private DbProvider m_objDbProvider;

		#endregion

		#region Methods

		public long GetIssueId()
		{
			return m_lIssueId;
		}

		public long GetIssueRev()
		{
			return m_lRev;
		}


		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public string GetIssueTypeName()
		{
			return m_strIssueTypeName;
		}

		public int GetProjectId()
		{
			return m_iProjectId;
		}

		public string GetProjectName()
		{
			return m_strProjectName;
		}

		/// <summary>
		/// Returns the title field's current value cast with as. The result is null when the issue
		/// type has no title field or when the stored value is not a string.
		/// </summary>
		public string GetTitle()
		{
			for(int i = 0; i < m_aryFieldIdList.Length; i++)
			{
				if((int)EnumSystemAndCommonField.enumTitle == m_aryFieldIdList[i])
				{
					return m_aryFieldValueList[i] as string;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Same scan as GetTitle but for the state field; a non-string state value also comes back
		/// as null.
		/// </summary>
		public string GetState()
		{
			for(int i = 0; i < m_aryFieldIdList.Length; i++)
			{
				if((int)EnumSystemAndCommonField.enumState == m_aryFieldIdList[i])
				{
					return m_aryFieldValueList[i] as string;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Any id other than project and issue type is found by linear scan. Null comes back both
		/// for an id not loaded for this issue type and for a loaded field whose value is null, so
		/// the result alone does not tell the two apart.
		/// </summary>
		public object GetFieldValue(int iFieldId)
		{
			if((int)EnumSystemAndCommonField.enumProject == iFieldId) 
			{
				return m_strProjectName;
			}
			if((int)EnumSystemAndCommonField.enumIssueType == iFieldId) 
			{
				return m_strIssueTypeName;
			}

			for(int i = 0; i < m_aryFieldIdList.Length; i++)
			{
				if(m_aryFieldIdList[i] == iFieldId)
				{
					return m_aryFieldValueList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Mirrors GetFieldValue over the saved-value array. For project and issue type it returns
		/// the same loaded names as GetFieldValue, so those two never look changed.
		/// </summary>
		public object GetFieldOldValue(int iFieldId)
		{
			if((int)EnumSystemAndCommonField.enumProject == iFieldId) 
			{
				return m_strProjectName;
			}
			if((int)EnumSystemAndCommonField.enumIssueType == iFieldId) 
			{
				return m_strIssueTypeName;
			}

			for(int i = 0; i < m_aryOldFieldValueList.Length; i++)
			{
				if(m_aryFieldIdList[i] == iFieldId)
				{
					return m_aryOldFieldValueList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new Field object for each loaded id on every call. An id whose Field
		/// constructor throws is skipped without notice, so the result may hold fewer entries than
		/// GetFieldIdList.
		/// </summary>
		public FieldArray GetFieldList()
		{
			FieldArray aryField = new FieldArray();
			for(int i = 0; i < m_aryFieldIdList.Length; i++)
			{
				try
				{
					Field objField = new Field(m_aryFieldIdList[i], m_objDbProvider);
					aryField.Add(objField);
				}
				catch(Exception)
				{
				}
			}

			return aryField;
		}

		/// <summary>
		/// Returns the internal array itself, not a copy, so changes made through it are seen by
		/// every later lookup and by Update.
		/// </summary>
		public int[] GetFieldIdList()
		{
			return m_aryFieldIdList;
		}

		/// <summary>
		/// Also the live array: writing into it bypasses the checks in SetFieldValue, yet Update
		/// still sees the write as a change.
		/// </summary>
		public object[] GetFieldValueList()
		{
			return m_aryFieldValueList;
		}

		/// <summary>
		/// Caller entry point; isSystemSet is false, so rev, changed-by, changed-date and attached
		/// file count are refused here.
		/// </summary>
		public void SetFieldValue(int iFieldId, object objValue)
		{
			SetFieldValue(iFieldId, objValue, false);
		}

		/// <summary>
		/// Project, issue type, comment, issue id, created-by and created-date are never written.
		/// Attached file count, rev, changed-by and changed-date are written only when isSystemSet
		/// is true, which Update uses after its commit. A refused id is reported through
		/// AssertHelper and the method returns without writing. An id not in the loaded list is
		/// ignored. A write touches only the current array, leaving the saved array for Update's
		/// comparison.
		/// </summary>
		private void SetFieldValue(int iFieldId, object objValue, bool isSystemSet)
		{
			if((int)EnumSystemAndCommonField.enumProject == iFieldId)
			{
				AssertHelper.Assert(false, "FieldId cannot be project.");
				return;
			}
						
			if((int)EnumSystemAndCommonField.enumIssueType == iFieldId)
			{
				AssertHelper.Assert(false, "FieldId cannot be issue type.");
				return;
			}

			if((int)EnumSystemAndCommonField.enumComment == iFieldId)
			{
				AssertHelper.Assert(false, "FieldId cannot be comment.");
				return;
			}

			if((int)EnumSystemAndCommonField.enumIssueId ==iFieldId)
			{
				AssertHelper.Assert(false, "FieldId cannot be issue Id.");
				return;
			}

			if((int)EnumSystemAndCommonField.enumCreatedBy == iFieldId)
			{
				AssertHelper.Assert(false, "FieldId cannot be ceated by.");
				return;
			}

			if((int)EnumSystemAndCommonField.enumCreatedDate == iFieldId)
			{
				AssertHelper.Assert(false, "FieldId cannot be created date.");
				return;
			}
						
			if(!isSystemSet)
			{
				if((int)EnumSystemAndCommonField.enumAttachedFileCount == iFieldId)
				{
					AssertHelper.Assert(false, "FieldId cannot be attached file count.");
					return;
				}
				
				if((int)EnumSystemAndCommonField.enumRev == iFieldId)
				{
					AssertHelper.Assert(false, "FieldId cannot be rev.");
					return;
				}

				if((int)EnumSystemAndCommonField.enumChangedBy == iFieldId)
				{
					AssertHelper.Assert(false, "FieldId cannot be changed by.");
					return;
				}

				if((int)EnumSystemAndCommonField.enumChangedDate == iFieldId)
				{
					AssertHelper.Assert(false, "FieldId cannot be changed date.");
					return;
				}
			}
			
			// Only the first slot with a matching id is written.
			for(int i = 0; i < m_aryFieldIdList.Length; i++)
			{
				if(m_aryFieldIdList[i] == iFieldId)
				{
					m_aryFieldValueList[i] = objValue;
					return;
				}
			}
		}
		#endregion 

		#region Contructors
		/// <summary>
		/// Checks that the issue exists, resolves its type and project, refuses an inactive
		/// project, then reads only the columns mapped from the type's field nodes. An ITAException
		/// or SystemException rolls the transaction back, is logged and is rethrown.
		/// </summary>
		public Issue(long lIssueId, DbProvider objDbProvider)
		{
			try
			{
				m_lIssueId = lIssueId;
				m_objDbProvider = objDbProvider;
				m_objDbProvider.BeginTransaction();

				DataAccess.IssueAccess objAccess = new DataAccess.IssueAccess(m_objDbProvider);
				if(!objAccess.IsIssueExist(lIssueId))
				{
					throw new ITAException(EnumITAException.enumIssueNotExist);
				}

				m_iIssueTypeId = objAccess.GetIssueTypeIdInIssue(lIssueId);
				// A type id of zero or below is treated as a missing issue type.
				if(m_iIssueTypeId <= 0)
				{
					throw new ITAException(EnumITAException.enumIssueTypeNotExist);
				}

				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
				m_strIssueTypeName = objIssueType.GetName();
				// The project id comes from the issue type, not from the issue row.
				m_iProjectId = objIssueType.GetProjectOrTemplateId();

				m_strOldChangedByUserName = objAccess.GetChangedByByIssueId(lIssueId);
		
				Project objProject = new Project(m_iProjectId, m_objDbProvider);
				// An issue in an inactive project cannot be loaded, so Update and Delete are never
				// reached for it through this class.
				if(!objProject.GetIsActive())
				{
					throw new ITAException(EnumITAException.enumProjectIsInactive);
				}
				m_strProjectName = objProject.GetName();
		
				// The fields value in issue.
				FieldNodeArray aryFieldNodes = new FieldNodeArray(m_iIssueTypeId, m_objDbProvider);
				Hashtable hashTableFieldNodes = new Hashtable();
				StringArray aryColumnNames = new StringArray();
				// Builds the columns to select and a map from each column name back to its field
				// node. Ids of zero or below are left out, as are project, comment, and ids that
				// StringHelper.GetFieldColumnById maps to no column. If two nodes map to the same
				// column, Hashtable.Add throws ArgumentException and the load is rolled back.
				foreach(FieldNode objFieldNode in aryFieldNodes)
				{
					int iFieldId = objFieldNode.GetFieldId();

					// Getting rid of "Project", EnumSystemAndCommonField.enumComment
					if(iFieldId > 0 && iFieldId != (int)EnumSystemAndCommonField.enumProject && iFieldId != (int)EnumSystemAndCommonField.enumComment)
					{
						string strColumn = StringHelper.GetFieldColumnById(iFieldId);

						if(strColumn != null)
						{
							aryColumnNames.Add(strColumn);
							hashTableFieldNodes.Add(strColumn, objFieldNode);
						}
					}
				}
				// A null row is reported the same way as an issue that does not exist.
				DataResultRow objRow = objAccess.SelectByIssueId(aryColumnNames, m_lIssueId);
				if(objRow == null)
				{
					throw new ITAException(EnumITAException.enumIssueNotExist);
				}

				// Slot i takes the row's i-th column and finds its node by column name, so the
				// mapping does not rely on the order of aryColumnNames. A slot whose column name
				// matches no node keeps id 0 and null values.
				int iColumnCount = aryColumnNames.Count;
				m_aryFieldIdList = new int[iColumnCount];
				m_aryFieldValueList = new object[iColumnCount];
				m_aryOldFieldValueList = new object[iColumnCount];
				for(int i = 0; i < iColumnCount; i++)
				{
					string strColumnName = objRow.GetColumns().GetColumnName(i);
					FieldNode objFieldNode = (FieldNode)hashTableFieldNodes[strColumnName];

					if(objFieldNode != null) // Getting rid off "Custom Fields"
					{
						objFieldNode.GetFieldDataType();
						int iFieldId = objFieldNode.GetFieldId();

						m_aryFieldIdList[i] = iFieldId;
						// The same value goes into both arrays, so a freshly loaded issue reports
						// no change.
						m_aryFieldValueList[i] = objRow.GetValue(i);
						m_aryOldFieldValueList[i] = objRow.GetValue(i);

						// The revision is kept twice: as a field value in the arrays and, read
						// again as Int64 by column name, in m_lRev.
						if(iFieldId == (int)EnumSystemAndCommonField.enumRev)
						{
							m_lRev = objRow.GetInt64(DataAccess.IssueAccess.Rev);
						}
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);
				throw objITAException;
			}
			catch(SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Saves pending field edits and the optional link, comment and attachment changes as one
		/// transaction. lClientIssueRev must equal the revision this object loaded or last
		/// committed. On success the row's rev rises by one, a history entry and any matching
		/// notification emails are added, and the arrays are synchronised. An ITAException is
		/// rolled back and rethrown wrapped with the text issue "id"; a SystemException is rolled
		/// back and rethrown unchanged.
		/// </summary>
		public void Update(int iOperatorId, long lClientIssueRev, 
			bool isAddLink, long lLinkingIssueId, string strLinkDescription, long[] arrLinkIdDeletedList,
			bool isAddComment, string strComment,
			long[] arrAttachmentIdAddedList, long[] arrAttachmentIdDeletedList)
		{
			try
			{
				m_objDbProvider.BeginTransaction();

				// Example: this object holds rev 7 but the client edited from rev 6, so this
				// throws before anything is written. The comparison uses m_lRev, not a fresh read
				// of the row.
				if(m_lRev != lClientIssueRev)
				{
					throw new ITAException(EnumITAException.enumIssueHasBeenUpdatedWhenEditIssue);
				}

				Project objProject = new Project(this.GetProjectId(), m_objDbProvider);
				if(!objProject.GetIsActive())
				{
					throw new ITAException(EnumITAException.enumProjectIsInactiveWhenEditIssue);
				}
	
				objProject.GetProjectPermissions().CheckProjectPermission(iOperatorId, EnumProjectPermissionType.enumEditIssues);

				bool isChanged = false;
				isChanged = GetIsChanged();
				// With no field change, no comment, no link to add and no ids to add or delete,
				// the empty transaction is committed and the method returns. Rev is not bumped and
				// no history or notification is written. Null and zero-length id arrays count the
				// same.
				if((!isChanged) &&
					(!isAddComment) &&
					(arrAttachmentIdAddedList == null || arrAttachmentIdAddedList.Length <= 0) &&
					(arrAttachmentIdDeletedList == null || arrAttachmentIdDeletedList.Length <= 0) &&
					(!isAddLink) &&
					(arrLinkIdDeletedList == null || arrLinkIdDeletedList.Length <= 0))
				{
					m_objDbProvider.CommitTransaction();
					return;
				}

				// Computed before any write because the saved array is updated only after the
				// commit.
				bool isStateChanged = GetIsStateChanged();

				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
				if(objIssueType == null)
				{
					throw new ITAException(EnumITAException.enumIssueTypeNotExist);
				}

				User objUser = new User(iOperatorId, m_objDbProvider);
				string strUserName = objUser.GetUserName();

				// The ticks of nowTime are stored as the changed date and as the comment time.
				// localTime, converted by DateTimeHelper, is used only to format the changed date
				// for custom notifications.
				DateTime nowTime = DateTimeHelper.GetSystemNow();
				DateTimeHelper datetimeHelper = new DateTimeHelper();
				DateTime localTime = datetimeHelper.ToSystemDateTime(nowTime);
				long lNow = nowTime.Ticks;
				

				long lChangedDate = lNow;
				// The new revision is always lRev + 1. m_lRev itself advances only after the
				// commit, so a failed save leaves it unchanged, and a retry with the same client
				// revision still passes the check.
				long lRev = m_lRev;
				AssertHelper.Assert(lRev > 0, "Invalid Rev in issue:" + m_lIssueId);

				// Update issue links
				IssueLinks objLinks = new IssueLinks(this.m_lIssueId, m_objDbProvider);
				// A link is added before the listed link ids are deleted.
				if(isAddLink)
				{
					objLinks.AddLink(iOperatorId, lLinkingIssueId, strLinkDescription);
				}
				if(arrLinkIdDeletedList != null && arrLinkIdDeletedList.Length > 0)
				{
					objLinks.Delete(arrLinkIdDeletedList);
				}

				// Update the issue attachments.
				IssueAttachments objAttachments = new IssueAttachments(this.m_lIssueId, m_objDbProvider);
				// Added ids go to SetIssueId before listed ids are deleted. The count is read
				// afterwards, so the AttachedFileCount column reflects both steps.
				if(arrAttachmentIdAddedList != null && arrAttachmentIdAddedList.Length > 0)
				{
					objAttachments.SetIssueId(arrAttachmentIdAddedList);
				}
				if(arrAttachmentIdDeletedList != null && arrAttachmentIdDeletedList.Length > 0)
				{
					objAttachments.Delete(arrAttachmentIdDeletedList);
				}
				int iAttachmentCount = objAttachments.GetAttachmentCount();
				AssertHelper.Assert(iAttachmentCount >= 0, "Invalid attached files count in issue:" + m_lIssueId);

				// Update issue comments
				if(isAddComment)
				{
					// The comment is stored under the operator's user name, with the same tick
					// value that is written as the changed date.
					IssueComments objComments = new IssueComments(this.m_lIssueId, m_objDbProvider);
					objComments.AddComment(strComment, strUserName, lChangedDate);
				}

				// One UPDATE on ITA_Issue for this IssueId collects a parameter for each changed
				// ordinary field. Ids from StringHelper.GetFieldIdsControledBySystem are skipped
				// in the loop because the system columns are added explicitly after it.
				UpdateStatement objUpdateState = new UpdateStatement();
				objUpdateState.SetTableName("ITA_Issue");
				objUpdateState.SetCondition("IssueId=" + m_lIssueId.ToString());
				FieldNodeArray aryfieldNodes = new FieldNodeArray(m_iIssueTypeId, m_objDbProvider);
				IntArray fieldsControledBySystem = StringHelper.GetFieldIdsControledBySystem();
				for(int i = 0; i < m_aryFieldIdList.Length; i++)
				{
					int iFieldId = m_aryFieldIdList[i];

					if(!fieldsControledBySystem.Exists(iFieldId))
					{
						FieldNode objFieldNode = aryfieldNodes.GetFieldNodeByFieldId(iFieldId);
						AssertHelper.Assert(objFieldNode != null, "field cannot be found in issue type when update isssue.");
				
						string strColumnName = StringHelper.GetFieldColumnById(iFieldId);
						EnumFieldDataType enumDataType = objFieldNode.GetFieldDataType();
						DBTYPE enumDBType = Dynamsoft.ITA.Business.Fields.EnumFieldDataTypeToDBTYPE(enumDataType);
						object objValue = null;
						// Null and a value whose ToString is empty both count as no value. So old
						// "" and new null add no parameter, while "" to "x" does.
						if((m_aryFieldValueList[i] != null)
							&&(m_aryFieldValueList[i].ToString() != ""))
						{
							objValue = m_aryFieldValueList[i];
						}
						object objOldValue = null;
						if((m_aryOldFieldValueList[i] != null)
							&&(m_aryOldFieldValueList[i].ToString() != ""))
						{
							objOldValue = m_aryOldFieldValueList[i];
						}

						if(objValue != null || objOldValue != null)
						{
							// When both values exist, Equals on boxed values also compares their
							// types, so an Int32 5 and an Int64 5 count as different and the
							// column is written.
							if(((objValue == null)&&(objOldValue != null))||
								((objValue != null)&&(objOldValue == null))||
								(!objValue.Equals(objOldValue)))
							{
								// Sizes by type: Int 4, BigInt 8, Decimal 9, NVarChar 512 for the
								// title and 256 otherwise, NText 0. A field whose type maps to any
								// other DBTYPE gets no parameter, so its change is not written to
								// the row.
								switch(enumDBType)
								{
									case DBTYPE.Int:
										objUpdateState.AddDbParameter(new DbParameter(strColumnName, enumDBType, 4, objValue));
										break;
									case DBTYPE.BigInt:
										objUpdateState.AddDbParameter(new DbParameter(strColumnName, enumDBType, 8, objValue));
										break;

									case DBTYPE.Decimal:
										objUpdateState.AddDbParameter(new DbParameter(strColumnName, enumDBType, 9, objValue));
										break;
									case DBTYPE.NVarChar:
										if(m_aryFieldIdList[i] == (int)EnumSystemAndCommonField.enumTitle)
										{
											objUpdateState.AddDbParameter(new DbParameter(strColumnName, enumDBType, 512, objValue));
										}
										else
										{
											objUpdateState.AddDbParameter(new DbParameter(strColumnName, enumDBType, 256, objValue));
										}
										break;
									case DBTYPE.NText:
										objUpdateState.AddDbParameter(new DbParameter(strColumnName, enumDBType, 0, objValue));
										break;
									default:
										break;
								}
							}
						}
					}
				}

				// The parameters updated and controled by system.
				objUpdateState.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById((int)EnumSystemAndCommonField.enumChangedBy), 
					DBTYPE.NVarChar, 256, strUserName));
				objUpdateState.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById((int)EnumSystemAndCommonField.enumChangedDate), 
					DBTYPE.BigInt, 8, lNow));

				// This and the changed-by, changed-date and attachment-count parameters are added
				// on every update that gets past the early return, even when no ordinary field
				// changed. Rev rises by exactly one, e.g. 7 to 8.
				objUpdateState.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById((int)EnumSystemAndCommonField.enumRev), DBTYPE.BigInt, 8, lRev + 1));
			
				objUpdateState.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById((int)EnumSystemAndCommonField.enumAttachedFileCount), iAttachmentCount));
				
				DataAccess.IssueAccess objAccess = new DataAccess.IssueAccess(m_objDbProvider);
				// The row is written before the history entry is added, both in the same
				// transaction.
				objAccess.Update(objUpdateState);				
				IssueHistorys objHistory = new IssueHistorys(m_lIssueId, m_objDbProvider);
				objHistory.AddIssueHistory();
			
				// Update notification tables
				IssueNotificationEmails objEmails = new IssueNotificationEmails(m_objDbProvider);
				// Each notification defined for the issue type is tested against this save, and
				// each match queues one email row.
				Notifications objNotifications = new Notifications(m_iIssueTypeId, m_objDbProvider);
				NotificationArray aryNotifications = objNotifications.GetAllNotifications();
				foreach(Notification objNotification in aryNotifications)
				{
					bool isNotice = false;					
					EnumEventType event_type = objNotification.GetEventType();

					// Any change of the issue.
					if(event_type == EnumEventType.enumIssueChanged)
					{
						isNotice = true;
					}
					// Only if the state of the issue has been changed.
					else if(event_type == EnumEventType.enumIssueStateChanged)
					{
						if(isStateChanged)
						{
							isNotice = true;
						}
					}
					// Only if a comment has been added.
					else if(event_type == EnumEventType.enumIssueCommented)
					{
						if(isAddComment)
						{
							isNotice = true;
						}
					}
					// It's impossible.
					else if(event_type == EnumEventType.enumIssueCreated)
					{					
						continue;
					}
					else if(event_type == EnumEventType.enumCustomEvent)
					{
						// A custom event names one field, which is compared with the value in the
						// first of its notification details. Two independent tests follow, and
						// either one can set isNotice.
						int iEventFieldId = objNotification.GetEventFieldId();
						int iNotificationId = objNotification.GetNotificationId();
						NotificationDetails objDetails = new NotificationDetails(iNotificationId, m_objDbProvider);
						string strNotificationFieldValue = objDetails.GetNotificationDetails().Get(0).GetFieldValue();

						// Finds the last slot holding the event's field, or keeps -1 when that
						// field is not loaded for this issue.
						int iNewFieldValueIndex = -1;
						for(int j = 0; j < m_aryFieldIdList.Length; j++)
						{
							if(m_aryFieldIdList[j] == iEventFieldId)
							{
								iNewFieldValueIndex = j;
							}
						}
						string strOld = null;
						string strNew = null;
						object objNew = GetFieldValue(iEventFieldId);
						object objOld = GetFieldOldValue(iEventFieldId);
						if(objNew != null)
						{
							strNew = objNew.ToString();
						}
						if(objOld != null)
						{
							strOld = objOld.ToString();
						}

						// If field is a customized field, strNew is the current value and it equals to value in notification condition.
						if(iNewFieldValueIndex != -1 && m_aryFieldValueList[iNewFieldValueIndex] != null && strNotificationFieldValue == strNew)
						{
							// With the condition above, the first test fires when the field is
							// loaded, its current value is non-null and equals the configured
							// value as a string, and the old string differs. Example: state "Open"
							// to "Closed" with configured value "Closed" notifies; saving again
							// while still "Closed" does not.
							if(strOld != strNew)
							{
								isNotice = true;
							}
						}

						// If field is not a customized field.
						bool isModifySystemField = false;
						// The second test covers system fields whose new value is derived here
						// rather than read from the arrays. Issue id, project and issue type set
						// strNew but never set isModifySystemField, so they cannot fire this test.
						strOld = null;
						if(iEventFieldId == (int)EnumSystemAndCommonField.enumIssueId)
						{
							strNew = GetIssueId().ToString();
						}
						else if(iEventFieldId == (int)EnumSystemAndCommonField.enumProject)
						{
							strNew = m_strProjectName;
						}
						else if(iEventFieldId == (int)EnumSystemAndCommonField.enumIssueType)
						{
							strNew = m_strIssueTypeName;
						}
						else if(iEventFieldId == (int)EnumSystemAndCommonField.enumChangedBy)
						{
							strNew = strUserName;
							// Marks a change only when the operator differs from the changed-by
							// user read at load.
							if(m_strOldChangedByUserName != strNew)
							{
								isModifySystemField = true;
							}
						}
						else if(iEventFieldId == (int)EnumSystemAndCommonField.enumChangedDate)
						{
							// The date is formatted from localTime as year-month-day, so a
							// configured value must be in that same form to match.
							DateTimeHelper aDateTimeHelper = new DateTimeHelper("yyyy-MM-dd", "HH:mm:ss", 0m);
							strNew = aDateTimeHelper.ToDateString(localTime);
							isModifySystemField = true;
						}
						else if(iEventFieldId == (int)EnumSystemAndCommonField.enumRev)
						{
							// Example: a loaded rev of 7 gives "8", which fires a notification
							// configured with the value 8.
							strNew = (lRev + 1).ToString();
							isModifySystemField = true;
						}
						else if(iEventFieldId == (int)EnumSystemAndCommonField.enumAttachedFileCount)
						{
							strNew = iAttachmentCount.ToString();
							// Marks a change when exactly one id array is null, or when both are
							// non-null with different lengths. Example: one added and deletions
							// null marks it; one added and one deleted does not.
							if(arrAttachmentIdAddedList == null && arrAttachmentIdDeletedList != null ||
								arrAttachmentIdAddedList != null && arrAttachmentIdDeletedList == null ||
								arrAttachmentIdAddedList != null && arrAttachmentIdDeletedList != null && arrAttachmentIdAddedList.Length != arrAttachmentIdDeletedList.Length)
							{
								isModifySystemField = true;
							}
						}
						else if(isAddComment && (iEventFieldId == (int)EnumSystemAndCommonField.enumComment))
						{							
							strNew = strComment;
							if(isAddComment)
							{
								isModifySystemField = true;
							}
						}
						if(isModifySystemField && strNew != null && strNew == strNotificationFieldValue)
						{
							isNotice = true;
						}
					}

					if(isNotice)
					{
						int iNotificationId = objNotification.GetNotificationId();
						// The email row records the revision before and after this save, e.g. 7
						// and 8.
						objEmails.AddNotificationEmail(iNotificationId, m_lIssueId, lRev, lRev + 1);
					}				
				}				

				m_objDbProvider.CommitTransaction();

				// These run only after the commit. They go through the system path of
				// SetFieldValue and are ignored for fields the issue type does not load. Copying
				// current values into the saved array afterwards makes the next GetIsChanged
				// return false.
				this.SetFieldValue((int)EnumSystemAndCommonField.enumChangedBy, strUserName, true);
				this.SetFieldValue((int)EnumSystemAndCommonField.enumChangedDate, lNow, true);
				this.SetFieldValue((int)EnumSystemAndCommonField.enumRev, lRev + 1, true);
				this.m_lRev = lRev+ 1;

				// Copies all elements of m_aryFieldValueList to m_aryOldFieldValueList
				m_aryFieldValueList.CopyTo(m_aryOldFieldValueList, 0);
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);
				throw new ITAException("issue \"" + m_lIssueId + "\"", objITAException);
			}
			catch(SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}
		#endregion

		#region GetIsChanged

		/// <summary>
		/// Compares every slot, system fields included, null-aware, and stops at the first
		/// difference. Unlike the column loop in Update, it does not treat "" and null as equal. So
		/// a null-to-"" edit passes the early return and still bumps rev and writes the system
		/// columns.
		/// </summary>
		private bool GetIsChanged()
		{
			bool isChanged = false;
			int iCount = m_aryFieldValueList.Length;
			for(int i = 0; i < iCount; i++)
			{
				object objValue = m_aryFieldValueList[i];
				object objOldValue = m_aryOldFieldValueList[i];

				if(objValue == null && objOldValue == null)
				{
					continue;
				}
				if((objValue != null && objOldValue == null)
					||(objValue == null && objOldValue != null))
				{
					isChanged = true;
					break;
				}

				if(!objValue.Equals(objOldValue))
				{
					isChanged = true;
					break;
				}
			}
			return isChanged;
		}

		/// <summary>
		/// Looks only at the first state slot. Returns false when the issue type has no state
		/// field, or when the two values are both null or equal.
		/// </summary>
		private bool GetIsStateChanged()
		{
			bool isStateChanged = false;
			int iCount = m_aryFieldValueList.Length;
			for(int i = 0; i < iCount; i++)
			{
				int iFieldId = m_aryFieldIdList[i];
				if(iFieldId != (int)EnumSystemAndCommonField.enumState)
				{
					continue;
				}
				object objValue = m_aryFieldValueList[i];
				object objOldValue = m_aryOldFieldValueList[i];

				if(objValue == null && objOldValue == null)
				{
					break;
				}
				if((objValue != null && objOldValue == null)
					||(objValue == null && objOldValue != null))
				{			
					isStateChanged = true;
					break;
				}

				if(objValue.Equals(objOldValue))
				{
					break;
				}

				isStateChanged = true;
				break;
			}
			return isStateChanged;
		}

		#endregion

		#region Delete

		/// <summary>
		/// Removes links, attachments, comments, watches, history and queued notification emails
		/// before the issue row, all in one transaction, so a failure at any step undoes every
		/// earlier removal. The object's in-memory fields are left as they were.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction();

				// Delete issue links
				IssueLinks objLinks = new IssueLinks(this.m_lIssueId, m_objDbProvider);
				objLinks.Delete();

				// Delete attachments
				IssueAttachments objAttachments = new IssueAttachments(this.m_lIssueId, m_objDbProvider);
				objAttachments.Delete();

				// Delete comments
				IssueComments objComments = new IssueComments(this.m_lIssueId, m_objDbProvider);
				objComments.Delete();

				// Delete watches
				IssueWatches objWatches = new IssueWatches(m_objDbProvider);
				objWatches.DeleteByIssueId(m_lIssueId);

				// Delete histories
				IssueHistorys objHistorys = new IssueHistorys(m_lIssueId, m_objDbProvider);
				objHistorys.Delete();

				// Delete notification emails
				IssueNotificationEmails objNotificationEmails = new IssueNotificationEmails(m_objDbProvider);
				objNotificationEmails.DeleteByIssueId(m_lIssueId);

				DataAccess.IssueAccess objAccess = new DataAccess.IssueAccess(m_objDbProvider);
				objAccess.DeleteByIssueId(m_lIssueId);

				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException objITAException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objITAException.Message);
				throw new ITAException("issue \"" + m_lIssueId + "\"", objITAException);
			}
			catch(SystemException objSystemException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), objSystemException.Message);
				throw objSystemException;
			}
		}		

		#endregion
	}

	/// <summary>
	/// Typed list over CBase. Add refuses null, while Set accepts null and quietly does nothing for
	/// an index outside 0 to Count - 1.
	/// </summary>
	public class IssueTypeArray : CBase
	{
		/// <summary> 
		/// Constructor
		/// </summary>
		public IssueTypeArray(): base()
		{
		}

		/// <summary> 
		/// Add the specified IssueType object to the collection.
		/// </summary>
		/// <param name="objIssueType">IssueType object.</param>
		public void Add(IssueType objIssueType)
		{
			if(objIssueType == null)
				throw new ArgumentNullException("objIssueType", "'objIssueType' argument cannot be null.");
			base.List.Add(objIssueType);
		}

		/// <summary> 
		/// Get the IssueType object at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public IssueType Get(int index)
		{
			return (IssueType) base.List[index];
		}

		/// <summary> 
		/// Set the IssueType object at the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="objIssueType">An object of IssueType.</param>		
		public void Set(int index, IssueType objIssueType)
		{
			if(index < 0 || index >= this.Count)
				return;

			base.List[index] = objIssueType;
		}
	}
}
