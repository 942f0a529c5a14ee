/*
 * Holds one notification detail row (its id, the id of its notification and a field value), either
 * read by id through NotificationDetailAccess or built from values already in hand. The DbProvider
 * given to either constructor is kept for Delete, which removes the row in its own serializable
 * transaction; the getters only return the cached fields.
 */
using System;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class NotificationDetail
	{
		#region private member variable
		
		private int m_iNotificationDetailId;
		private int m_iNotificationId;
		private string m_strFieldValue;
		
		// member class DbProvider object
		private DbProvider m_objDbProvider;
		
		#endregion
		
		#region property routine for private member
		public int GetNotificationDetailId()
		{
			return m_iNotificationDetailId;
		}
		
		public int GetNotificationId()
		{
			return m_iNotificationId;
		}
		
		public string GetFieldValue()
		{
			return m_strFieldValue;
		}
		#endregion
		
		#region public method
		
		#region Constructor
		
		/// <summary>
		/// Loads the row by id; a null provider fails the assert before any query runs, and any
		/// failure is logged with this constructor's method info before it is rethrown.
		/// </summary>
		public NotificationDetail(int iNotificationDetailId, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
			
				// save member class DbProvider object
				m_objDbProvider = objDbProvider;

				DataResultTable drtNotificationDetail = null;

				NotificationDetailAccess objNotificationDetailAccess = new NotificationDetailAccess(m_objDbProvider);
				drtNotificationDetail = objNotificationDetailAccess.SelectByNotification_DetailId(iNotificationDetailId);

				AssertHelper.AssertNotNull(drtNotificationDetail, "DataResultTable drtNotification");
				AssertHelper.Assert(drtNotificationDetail.GetRows().Count < 2, "notification detail id should be unique.");

				// An unknown id is not an error here: the object keeps ids of 0 and a null value,
				// whereas QueryCondition throws in the same case.
				if (drtNotificationDetail.GetRows().Count == 0)
				{
					return;
				}
				DataResultRow drowOne = drtNotificationDetail.GetRow(0);

				m_iNotificationDetailId = drowOne.GetInt32(NotificationDetailAccess.Notification_DetailId);
				m_iNotificationId = drowOne.GetInt32(NotificationDetailAccess.NotificationId);
				m_strFieldValue = drowOne.GetString(NotificationDetailAccess.FieldValue);
			}
			catch (ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}
		
		/// <summary>
		/// Builds the object from ready values without touching the database or checking that the
		/// provider is non-null.
		/// </summary>
		public NotificationDetail(int iNotificationDetailId, int iNotificationId, 
			string strFieldValue, DbProvider objDbPovider)
		{
			m_iNotificationDetailId = iNotificationDetailId;
			m_iNotificationId = iNotificationId;
			m_strFieldValue = strFieldValue;
			
			// save member class DbProvider object
			m_objDbProvider = objDbPovider;
		}
		
		#endregion
		
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction(IsolationLevel.Serializable);

				NotificationDetailAccess objNotificationDetailAccess = 
					new NotificationDetailAccess(m_objDbProvider);
				objNotificationDetailAccess.Delete(m_iNotificationDetailId);

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
                // The transaction is rolled back before logging; an ITAException is wrapped in a
                // new one naming the notification detail, while a SystemException is rethrown as
                // it is.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("notification detail", e);
			}
			catch (SystemException e)
			{
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
                throw e;
			}
		}

		#endregion
	}
}
