/*
 * Represents one queued notification email for an issue change, tied to a notification, an issue
 * and the old and new issue revisions it covers. It is built either by reading its row through
 * IssueNotificationEmailAccess or directly from values the caller already holds; both keep the
 * DbProvider that every later operation uses. IncrementFailTimes records a failed send and, once
 * the count reaches a maximum, sets the stored state flag that the getter reports as already sent;
 * Delete removes the row. Each write runs in its own transaction that is rolled back on failure,
 * and ITAExceptions are logged and rewrapped with a short description of the operation.
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.Business
{
	public class IssueNotificationEmail
	{
		private long m_lNotificationEmailId;
		private int m_iNotificationId;
		private long m_lIssueId;
		private long m_lOldIssueRev;
		private long m_lNewIssueRev;
		/// <summary>
		/// Number of failed sending attempts recorded so far; compared against a maximum in
		/// IncrementFailTimes.
		/// </summary>
		private int m_iFailTimes;
		/// <summary>
		/// Mirrors the State column: true means the email is treated as sent, which
		/// IncrementFailTimes also sets when the failure limit is reached.
		/// </summary>
		private bool m_isAlreadySent;

		private DbProvider m_objDbProvider;


		public long GetNotificationEmailId()
		{
			return m_lNotificationEmailId;
		}


		public int GetNotificationId()
		{
			return m_iNotificationId;
		}


		public long GetIssueId()
		{
			return m_lIssueId;
		}


		public long GetOldIssueRev()
		{
			return m_lOldIssueRev;
		}


		public long GetNewIssueRev()
		{
			return m_lNewIssueRev;
		}


		public int GetFailTimes()
		{
			return m_iFailTimes;
		}


		public bool GetIsAlreadySent()
		{
			return m_isAlreadySent;
		}


		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}


		/// <summary>
		/// Reads a single row by id; a null provider or a non-positive id fails the asserts before
		/// any database access. No transaction is opened here, unlike the write methods.
		/// </summary>
		public IssueNotificationEmail(long lNotificationEmailId, DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				AssertHelper.Assert(lNotificationEmailId > 0, "NotificationEmailId should be a positive number.");
				
				IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(objDbProvider);
				DataResultTable dtIssueNotificationEmail = objIssueNotificationEmailAccess.SelectByNotificationEmailId(lNotificationEmailId);
				AssertHelper.AssertNotNull(dtIssueNotificationEmail, "DataResultTable dtIssueNotificationEmail");
				AssertHelper.Assert(dtIssueNotificationEmail.GetRows().Count == 1, "NotificationEmailId should be unique.");
				if (dtIssueNotificationEmail.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumIssueNotificationEmailNotExist);
				}

				DataResultRow drNotificationEmail = dtIssueNotificationEmail.GetRow(0);			
				m_lNotificationEmailId = drNotificationEmail.GetInt64(IssueNotificationEmailAccess.NotificationEmailId);
				m_iNotificationId = drNotificationEmail.GetInt32(IssueNotificationEmailAccess.NotificationId);
				m_lIssueId = drNotificationEmail.GetInt64(IssueNotificationEmailAccess.IssueId);
				m_lOldIssueRev = drNotificationEmail.GetInt64(IssueNotificationEmailAccess.OldIssueRev);
				m_lNewIssueRev = drNotificationEmail.GetInt64(IssueNotificationEmailAccess.NewIssueRev);
				m_iFailTimes = drNotificationEmail.GetInt32(IssueNotificationEmailAccess.FailTimes);
				// The State column is read as a boolean and becomes the already-sent flag.
				m_isAlreadySent = drNotificationEmail.GetBoolean(IssueNotificationEmailAccess.State);
				// The provider is stored only after every column has been read.
				m_objDbProvider = objDbProvider;
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("constructing notification email", ex);
			}
			catch (SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}


		/// <summary>
		/// Builds the object from known values without touching the database or checking arguments,
		/// so the caller must supply consistent values and a usable provider.
		/// </summary>
		public IssueNotificationEmail(long lNotificationEmailId, int iNotificationId, long lIssueId, long lOldIssueRev, long lNewIssueRev, int iFailTimes, bool isAlreadySent, DbProvider objDbProvider)
		{
			m_lNotificationEmailId = lNotificationEmailId;
			m_iNotificationId = iNotificationId;
			m_lIssueId = lIssueId;
			m_lOldIssueRev = lOldIssueRev;
			m_lNewIssueRev = lNewIssueRev;
			m_iFailTimes = iFailTimes;
			m_isAlreadySent = isAlreadySent;
			m_objDbProvider = objDbProvider;
		}


		/// <summary>
		/// Same as the parameterless overload, except that the limit comes from the caller and not
		/// from the SMTP server settings. Example: with iMaxFailTimes 3 and a current count of 2,
		/// the count becomes 3 and is written, and since 3 &gt;= 3 the state is set to true in the
		/// same transaction.
		/// </summary>
		public void IncrementFailTimes(int iMaxFailTimes)
		{
			try
			{
				m_objDbProvider.BeginTransaction();
				
				m_iFailTimes += 1;
				IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
				objIssueNotificationEmailAccess.UpdateFailTimes(m_lNotificationEmailId, m_iFailTimes);
				// Uses >= so that a count already past the limit still marks the email as sent.
				if (m_iFailTimes >= iMaxFailTimes)
				{
					objIssueNotificationEmailAccess.UpdateState(m_lNotificationEmailId, true);
				}
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("updating fail times", ex);
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}


		/// <summary>
		/// Increments the failure times of this notification email. If the times reaches the maximum
		/// allowed failure times, the state of this email will be set to 'already sent'.
		/// </summary>
		public void IncrementFailTimes()
		{
			try
			{
				m_objDbProvider.BeginTransaction();
				
				m_iFailTimes += 1;
				IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
				objIssueNotificationEmailAccess.UpdateFailTimes(m_lNotificationEmailId, m_iFailTimes);
				// The limit is read through SmtpServer inside the same transaction as the count
				// update.
				SmtpServer objSmtpServer = new SmtpServer(m_objDbProvider);
				int iMaxFailTimes = objSmtpServer.GetMaxFailTimes();
				if (m_iFailTimes >= iMaxFailTimes)
				{
					objIssueNotificationEmailAccess.UpdateState(m_lNotificationEmailId, true);
				}
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("updating fail times", ex);
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}


		/// <summary>
		/// Sets the flag in memory first, then persists it in its own transaction.
		/// </summary>
		private void SetAlreadySent()
		{
			try
			{
				m_objDbProvider.BeginTransaction();
				
				m_isAlreadySent = true;
				IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
				objIssueNotificationEmailAccess.UpdateState(m_lNotificationEmailId, m_isAlreadySent);
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("setting notification email state", ex);
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}


		/// <summary>
		/// Removes only the stored row; this object keeps its field values afterwards.
		/// </summary>
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction();
				
				IssueNotificationEmailAccess objIssueNotificationEmailAccess = new IssueNotificationEmailAccess(m_objDbProvider);
				objIssueNotificationEmailAccess.DeleteByNotificationEmailId(m_lNotificationEmailId);
				
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("deleting notification email", ex);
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
