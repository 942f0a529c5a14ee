/*
 * Reads, creates, copies and deletes the notification rows of one issue type through
 * NotificationAccess objects built on a shared DbProvider. Reads turn each result row into a
 * Notification, mapping the IsHTML flag and the stored EventType integer to enums. Write methods
 * begin a serializable transaction on the provider, commit when done, and on ITAException or
 * SystemException roll back, log the message with the current method and rethrow. AddNotification
 * begins its own transaction even when InitNotifications has already begun one on the same
 * provider. New event names are trimmed, then checked for being non-empty, within length and not
 * already used in the issue type before any insert.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for Notifications.
	/// </summary>
	public class Notifications
	{
		/// <summary>
		/// Issue type whose notifications every select, insert and name check is limited to; set
		/// only by the constructor.
		/// </summary>
		private int m_iIssueTypeId;
		/// <summary>
		/// Provider shared by every access object and transaction here, and passed on to each
		/// Notification built, so they all work on the same connection state.
		/// </summary>
		private DbProvider m_objDbProvider;

		public int GetIssueTypeId()
		{
			return m_iIssueTypeId;
		}

		public Notifications(int iIssueTypeId, DbProvider objDbProvider)
		{
			m_iIssueTypeId = iIssueTypeId;
			m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// Builds one Notification per row returned by SelectByIssueTypeId. A query with no rows
		/// gives an empty array, and since failures are rethrown the method never returns null.
		/// </summary>
		public NotificationArray GetAllNotifications()
		{           
            NotificationArray notifications = null;

			try 
			{
                notifications = new NotificationArray();

                IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                DataResultTable objResultTable = notificationAccess.SelectByIssueTypeId(m_iIssueTypeId);

                foreach (DataResultRow objDataResultRow in objResultTable.GetRows()) 
				{
                    // Only the stored IsHTML flag decides the format: true gives HTML, anything
                    // else gives PLAINTEXT.
                    EnumEmailBodyFormat enumEmailBodyFormat = (objDataResultRow.GetBoolean(NotificationAccess.IsHTML)) ? EnumEmailBodyFormat.HTML : EnumEmailBodyFormat.PLAINTEXT;
                    // Casting an int to an enum does not check it against the defined members, so
                    // any stored value is carried through as is.
                    EnumEventType enumEventType = (EnumEventType)objDataResultRow.GetInt32(NotificationAccess.EventType);

                    // Arguments follow the constructor order: id, issue type id from the row,
                    // event name, event type, event field id, body format, include-comment flag,
                    // then the shared provider.
                    Notification notification = new Notification(objDataResultRow.GetInt32(NotificationAccess.NotificationId),
                        objDataResultRow.GetInt32(NotificationAccess.IssueTypeId),
                        objDataResultRow.GetString(NotificationAccess.EventName),
                        enumEventType,
                        objDataResultRow.GetInt32(NotificationAccess.EventFieldId),
                        enumEmailBodyFormat,
                        objDataResultRow.GetBoolean(NotificationAccess.IsIncludeComment),
                        m_objDbProvider);
                    notifications.Add(notification);
				}
			}
			catch (ITAException ex) 
			{
				// The exception is logged and rethrown unchanged, so callers still see the
				// original ITAException.
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex) 
			{
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return notifications;

        }

        /// <summary>
        /// Same row-to-Notification mapping as the overload above, but the query also filters on
        /// the event field id, so only notifications tied to that field come back.
        /// </summary>
        public NotificationArray GetAllNotifications(int iEventFieldId)
        {            
            NotificationArray notifications = null;

			try 
			{
                notifications = new NotificationArray();

                IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                DataResultTable objResultTable = notificationAccess.SelectByIssueTypeIdAndFieldId(m_iIssueTypeId, iEventFieldId);

                foreach (DataResultRow objDataResultRow in objResultTable.GetRows()) 
				{
                    EnumEmailBodyFormat enumEmailBodyFormat = (objDataResultRow.GetBoolean(NotificationAccess.IsHTML)) ? EnumEmailBodyFormat.HTML : EnumEmailBodyFormat.PLAINTEXT;
                    EnumEventType enumEventType = (EnumEventType)objDataResultRow.GetInt32(NotificationAccess.EventType);

                    Notification notification = new Notification(objDataResultRow.GetInt32(NotificationAccess.NotificationId),
                        objDataResultRow.GetInt32(NotificationAccess.IssueTypeId),
                        objDataResultRow.GetString(NotificationAccess.EventName),
                        enumEventType,
                        objDataResultRow.GetInt32(NotificationAccess.EventFieldId),
                        enumEmailBodyFormat,
                        objDataResultRow.GetBoolean(NotificationAccess.IsIncludeComment),
                        m_objDbProvider);
                    notifications.Add(notification);
				}
			}
			catch (ITAException ex) 
			{
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex) 
			{
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return notifications;
        }

        /// <summary>
        /// Inserts the four default notifications, all HTML and without comments, in one
        /// transaction. Because each name is checked for uniqueness, running this on an issue type
        /// that already has any of these names throws enumEventNameExist and rolls back all four.
        /// </summary>
        public void InitNotifications()
        {
            try
            {
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);

                // Uses the private overload, which stores no event field id and no notification
                // details.
                AddNotification("Issue Created", EnumEventType.enumIssueCreated, EnumEmailBodyFormat.HTML, false);
                AddNotification("Issue Changed", EnumEventType.enumIssueChanged, EnumEmailBodyFormat.HTML, false);
                AddNotification("Issue State Changed", EnumEventType.enumIssueStateChanged, EnumEmailBodyFormat.HTML, false);
                AddNotification("Issue Commented", EnumEventType.enumIssueCommented, EnumEmailBodyFormat.HTML, false);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                // Rolling back here discards every default notification inserted before the
                // failure, not just the failing one.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Copies each notification of the source issue type into this one: inserts a row with the
        /// same event type, field id, body format and comment flag and the trimmed name, then
        /// passes the source object to the new Notification's CopyFromNotification. All copies
        /// share one transaction, so one duplicate or invalid name cancels the whole copy.
        /// </summary>
        public void CopyFromNotifications(Notifications objSourceNotifications)
        {
            try
            {
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                // The source list is read through the source object's own provider, while inserts
                // go through this object's provider.
                foreach (Notification objNotification in objSourceNotifications.GetAllNotifications())
                {
                    string strEventName = objNotification.GetEventName().Trim();
                    // The name is checked against this issue type, not the source one, so copying
                    // into a type that already has a notification with that name fails.
                    ValidateFields(strEventName);
                    NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                    int iNotificationId = notificationAccess.Insert(m_iIssueTypeId, objNotification.GetEventType(), strEventName, objNotification.GetEventFieldId(), objNotification.GetEmailBodyFormat(), objNotification.GetIsIncludeComment());
                    Notification notification = new Notification(iNotificationId, m_iIssueTypeId, objNotification.GetEventName(), objNotification.GetEventType(), objNotification.GetEventFieldId(), objNotification.GetEmailBodyFormat(), objNotification.GetIsIncludeComment(), m_objDbProvider);
                    notification.CopyFromNotification(objNotification);
                }

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Deletes every notification of this issue type by calling Delete on each within one
        /// transaction; an exception from any of them rolls back those already deleted.
        /// </summary>
        public void Delete()
		{
			try 
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                // The list is loaded once before the loop, so notifications added meanwhile by
                // other work are not deleted.
                foreach (Notification objNotification in this.GetAllNotifications())
                {
                    objNotification.Delete();
                }

				m_objDbProvider.CommitTransaction();                
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}            
		}

		/// <summary>
		/// Calls DeleteTheUser with the user id on every notification of this issue type; the
		/// notifications themselves are kept. All changes commit or roll back together.
		/// </summary>
		public void DeleteTheUser(int iUserId)
		{
			try 
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);
				foreach (Notification objNotification in this.GetAllNotifications())
				{
					objNotification.DeleteTheUser(iUserId);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}            
		}

		/// <summary>
		/// Same pattern as DeleteTheUser, passing the group id to each notification's
		/// DeleteTheGroup in one transaction.
		/// </summary>
		public void DeleteTheGroup(int iGroupId)
		{
			try 
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

				IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);

				foreach (Notification objNotification in this.GetAllNotifications())
				{
					objNotification.DeleteTheGroup(iGroupId);
				}

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}            
		}

        /// <summary>
        /// Inserts a notification with no event field id and no details, returning the new id. Used
        /// only by InitNotifications, whose transaction is already open when this begins its own.
        /// </summary>
        private int AddNotification(string strEventName, EnumEventType enumEventType, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
        {
			int iNotificationId = 0;

			try 
			{
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

                // Trimming before validation means a name made only of spaces becomes empty and
                // fails with enumEventNameEmpty, and a padded name such as a leading space before
                // Issue Created is checked as Issue Created.
                strEventName = strEventName.Trim();
                ValidateFields(strEventName);

                IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                // The id comes from the insert; a failure rethrows, so the initial 0 is never
                // returned.
                iNotificationId = notificationAccess.Insert(m_iIssueTypeId, enumEventType, strEventName, enumEmailBodyFormat, isIncludeComment);

                m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex) 
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex) 
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return iNotificationId;
		}

        /// <summary>
        /// Inserts a notification tied to an event field and stores strFieldValue as its detail
        /// through NotificationDetails. Both writes share one transaction, so if saving the detail
        /// fails the inserted notification row is rolled back too.
        /// </summary>
        public int AddNotification(string strEventName, EnumEventType enumEventType, int iEventFieldId, string strFieldValue, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
		{
			int iNotificationId = 0;

			try 
			{
				m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);

				strEventName = strEventName.Trim();
                ValidateFields(strEventName);

                IssueType objIssueType = new IssueType(m_iIssueTypeId, m_objDbProvider);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                iNotificationId = notificationAccess.Insert(m_iIssueTypeId, enumEventType, strEventName, iEventFieldId, enumEmailBodyFormat, isIncludeComment);
                
                // Details are keyed by the id just returned, so this step must follow the insert.
                NotificationDetails objNotificationDetails = new NotificationDetails(iNotificationId, m_objDbProvider);
                objNotificationDetails.SetNotificationDetail(strFieldValue);

                m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex) 
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex) 
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodInfo.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			return iNotificationId;
		}


		/// <summary>
		/// Only the event name is validated; body format, event type and field id are stored as
		/// given.
		/// </summary>
		private void ValidateFields(string strEventName)
		{
            IsValidName(strEventName);
		}

		/// <summary>
		/// Checks run in order of empty, length, then duplicate, and the first failure throws, so
		/// an empty name never reaches the database lookup.
		/// </summary>
		private void IsValidName(string strEventName)
		{
			if (strEventName == null || strEventName == "")
			{
				throw new ITAException(EnumITAException.enumEventNameEmpty);
			}
			// The length limit is decided by Common, not here.
			if (!Common.CheckLenIsNotLargerThan256(strEventName))
			{
				throw new ITAException(EnumITAException.enumEventNameLengthError);
			}
			if (IsNameUsedByOther(strEventName))
			{
				throw new ITAException(EnumITAException.enumEventNameExist);
			}
		}

		/// <summary>
		/// Reports whether any notification in this issue type already has the given name. A null
		/// table or one with zero rows means the name is free; one or more rows means it is taken.
		/// </summary>
		private bool IsNameUsedByOther(string strEventName)
		{
			NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
            DataResultTable objDataResultTable = notificationAccess.SelectByEventNameInTheIssueType(m_iIssueTypeId, strEventName);
			if ((objDataResultTable == null) || (objDataResultTable.GetRows().Count <= 0))
			{
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
