/*
 * Represents one notification receiver row and removes it from the database. A receiver is built
 * either by loading its row through NotificationReceiverAccess, which must find exactly one match,
 * or directly from supplied values with no database access. The getters only return the values
 * captured at construction. Delete runs in its own serializable transaction on the DbProvider held
 * by the object. On failure it rolls back, logs, and rewraps data-layer errors with a label that
 * names the receiver kind.
 */
using System;
using System.Web;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    /// <summary>
    /// Summary description for NotificationReceiver.
    /// </summary>
    public class NotificationReceiver
    {
        private int m_iNotificationReceiverId;
        private int m_iNotificationId;
        private EnumNotificationReceiverType m_enumNotificationReceiverType;
        private int m_iUserOrGroupId;
        private string m_strEmailAddress;
        /// <summary>
        /// Provider used by Delete for the transaction and the access object; the loading
        /// constructor also uses it to read the row.
        /// </summary>
        private DbProvider m_objDbProvider;

        //functions							
        #region function group

        public int GetNotificationReceiverId()
        {
            return this.m_iNotificationReceiverId;
        }

        public int GetNotificationId()
        {
            return this.m_iNotificationId;
        }

        public EnumNotificationReceiverType GetNotificationReceiverType()
        {
            return this.m_enumNotificationReceiverType;
        }

        public int GetUserOrGroupId()
        {
            return this.m_iUserOrGroupId;
        }

        public string GetEmailAddress()
        {
            return this.m_strEmailAddress;
        }

        #endregion

        #region constructor group
        /// <summary>
        /// Loads the receiver by primary key. A null provider fails the assertion and a missing row
        /// raises enumReceiverNotExist; both ITAException and system exceptions are logged with the
        /// method name before being rethrown.
        /// </summary>
        public NotificationReceiver(int iNotificationReceiverId, DbProvider objDbProvider)
        {
			try 
			{
                //parameter DbProvider check
                AssertHelper.Assert(!(objDbProvider == null), "DbProvider cannot be null.");
                m_objDbProvider = objDbProvider;
                //search specified NotificationReceiver
                DataResultTable drtNotificationReceiver = null;
                NotificationReceiverAccess big = new NotificationReceiverAccess(this.m_objDbProvider);
                // The row is read through a new NotificationReceiverAccess bound to the same
                // provider.
                drtNotificationReceiver = big.SelectByNotificationReceiverId(iNotificationReceiverId);

                AssertHelper.AssertNotNull(drtNotificationReceiver, "DataResultTable drtNotificationReceiver");
                // More than one row for the id fails this assertion before any field is set.
                AssertHelper.Assert((drtNotificationReceiver.GetRows().Count<2), "Notification Receiver id should be unique.");
                if (drtNotificationReceiver.GetRows().Count == 0)
                {
                    throw new ITAException(EnumITAException.enumReceiverNotExist);
                }
                //initialize the member variables
                DataResultRow NotificationReceiverRow = drtNotificationReceiver.GetRow(0);
                this.m_iNotificationId = NotificationReceiverRow.GetInt32(NotificationReceiverAccess.NotificationId);
                // The stored integer is cast straight to the enum, so a value outside its members
                // still casts, just to an unnamed receiver type.
                this.m_enumNotificationReceiverType = (EnumNotificationReceiverType)(NotificationReceiverRow.GetInt32(NotificationReceiverAccess.ReceiverType)); 
                this.m_iNotificationReceiverId = NotificationReceiverRow.GetInt32(NotificationReceiverAccess.NotificationReceiverId);
                this.m_iUserOrGroupId = NotificationReceiverRow.GetInt32(NotificationReceiverAccess.UserOrGroupId); 
                this.m_strEmailAddress = NotificationReceiverRow.GetString(NotificationReceiverAccess.EmailAddress);
			}
			catch(ITAException e)
			{  
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
			catch(System.SystemException se)
			{
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), se.Message);
                throw se;
			}

        }
        /// <summary>
        /// Copies the given values without any check or database read, unlike the loading
        /// constructor.
        /// </summary>
        public NotificationReceiver(int iNotificationReceiverId, int iNotificationId, EnumNotificationReceiverType enumNotificationReceiverType, int iUserOrGroupId, string strEmailAddress,
                                    DbProvider objDbProvider)
        {
            this.m_enumNotificationReceiverType = enumNotificationReceiverType;
            this.m_iNotificationId = iNotificationId;
            this.m_iNotificationReceiverId = iNotificationReceiverId;
            this.m_iUserOrGroupId = iUserOrGroupId;
            this.m_strEmailAddress = strEmailAddress;
            m_objDbProvider = objDbProvider;
        }

        #endregion

        #region Business Methods Group
        
 
        /// <summary>
        /// Deletes the row by NotificationReceiverId inside a serializable transaction; the other
        /// fields play no part in the delete itself and only shape the error message on failure.
        /// </summary>
        public void Delete()
        {

            try
            {
                //start transaction
                m_objDbProvider.BeginTransaction(System.Data.IsolationLevel.Serializable);
                //get NotificationReceiverAccess object instance
                NotificationReceiverAccess projectAccess = new NotificationReceiverAccess(this.m_objDbProvider);
                //delete receiver's record in the table according to the primary key 
                projectAccess.Delete(this.m_iNotificationReceiverId);
                //commit transaction
                m_objDbProvider.CommitTransaction();

            }
			catch(ITAException e)
			{  
                //rollback database transaction
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                // A data-layer error is replaced by a new ITAException that carries the original
                // as its inner exception and a label chosen by receiver type. Assignee and Creator
                // use fixed names, email receivers quote the stored address, and group or user
                // receivers use generic labels.
                if (this.m_enumNotificationReceiverType == EnumNotificationReceiverType.enumAssignedTo)
                {
                    throw new ITAException("notification receiver \"Assignee\"", e);
                }
                else if (this.m_enumNotificationReceiverType == EnumNotificationReceiverType.enumCreatedBy)
                {
                    throw new ITAException("notification receiver \"Creator\"", e);
                }
                else if (this.m_enumNotificationReceiverType == EnumNotificationReceiverType.enumEmailAddress)
                {
                    throw new ITAException("notification receiver \"" + this.m_strEmailAddress + "\"", e);
                }
                else if (this.m_enumNotificationReceiverType == EnumNotificationReceiverType.enumGroup)
                {
                    throw new ITAException("notification group receiver", e);
                }
                else if (this.m_enumNotificationReceiverType == EnumNotificationReceiverType.enumUser)
                {
                    throw new ITAException("notification user receiver", e);
                }

			}
			catch(System.SystemException se)
			{
                //rollback database transaction
                m_objDbProvider.RollbackTransaction();
                // System exceptions are not wrapped: after rollback and logging, the same
                // exception object is rethrown.
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), se.Message);
                throw se;
			}
        }
 
        #endregion
    }
}
