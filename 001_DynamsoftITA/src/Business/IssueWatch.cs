/*
 * Represents one stored watch of a user on an issue, identified by its watch id, and can remove
 * that watch record. The constructor rejects non-positive ids and a null provider through
 * AssertHelper. Delete removes the row by watch id inside its own transaction, rolls back and logs
 * on failure, and leaves the object's fields unchanged.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class IssueWatch
	{
		private long m_lWatchId;
		private long m_lIssueId;
		private int  m_iUserId;

		private DbProvider m_objDbProvider;

		public long GetWatchId()
		{
			return m_lWatchId;
		}

		public long GetIssueId()
		{
			return m_lIssueId;
		}

		public int GetUserId()
		{
			return m_iUserId;
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}
	
		public IssueWatch( long lWatchId, long lIssueId, int iUserId, DbProvider objDbProvider )
		{			
			AssertHelper.Assert( lWatchId > 0, "WatchId should be a positive number." );
			AssertHelper.Assert( lIssueId > 0, "IssueId should be a positive number." );
			AssertHelper.Assert( iUserId > 0, "UserId should be a positive number." );
			AssertHelper.Assert( null != objDbProvider, "dbProvider can not be null!" );
				
			m_iUserId = iUserId;
			m_lIssueId = lIssueId;
			m_lWatchId = lWatchId;
			m_objDbProvider = objDbProvider;
		}
	
		public void Delete()
		{
			try
			{
				m_objDbProvider.BeginTransaction();

				IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess( m_objDbProvider );
				objIssueWatchAccess.DeleteByWatchId( m_lWatchId );
				
				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
				// Rethrows as a new ITAException describing the operation and passes the original
				// exception along.
				throw new ITAException("deleting watch by watchId", ex);
			}
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();

				LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
				throw ex;
			}
		}
	}
}
