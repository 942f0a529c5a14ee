using System;
using System.Data;
using System.Reflection;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Business object for one e-mail notification of an issue type. It caches the notification
	/// row's fields and runs every write inside a transaction on the shared DbProvider, so cached
	/// fields change only after a commit succeeds.
	/// </summary>
	public class Notification
	{
	    /// <summary>
        /// Constructor.
	    /// </summary>
        /// <param name="iNotificationId">The notification id.</param>
	    /// <param name="objDbProvider">The instance of dataaccess component.</param>
        /// <exception cref="ITAException: enumEventNotExist">Throw when the event with 
	    /// the specified event id does not exist.</exception>
	    public Notification(int iNotificationId, DbProvider objDbProvider)
	    {
	        // Both catch blocks log and rethrow the same exception object. "throw e" resets the
	        // stack trace to this constructor, so logs show where it was rethrown, not where it
	        // started.
	        try
	        {
	            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataResultTable drtNotification = null;

		        NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                drtNotification = notificationAccess.SelectByNotificationId(iNotificationId);

	            AssertHelper.AssertNotNull(drtNotification, "DataResultTable drtNotification");
	            // More than one row for a single id breaks the uniqueness the rest of the class
	            // relies on. This fails fast instead of silently reading the first row.
	            AssertHelper.Assert(drtNotification.GetRows().Count < 2, "notification id should be unique.");
                // An unknown id is reported as enumEventNotExist rather than returning a
                // half-initialised object.
                if (drtNotification.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumEventNotExist);
                }

                DataResultRow rowNotification = drtNotification.GetRow(0);
                m_iNotificationId = rowNotification.GetInt32(NotificationAccess.NotificationId);
                m_iIssueTypeId = rowNotification.GetInt32(NotificationAccess.IssueTypeId);
                m_strEventName = rowNotification.GetString(NotificationAccess.EventName);
                // The stored integer is cast straight to EnumEventType with no range check, so an
                // unknown value in the table becomes an undefined enum value rather than an error.
                m_enumEventType = (EnumEventType)(rowNotification.GetInt32(NotificationAccess.EventType));
                m_iEventFieldId = rowNotification.GetInt32(NotificationAccess.EventFieldId);
                // The stored IsHTML flag maps true to HTML and false to PLAINTEXT. No
                // other body format can come from the database.
                m_enumEmailBodyFormat = rowNotification.GetBoolean(NotificationAccess.IsHTML) == true ? 
                    EnumEmailBodyFormat.HTML : EnumEmailBodyFormat.PLAINTEXT;
                m_isIncludeComment = rowNotification.GetBoolean(NotificationAccess.IsIncludeComment);
	        }
	        catch (ITAException e)
	        {
	            LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
                throw e;
	        }
	        catch (SystemException ex)
	        {
	            LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
	            throw ex;
	        }
	    }

	    /// <summary>
	    /// Constructor.
	    /// </summary>
	    /// <param name="iIssueTypeId">The id of an issue type.</param>
	    /// <param name="objDbProvider">The instance of dataaccess component.</param>
	    /// <exception cref="ITAException: enumEventNotExist">Throw when the event with 
	    /// the specified event type does not exist.</exception>
	    public Notification(int iIssueTypeId, EnumEventType enumEventType, DbProvider objDbProvider)
	    {
            // Same loading steps as the id constructor, but the row is located by issue type and
            // event type. That pair is expected to match at most one notification.
            try
            {
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;

                DataResultTable drtNotification = null;

	            NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                drtNotification = notificationAccess.SelectByIssueTypeIdAndEventType(iIssueTypeId, enumEventType);

                AssertHelper.AssertNotNull(drtNotification, "DataResultTable drtNotification");
                // More than one notification for the same issue type and event type violates that
                // expectation and trips this assert.
                AssertHelper.Assert(drtNotification.GetRows().Count < 2, "notification id should be unique.");
                if (drtNotification.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumEventNotExist);
                }

                DataResultRow rowNotification = drtNotification.GetRow(0);
                m_iNotificationId = rowNotification.GetInt32(NotificationAccess.NotificationId);
                m_iIssueTypeId = rowNotification.GetInt32(NotificationAccess.IssueTypeId);
                m_strEventName = rowNotification.GetString(NotificationAccess.EventName);
                m_enumEventType = (EnumEventType)(rowNotification.GetInt32(NotificationAccess.EventType));
                m_iEventFieldId = rowNotification.GetInt32(NotificationAccess.EventFieldId);
                m_enumEmailBodyFormat = rowNotification.GetBoolean(NotificationAccess.IsHTML) == true ? 
                    EnumEmailBodyFormat.HTML : EnumEmailBodyFormat.PLAINTEXT;
                m_isIncludeComment = rowNotification.GetBoolean(NotificationAccess.IsIncludeComment);
            }
            catch (ITAException e)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(), e.Message);
                throw e;
            }
            catch (SystemException ex)
            {
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Notification(int iNotificationId, int iIssueTypeId, string strEventName, EnumEventType enumEventType,
            EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment, DbProvider objDbProvider)
        {
            // The event field id is not set here and keeps the int default of 0. The field value
            // is never loaded by any constructor, so it stays null until the field-aware
            // SetNotificationInfo succeeds.
            m_iNotificationId = iNotificationId;
            m_iIssueTypeId = iIssueTypeId;
            m_strEventName = strEventName;
            m_enumEventType = enumEventType;
            m_enumEmailBodyFormat = enumEmailBodyFormat;
            m_isIncludeComment = isIncludeComment;
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Notification(int iNotificationId, int iIssueTypeId, string strEventName, EnumEventType enumEventType,
            int iEventFieldId, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment, DbProvider objDbProvider)
        {
            // Builds the object from values the caller already holds, with no database read and no
            // validation.
            m_iNotificationId = iNotificationId;
            m_iIssueTypeId = iIssueTypeId;
            m_strEventName = strEventName;
            m_enumEventType = enumEventType;
            m_iEventFieldId = iEventFieldId;
            m_enumEmailBodyFormat = enumEmailBodyFormat;
            m_isIncludeComment = isIncludeComment;
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Get notification id.
        /// </summary>
        /// <returns>Notification id.</returns>
        public int GetNotificationId()
        {
            return m_iNotificationId;
        }

        /// <summary>
        /// Get issue type id.
        /// </summary>
        /// <returns>Issue type id.</returns>
        public int GetIssueTypeId()
        {
            return m_iIssueTypeId;
        }

        /// <summary>
        /// Get event name.
        /// </summary>
        /// <returns>Event name.</returns>
        public string GetEventName()
        {
            return m_strEventName;
        }

        /// <summary>
        /// Get event type.
        /// </summary>
        public EnumEventType GetEventType()
        {
            return m_enumEventType;
        }

        /// <summary>
        /// Get id of the field.
        /// </summary>
        /// <returns>Id of the field.</returns>
        public int GetEventFieldId()
        {
            return m_iEventFieldId;
        }

        /// <summary>
        /// Get body format of email.
        /// </summary>
        public EnumEmailBodyFormat GetEmailBodyFormat()
        {
            return m_enumEmailBodyFormat;
        }

        /// <summary>
        /// Check if it is including comment.
        /// </summary>
        /// <returns>The value means that if it is including comment.</returns>
        public bool GetIsIncludeComment()
        {
            return m_isIncludeComment;
        }
        
		/// <summary>
		/// Modify the notification.
		/// </summary>
        /// <param name="strEventName">Name of the event.</param>
        /// <param name="isIncludeComment">The value that indicates if the notification need be modified to include comment.</param>
        /// <exception cref="ITAException: enumEventNameEmpty">Throw when eventName is an empty string.</exception>
        /// <exception cref="ITAException: enumEventNameLengthError">Throw when event name is larger than 256 chars.</exception>
	    /// <exception cref="ITAException: enumEventNameExist">Throw when the new event name is duplicated.</exception>
	    public void SetNotificationInfo(string strEventName, EnumEmailBodyFormat enumEmailBodyFormat, bool isIncludeComment)
        {
            // The transaction opens before validation, so the duplicate-name check and the update
            // read under the same RepeatableRead transaction.
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                // Names are stored trimmed. A null name throws NullReferenceException here, not
                // enumEventNameEmpty, and goes through the SystemException branch.
                strEventName = strEventName.Trim();
                ValidateFields(strEventName);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                notificationAccess.Update(m_iNotificationId, strEventName, enumEmailBodyFormat, isIncludeComment);

                m_objDbProvider.CommitTransaction();

                // Cached fields are assigned only after the commit, so a failed validation or
                // update leaves this object matching the database.
                m_strEventName = strEventName;
                m_enumEmailBodyFormat = enumEmailBodyFormat;
                m_isIncludeComment = isIncludeComment;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                // m_strEventName still holds the old name at this point, so the wrapped error
                // names the notification as it was before the attempted change.
                throw new ITAException("notification \"" + m_strEventName + "\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Modify the notification with specified event field name.
        /// </summary>
        /// <param name="strEventName">Name of event.</param>
        /// <param name="iEventFieldId">Field name of event.</param>
        /// <param name="isIncludeComment">The value that indicates if the notification need be modified to include comment.</param>
        public void SetNotificationInfo(string strEventName, int iEventFieldId, string strFieldValue, EnumEmailBodyFormat enumEmailBodyFormat, 
            bool isIncludeComment)
        {
            // Same flow as the other overload, but the event field id and the detail value are
            // saved in one transaction, so both are committed or neither is.
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.RepeatableRead);

                strEventName = strEventName.Trim();
                ValidateFields(strEventName);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                notificationAccess.Update(m_iNotificationId, strEventName, iEventFieldId, enumEmailBodyFormat, isIncludeComment);

                // The detail write runs inside the transaction already opened here.
                // NotificationDetails receives the same DbProvider.
                NotificationDetails notificationDetails = new NotificationDetails(m_iNotificationId, m_objDbProvider);
                notificationDetails.SetNotificationDetail(strFieldValue);

                m_objDbProvider.CommitTransaction();

                m_strEventName = strEventName;
                m_iEventFieldId = iEventFieldId;
                m_strFieldValue = strFieldValue;
                m_enumEmailBodyFormat = enumEmailBodyFormat;
                m_isIncludeComment = isIncludeComment;
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw new ITAException("notification \"" + m_strEventName + "\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Get an instance of NotificationReceivers, with which some operations can be completed.
        /// </summary>
        public NotificationReceivers GetNotificationReceivers()
        {
            return new NotificationReceivers(m_iNotificationId, m_objDbProvider);
        }

        /// <summary>
        /// Get an instance of NotificationDetails, with which some operations can be completed.
        /// </summary>
        public NotificationDetails GetNotificationDetails()
        {
            return new NotificationDetails(m_iNotificationId, m_objDbProvider);
        }

        /// <summary>
        /// Delete a user from notification receivers.
        /// </summary>
        /// <param name="iUserId">The id of the user.</param>
        public void DeleteTheUser(int iUserId)
        {
            // Each receiver change runs in its own Serializable transaction, so a failure inside
            // NotificationReceivers rolls back all of its writes.
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                NotificationReceivers notificationReceivers =
                    new NotificationReceivers(m_iNotificationId, m_objDbProvider);
                notificationReceivers.DeleteTheUser(iUserId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw new ITAException("notification \"" + m_strEventName + "\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Delete a group from Notification.
        /// </summary>
        /// <exception cref="ITAException: enumGroupNotExist">Throw when the group does not exist.</exception>
        /// <exception cref="ITAException: enumGroupDeleteNotNotificationReceiver">Throw when the group is not a notification receiver.</exception>
		public void DeleteTheGroup(int iGroupId)
		{
		    try
		    {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                NotificationReceivers notificationReceivers = 
                    new NotificationReceivers(m_iNotificationId, m_objDbProvider);
                notificationReceivers.DeleteTheGroup(iGroupId);

                m_objDbProvider.CommitTransaction();
		    }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw new ITAException("notification \"" + m_strEventName + "\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
		}

        /// <summary>
        /// Delete a notification.
        /// </summary>
        public void Delete()
        {
            // Receivers and details are removed before the notification row, then the issue e-mail
            // records tied to this id. All of it commits or rolls back together.
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                NotificationReceivers notificationReceivers = 
                    new NotificationReceivers(m_iNotificationId, m_objDbProvider);
                notificationReceivers.Delete();

                NotificationDetailAccess notificationDetailAccess = new NotificationDetailAccess(m_objDbProvider);
                notificationDetailAccess.DeleteByNotificationId(m_iNotificationId);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                notificationAccess.Delete(m_iNotificationId);

                IssueNotificationEmails issueNotificationEmails = new IssueNotificationEmails(m_objDbProvider);
                issueNotificationEmails.DeleteByCustomNotificationId(m_iNotificationId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw new ITAException("notification \"" + m_strEventName + "\"",ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Delete a custom notification.
        /// </summary>
        /// <exception cref="ITAException: enumEventDeleteFixedEventFail">Throw when a fixed event is deleted.</exception>
        public void DeleteCustomNotification()
        {
            // Only custom events can be removed. The check runs before BeginTransaction, yet the
            // catch block still calls RollbackTransaction when it fails.
            try
            {
                if (GetEventType() != EnumEventType.enumCustomEvent)
                {
                    throw new ITAException(EnumITAException.enumEventDeleteFixedEventFail);
                }

                // The delete steps match Delete() but run only after the event-type check passes.
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);
                NotificationReceivers notificationReceivers =
                    new NotificationReceivers(m_iNotificationId, m_objDbProvider);
                notificationReceivers.Delete();

                NotificationDetailAccess notificationDetailAccess = new NotificationDetailAccess(m_objDbProvider);
                notificationDetailAccess.DeleteByNotificationId(m_iNotificationId);

                NotificationAccess notificationAccess = new NotificationAccess(m_objDbProvider);
                notificationAccess.Delete(m_iNotificationId);

                IssueNotificationEmails issueNotificationEmails = new IssueNotificationEmails(m_objDbProvider);
                issueNotificationEmails.DeleteByCustomNotificationId(m_iNotificationId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw new ITAException("notification \"" + m_strEventName + "\"", ex);
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Copy notification details and notification receivers from a source notification to target notification.
        /// </summary>
        /// <param name="objSourceNotification">The source notification.</param>
        public void CopyFromNotification(Notification objSourceNotification)
        {
            // Receivers and details are copied in one transaction. A failure in either step rolls
            // back both, so the target never keeps half a copy.
            try
            {
                m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

                // This copy uses this object's DbProvider transaction. The source notification's
                // data is read through its own provider.
                this.GetNotificationReceivers().CopyFromNotificationReceivers(objSourceNotification.GetNotificationReceivers());
                this.GetNotificationDetails().CopyFromNotificationDetails(objSourceNotification.GetNotificationDetails());

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                // Unlike the other write methods, ITAException is rethrown unwrapped here, without
                // the notification name in the message.
                throw ex;
            }
            catch (SystemException ex)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodInfo.GetCurrentMethod(), ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Validate the new name of the notification.
        /// </summary>
        /// <param name="strEventName">The new name of the notification.</param>
        /// <exception cref="ITAException: enumEventNameEmpty">Throw when eventName is an empty string.</exception>
        /// <exception cref="ITAException: enumEventNameLengthError">Throw when event name is larger than 256 chars.</exception>
		/// <exception cref="ITAException: enumEventNameExist">Throw when the new event name is used by other event in the same issue type.</exception>
		private void ValidateFields(string strEventName)
        {
            // Only the name is validated at present. Every rule runs through this single entry
            // point.
            IsValidName(strEventName);
        }

        /// <summary>
        /// Check if the new name is valid.
        /// </summary>
        /// <param name="strEventName">The new name of the event.</param>
        /// <exception cref="ITAException: enumEventNameEmpty">Throw when eventName is an empty string.</exception>
        /// <exception cref="ITAException: enumEventNameLengthError">Throw when event name is larger than 256 chars.</exception>
 		/// <exception cref="ITAException: enumEventNameExist">Throw when the new event name is used by other event in the same issue type.</exception>
		private void IsValidName(string strEventName)
        {
            // Validation order: empty first, then length, then duplicates. That way the database
            // is queried only for a name that is non-empty and within the length limit.
            if (strEventName == null || strEventName == "")
            {
                throw new ITAException(EnumITAException.enumEventNameEmpty);
            }

            // The length rule is defined in Common. Its name implies 256 characters is the most
            // allowed.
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
        /// Check if the new name is used by other notification.
        /// </summary>
        /// <param name="strEventName">The new name of the notification.</param>
        /// <returns>Tell if the new name is used by other notification.</returns>
        private bool IsNameUsedByOther(string strEventName)
        {
            // Duplicate means the same name in the same issue type. Equal names in other issue
            // types are allowed.
            NotificationAccess notificationAccess = new NotificationAccess(this.m_objDbProvider);
            DataResultTable drtNotification = notificationAccess.SelectByEventNameInTheIssueType(m_iIssueTypeId, strEventName);

            // A null result or an empty table both mean the name is free.
            if (drtNotification != null && drtNotification.GetRows().Count > 0)
            {
                foreach (DataResultRow rowNotification in drtNotification.GetRows())
                {
                    // A matching row with this notification's own id does not count. Saving with
                    // an unchanged name therefore passes.
                    if (rowNotification.GetInt32(NotificationAccess.NotificationId) != m_iNotificationId)
                    {
                        return true;
                    }
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        private int m_iNotificationId;
        private int m_iIssueTypeId;
        private string m_strEventName;
        private EnumEventType m_enumEventType;
        private int m_iEventFieldId;
        private string m_strFieldValue;
        private EnumEmailBodyFormat m_enumEmailBodyFormat;
        private bool m_isIncludeComment;

        private DbProvider m_objDbProvider;

    }
}
