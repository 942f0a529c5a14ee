/*
 * Stores, reads, counts and deletes the file attachments of one issue through AttachmentAccess,
 * using a DbProvider and issue id fixed at construction. Every public operation runs inside its
 * own transaction on the shared provider: begin, call AttachmentAccess, commit. On an ITAException
 * it rolls back, logs and wraps the error with a short action phrase. On a SystemException it
 * rolls back, logs and rethrows. AddAttachment inserts a row that carries no issue id and returns
 * its new id. SetIssueId then links a set of such ids to this issue, so an upload is a two-step
 * sequence.
 */
using System;
using System.Reflection;

using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Issue attachments management
	/// </summary>
	public class IssueAttachments
	{
		/// <summary>
		/// Shared by every method; each one opens and closes its own transaction on it, so the
		/// caller must not hold an open transaction it expects to survive a call.
		/// </summary>
		private DbProvider m_objDbProvider;
		/// <summary>
		/// Scopes GetAttachmentsOrderByName, GetAttachmentCount, SetIssueId and the parameterless
		/// Delete; it is not used by AddAttachment or by Delete(long[]).
		/// </summary>
		private long m_lIssueId;

		/// <summary>
		/// Gets the DB provider instance.
		/// </summary>
		/// <returns></returns>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Gets the issue ID.
		/// </summary>
		/// <returns></returns>
		public long GetIssueId()
		{
			return m_lIssueId;
		}

		/// <summary>
		/// Initializes a new instance of the IssueAttachments class.
		/// </summary>
		/// <param name="lIssueId"></param>
		/// <param name="objDbProvider"></param>
		public IssueAttachments(long lIssueId, DbProvider objDbProvider)
		{
            // Nothing is validated here; each method asserts only the conditions it needs, such as
            // a positive issue id or a non-null provider.
            m_lIssueId = lIssueId;
	        m_objDbProvider = objDbProvider;
		}

        /// <summary>
        /// Add a issue attachment
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="strFileType"></param>
        /// <param name="iFileLength"></param>
        /// <param name="aryFileContent"></param>
        /// <param name="strDescription"></param>
        /// <returns></returns>
        public long AddAttachment(string strFileName, string strFileType,
            int iFileLength, byte[] aryFileContent, string strDescription)
        {
            long lId = 0;

            try
            {
                // The name, type and description limits are checked before any database work, so
                // an oversized value fails without touching the attachment table.
                if (!Common.CheckLenIsNotLargerThan256(strFileName))
                {
                    throw new ITAException(EnumITAException.enumIssueAttachmentFileNameLengthError);
                }

                if (!Common.CheckLenIsNotLargerThan256(strFileType))
                {
                    throw new ITAException(EnumITAException.enumIssueAttachmentFileTypeLengthError);
                }

                if (!Common.CheckLenIsNotLargerThan512(strDescription))
                {
                    throw new ITAException(EnumITAException.enumAttachmentDescriptionLengthError);
                }

                GeneralConfiguration objGeneralConfiguration = new GeneralConfiguration(m_objDbProvider);
                int iMaxSize = objGeneralConfiguration.GetAttachmentMaxSize();

                // The configured maximum is in kilobytes and is compared with the real byte count
                // of the content, not with iFileLength. For example, a maximum of 100 gives 102400
                // bytes, so a 102401-byte array is rejected. The 1024L makes the multiplication
                // run in long arithmetic.
                if (aryFileContent.LongLength > iMaxSize * 1024L)
                {
                    // The message appends the limit, e.g. "... 100 KB", so the user sees the
                    // allowed size.
                    string exceptionString = ITAException.GetExceptionString(EnumITAException.enumAttachmentSizeError) + " " + iMaxSize + " KB";
                    throw new ITAException(exceptionString);
                }

                m_objDbProvider.BeginTransaction();

                // The creation time is stored as ticks of the system clock.
                // GetAttachmentsOrderByName turns these ticks back into a DateTime when reading.
                long lSystemTicks = DateTimeHelper.GetSystemNow().Ticks;
                AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
                // The returned id is the handle a caller later passes to SetIssueId,
                // GetAttachmentById or Delete(long[]).
                lId = objAccess.Insert(strFileName, lSystemTicks, strFileType,
                    iFileLength, aryFileContent, strDescription);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                // The original ITAException is kept as the inner exception, and the phrase names
                // the operation that failed.
                throw new ITAException("adding attachment", objException);
            }
            catch (SystemException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                // A system error is not wrapped, so callers see its original type.
                throw objException;
            }

            return lId;
        }

        /// <summary>
        /// Gets the attachments infomations order by filename
        /// </summary>
        /// <returns></returns>
        public DataResultTable GetAttachmentsOrderByName()
        {
            DataResultTable drtAttachments = null;

            try
            {
                m_objDbProvider.BeginTransaction();

                // These checks run after BeginTransaction, so a failure reaches the catch blocks
                // and is rolled back there.
                AssertHelper.Assert(m_lIssueId > 0, "Issue Id should be a positive number.");
                AssertHelper.Assert(m_objDbProvider != null, "DbProvider cannot be null.");

                AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
                drtAttachments = objAccess.SelectAttachmentInfoByIssueId(m_lIssueId);

                //Convert the ticks to datetime format.
                if (drtAttachments != null)
                {
                    // The CreatedDate column is rewritten in place from ticks to a DateTime, so
                    // callers receive dates rather than raw numbers.
                    foreach (DataResultRow drr in drtAttachments.GetRows())
                    {
                        try
                        {
                            long lTicsk = drr.GetInt64(AttachmentAccess.CreatedDate);
                            DateTime dtFindDate = DateTimeHelper.ToDate(lTicsk);

                            drr.SetValue(AttachmentAccess.CreatedDate, dtFindDate);
                        }
                        catch (Exception)
                        {
                            // A row whose ticks cannot be read or converted gets a null date, so
                            // one bad row does not fail the whole list.
                            drr.SetValue(AttachmentAccess.CreatedDate, null);
                        }
                    }
                }

                // A null result skips the conversion loop above and is then rejected here.
                AssertHelper.AssertNotNull(drtAttachments, "DataResultTable dtAttachments");

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw new ITAException("getting attachments by issueId", objException);
            }
            catch (SystemException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw objException;
            }

            return drtAttachments;
        }

        /// <summary>
        /// Get one attachment.
        /// </summary>
        /// <param name="lAttachmentId"></param>
        /// <returns></returns>
        public DataResultTable GetAttachmentById(long lAttachmentId)
        {
            DataResultTable drtAttachments = null;

            try
            {
                m_objDbProvider.BeginTransaction();

                AssertHelper.Assert((lAttachmentId > 0), "No attachment!");
                AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");

                AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
                drtAttachments = objAccess.SelectByAttachmentId(lAttachmentId);
                AssertHelper.AssertNotNull(drtAttachments, "DataResultTable dtAttachments");
                // Exactly one row is required: zero rows (an unknown id) fails this assertion just
                // as duplicates would.
                AssertHelper.Assert(drtAttachments.GetRows().Count == 1, "AttachmentId should be unique.");

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw new ITAException("getting attachment by attachmentId", objException);
            }
            catch (SystemException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw objException;
            }

            return drtAttachments;
        }

        /// <summary>
        /// Relate the attachments to the issue by id.
        /// </summary>
        /// <param name="aryAttachmentId"></param>
        public void SetIssueId(long[] aryAttachmentId)
        {
            try
            {
                AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");
                m_objDbProvider.BeginTransaction();

                AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
                // Every id in the array is pointed at this instance's issue in a single
                // transaction, so either all links are committed or none are.
                objAccess.UpdateIssueId(aryAttachmentId, m_lIssueId);

                m_objDbProvider.CommitTransaction();
            }
            catch (ITAException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw new ITAException("setting issueId for attachments", objException);
            }
            catch (SystemException objException)
            {
                m_objDbProvider.RollbackTransaction();
                LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

                throw objException;
            }
        }

		/// <summary>
		/// Delete attachments by issueId.
		/// </summary>
		public void Delete()
		{
			try
			{
				AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");
				// A positive issue id is required here, because this overload removes every
				// attachment of the issue.
				AssertHelper.Assert(m_lIssueId > 0, "IssueId should be a positive number.");

				m_objDbProvider.BeginTransaction();

				AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
				objAccess.Delete(m_lIssueId);

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException objException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw new ITAException("deleting attachment", objException);
			}
			catch (SystemException objException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}
		}

		/// <summary>
		/// Delete attachments by attachmentId.
		/// </summary>
		/// <param name="aryAttachmentId">Array of AttachmentId range</param>
		public void Delete(long[] aryAttachmentId)
		{
			try
			{
				AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");

				m_objDbProvider.BeginTransaction();

				AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
				// This overload ignores the issue id and deletes exactly the given attachment ids.
				objAccess.Delete(aryAttachmentId);

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException objException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw new ITAException("deleting attachments", objException);
			}
			catch (SystemException objException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}
		}

		/// <summary>
		/// Gets issue attachment numbers
		/// </summary>
		/// <returns></returns>
		public int GetAttachmentCount()
		{
			int iNumber = 0;

			try
			{
				AssertHelper.Assert(m_objDbProvider != null, "DbProvider can not be null.");

				m_objDbProvider.BeginTransaction();

				AttachmentAccess objAccess = new AttachmentAccess(m_objDbProvider);
				// Counts only rows linked to m_lIssueId, so attachments added but not yet passed
				// to SetIssueId are not included.
				iNumber = objAccess.GetAttachmentCountByIssueId(m_lIssueId);

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException objException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw new ITAException("deleting attachments", objException);
			}
			catch (SystemException objException)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), objException.Message);

				throw objException;
			}

			return iNumber;
		}
	}
}
