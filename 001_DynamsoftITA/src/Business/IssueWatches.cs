/*
 * Manages watch records that link a user id to an issue id, going through IssueWatchAccess on one
 * shared DbProvider. Each write method checks its ids, begins a transaction, does a single insert
 * or delete through a new IssueWatchAccess, and commits. On ITAException it rolls back, logs, and
 * throws a new ITAException with a context text; on SystemException it rolls back, logs, and
 * rethrows the same exception. The read methods run without a transaction and turn each result row
 * into an IssueWatch collected in an IssueWatchArray, while IsExist only reports whether any
 * matching row exists.
 */
using System;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
    public class IssueWatches
    {
        /// <summary>
        /// Shared by every method here and handed on to each IssueWatch built by the list methods.
        /// </summary>
        private DbProvider m_objDbProvider;

        /// <summary>
        /// This method is used to get the class member m_objDbProvider.
        /// </summary>
        /// <returns>The DbProvider object currently used.</returns>
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        /// <summary>
        /// This is the construct function used to initialize the IssueWatches class.
        /// </summary>
        /// <param name="objDbProvider">The DbProvider object to access the database.</param>
        public IssueWatches(DbProvider objDbProvider)
        {
            // Not checked at construction; each method asserts it is non-null before use.
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// This method used add a issue watch to ITA.
        /// </summary>
        /// <param name="iUserId">The User Id which add the issue to watching.</param>
        /// <param name="lIssueId">The issue Id to be watched.</param>
        public void Add(int iUserId, long lIssueId)
        {
            // Validation and BeginTransaction sit inside the try, so a failed assertion also
            // reaches the rollback in the catch blocks.
            try
            {
                AssertHelper.Assert(iUserId > 0, "UserId should be a positive number.");
                AssertHelper.Assert(lIssueId > 0, "IssueId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                // The insert runs inside this transaction and becomes permanent only at
                // CommitTransaction.
                m_objDbProvider.BeginTransaction();

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);
                objIssueWatchAccess.Insert(iUserId, lIssueId);
                
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException e)
            {
                // The rollback runs before logging so the pending insert is discarded whatever the
                // logger does.
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("adding watch", e);
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                // Non-ITA system exceptions are rethrown as they are after the rollback, without
                // an added context message.
                throw e;
            }
        }

        /// <summary>
        /// This method used remove the watch by user id.
        /// </summary>
        /// <param name="iUserId">The User Id which watching the issues.</param>
        public void DeleteByUserId(int iUserId)
        {
            try
            {
                AssertHelper.Assert(iUserId > 0, "UserId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                m_objDbProvider.BeginTransaction();

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);
                // Removes every watch the user holds, in one transaction, so either all of them go
                // or none do on failure.
                objIssueWatchAccess.DeleteByUserId(iUserId);
                
                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("deleting watch by userId", e);
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Removes all watches on one issue in a single transaction, following the same begin, act,
        /// commit or roll back pattern as DeleteByUserId.
        /// </summary>
        public void DeleteByIssueId(long lIssueId)
        {
            try
            {
                AssertHelper.Assert(lIssueId > 0, "IssueId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                m_objDbProvider.BeginTransaction();

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);
                objIssueWatchAccess.DeleteByIssueId(lIssueId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("deleting watch by issueId", e);
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Deletes one watch by its own id; the id is a long although its name begins with i.
        /// </summary>
        public void DeleteByWatchId(long iWatchId)
        {
            try
            {
                AssertHelper.Assert(iWatchId > 0, "WatchId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                m_objDbProvider.BeginTransaction();

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);
                objIssueWatchAccess.DeleteByWatchId(iWatchId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("deleting watch by watchId", e);
            }
            catch (SystemException e)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
        }
        /// <summary>
        /// This method is used to get the watch list by issue Id.
        /// </summary>
        /// <param name="lIssueId">The issue Id.</param>
        /// <returns>The IssueWatchArray object returned.</returns>
        public IssueWatchArray GetWatcherListByIssueId(long lIssueId)
        {
            // Stays null only when an exception is thrown and rethrown, so a caller that gets a
            // result always gets an array, empty when the issue has no watchers.
            IssueWatchArray objIssueWatchArray = null;
            try
            {
                AssertHelper.Assert(lIssueId > 0, "IssueId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);

                DataResultTable dtWatchs = objIssueWatchAccess.SelectByIssueId(lIssueId);
                AssertHelper.AssertNotNull(dtWatchs, "DataResultTable dtWatchs");
                objIssueWatchArray = new IssueWatchArray();

                IssueWatch objIssueWatch = null;
                // Each row becomes one IssueWatch, in the order returned by SelectByIssueId;
                // WatchId and IssueId are read as Int64 and UserId as Int32.
                foreach (DataResultRow dr in dtWatchs.GetRows())
                {
                    // The same DbProvider is passed on, so each IssueWatch works on the connection
                    // and any transaction state of this object.
                    objIssueWatch = new IssueWatch(
                        dr.GetInt64(IssueWatchAccess.WatchId),
                        dr.GetInt64(IssueWatchAccess.IssueId),
                        dr.GetInt32(IssueWatchAccess.UserId),
                        this.m_objDbProvider);
                    objIssueWatchArray.Add(objIssueWatch);
                }
            }
            catch (ITAException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("getting watcher list by issue Id", e);
            }
            catch (SystemException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            return objIssueWatchArray;
        }

        /// <summary>
        /// This method is used to get the watch list by user Id.
        /// </summary>
        /// <param name="iUserId">The user Id.</param>
        /// <returns>The IssueWatchArray object returned.</returns>
        public IssueWatchArray GetWatchListByUserId(int iUserId)
        {
            // Follows the same flow as GetWatcherListByIssueId but filters by user, so an empty
            // result gives an empty array rather than null.
            IssueWatchArray objIssueWatchArray = null;
            try
            {
                AssertHelper.Assert(iUserId > 0, "UserId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);

                DataResultTable dtWatchs = objIssueWatchAccess.SelectByUserId(iUserId);
                AssertHelper.AssertNotNull(dtWatchs, "DataResultTable dtWatchs");
                objIssueWatchArray = new IssueWatchArray();

                IssueWatch objIssueWatch = null;
                foreach (DataResultRow dr in dtWatchs.GetRows())
                {
                    // Column reads match those in GetWatcherListByIssueId, so both lists hold the
                    // same kind of IssueWatch objects.
                    objIssueWatch = new IssueWatch(
                        dr.GetInt64(IssueWatchAccess.WatchId),
                        dr.GetInt64(IssueWatchAccess.IssueId),
                        dr.GetInt32(IssueWatchAccess.UserId),
                        this.m_objDbProvider);
                    objIssueWatchArray.Add(objIssueWatch);
                }
            }
            catch (ITAException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("getting watch list by userId", e);
            }
            catch (SystemException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }
            return objIssueWatchArray;
        }

        /// <summary>
        /// Reads without a transaction; only the user id and the provider are asserted before the
        /// lookup.
        /// </summary>
        public bool IsExist(int iUserId, long lIssueId)
        {
            bool bExist = false;
            try
            {
                AssertHelper.Assert(iUserId > 0, "UserId should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "dbProvider can not be null!");

                IssueWatchAccess objIssueWatchAccess = new IssueWatchAccess(m_objDbProvider);

                DataResultTable dtWatchs = objIssueWatchAccess.SelectByUserIdAndIssueId(iUserId, lIssueId);
                // A null table and a table with zero rows both give false; one or more rows give
                // true.
                if (dtWatchs != null && dtWatchs.GetRows().Count > 0)
                {
                    bExist = true;
                }
            }
            catch (ITAException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw new ITAException("getting watch list by userId", e);
            }
            catch (SystemException e)
            {
                LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), e.Message);
                throw e;
            }

            return bExist;
        }

    }
}
