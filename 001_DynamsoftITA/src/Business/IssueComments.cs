/*
 * Manages the stored comments of one issue, given an issue id and a database provider at
 * construction, by creating a new CommentAccess on that provider for each operation. Every method
 * except GetLastComment opens a transaction on the shared provider and commits on success. On an
 * ITAException or SystemException it rolls back, logs through LogHelper and rethrows, and some
 * methods wrap the ITAException with a phrase naming the operation. Created dates are stored as
 * long values and converted with DateTimeHelper.ToDate when rows are read back.
 */
namespace Dynamsoft.ITA.Business
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.Security;
	using System.Security.Cryptography;
	using Dynamsoft.ITA.Framework;
	using Dynamsoft.ITA.DataAccess;

	/// <summary>
	/// 
	/// This class manages the comments of one issue.
	/// 
	/// </summary>


	public class IssueComments
	{
		/// <summary>
		/// Issue id that every CommentAccess call here is keyed by, except the creator rename.
		/// </summary>
		private long m_lIssueId;
		/// <summary>
		/// Provider owned by the caller; transactions begun here run on it, so the caller must not
		/// have conflicting work open on it.
		/// </summary>
		private DbProvider m_objDbProvider;
		public long GetIssueId()
		{
			return this.m_lIssueId;
		}

		public DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public IssueComments(long lIssueId, DbProvider objDbProvider)
		{
            m_objDbProvider = objDbProvider;
			m_lIssueId = lIssueId;

		}
		#endregion


		/// <summary>
		/// Add comment in database.
		/// </summary>
		public void AddComment(string strComment, string strCreatedBy, long lCreateCommentDate) {
			try {
				// The transaction starts before the length check, so a rejected creator name goes
				// through the catch path and is rolled back and logged.
				m_objDbProvider.BeginTransaction();
				
				// Only the creator name is length-checked here; the comment text is passed to
				// Insert unchecked.
				if (!Common.CheckLenIsNotLargerThan256(strCreatedBy))
				{
					throw new ITAException(EnumITAException.enumCommentCreateByLengthError);
				}
				
				CommentAccess CmtAcc = new CommentAccess(m_objDbProvider);
				CmtAcc.Insert(m_lIssueId, strCreatedBy, lCreateCommentDate, strComment);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				// Wrapping keeps the original exception as the inner one while adding "adding
				// comment" as context.
				throw new ITAException("adding comment", ex);
			}
			catch (SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

		}

		/// <summary>
		/// Returns last comment in database.
		/// </summary>
		public IssueComment GetLastComment(long lCreateCommentDate)
		{
			IssueComment objComment = null;
			try{
				CommentAccess CmtAcc = new CommentAccess(m_objDbProvider);
				// The lookup is given both the issue id and the date argument; which row counts as
				// last is decided by CommentAccess.
				DataResultRow drResultRow = CmtAcc.GetLastCommentByIssueId(m_lIssueId, lCreateCommentDate);
				if (drResultRow != null) {
					
					long lCreatedDate = drResultRow.GetInt64(CommentAccess.CreatedDate);
					DateTime dtCreatedDate = DateTimeHelper.ToDate(lCreatedDate);
					
					// Built with the converted DateTime, not the raw long from the row.
					objComment = new IssueComment(drResultRow.GetInt64(CommentAccess.CommentId), drResultRow.GetInt64(CommentAccess.IssueId), drResultRow.GetString(CommentAccess.CreatedBy), drResultRow.GetString(CommentAccess.Comment), dtCreatedDate, m_objDbProvider);

				}

			}
			catch (ITAException ex){
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch (SystemException ex){
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			// Stays null when no matching row exists, so callers must check before use.
			return objComment;
		}

		/// <summary>
		/// Gets the comment list.
		/// </summary>
		/// <returns>The comment array.</returns>
		public CommentArray GetCommentList()
		{
			CommentArray aryComments = new CommentArray();

			try{					
				// Both checks run inside the try, before the transaction begins.
				AssertHelper.Assert(m_lIssueId>0, "IssueId should be a positive number.");
				AssertHelper.Assert(m_objDbProvider!=null, "dbProvider can not be null!");
				m_objDbProvider.BeginTransaction();
				
				CommentAccess CmtAcc = new CommentAccess(m_objDbProvider);
				DataResultTable dtComments = CmtAcc.SelectByIssueId(m_lIssueId);

				AssertHelper.AssertNotNull(dtComments, "DataResultTable dtComments");
				if (dtComments != null) {
					foreach(DataResultRow drResultRow in dtComments.GetRows()) {
						// A row whose read, date conversion or construction throws is left out, so
						// the array can hold fewer comments than the table has rows.
						try {
							long lCreatedDate = drResultRow.GetInt64("CreatedDate");
							DateTime dtCreatedDate = DateTimeHelper.ToDate(lCreatedDate);

							IssueComment objComment = new IssueComment(drResultRow.GetInt64(CommentAccess.CommentId), drResultRow.GetInt64(CommentAccess.IssueId), drResultRow.GetString(CommentAccess.CreatedBy), drResultRow.GetString(CommentAccess.Comment), dtCreatedDate, m_objDbProvider);
							aryComments.Add(objComment);
						}
						catch(Exception ex) {
						}
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("getting comment list", ex);
			}
			catch (SystemException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			return aryComments;
		}

		/// <summary>
		/// Gets the comment table of the issue, with the created dates converted to dates.
		/// </summary>
		public DataResultTable GetCommentsByIssueId()
		{
			DataResultTable dtComments = null;

			try{					
				AssertHelper.Assert(m_lIssueId>0, "IssueId should be a positive number.");
				AssertHelper.Assert(m_objDbProvider!=null, "dbProvider can not be null!");
				m_objDbProvider.BeginTransaction();
				
				CommentAccess CmtAcc = new CommentAccess(m_objDbProvider);
				dtComments = CmtAcc.SelectByIssueId(m_lIssueId);

				AssertHelper.AssertNotNull(dtComments, "DataResultTable dtComments");
				if (dtComments != null) {
					// The CreatedDate column is rewritten in place: each row ends with a DateTime,
					// or null if reading or converting its long value threw.
					foreach(DataResultRow drResultRow in dtComments.GetRows()) {
						try {
							long lCreatedDate = drResultRow.GetInt64("CreatedDate");
							DateTime dtCreatedDate = DateTimeHelper.ToDate(lCreatedDate);
							drResultRow.SetValue("CreatedDate", dtCreatedDate);
						}
						catch(Exception ex) {
							drResultRow.SetValue("CreatedDate", null);
						}
					}
				}

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("getting comment list", ex);
			}
			catch (SystemException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}

			// Returns the same table object CommentAccess produced, now with converted dates.
			return dtComments;
		}
		
		/// <summary>
		/// Deletes this object.
		/// </summary>
		public void Delete(){
			try{

				AssertHelper.Assert(m_lIssueId>0, "IssueId should be a positive number.");
				AssertHelper.Assert(m_objDbProvider!=null, "dbProvider can not be null!");
		
				m_objDbProvider.BeginTransaction();

				CommentAccess CmtAcc = new CommentAccess(m_objDbProvider);
				// Only the issue id is passed, so the deletion is keyed by issue rather than by a
				// single comment id.
				CmtAcc.Delete(m_lIssueId);

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw new ITAException("deleting comment", ex);
			}
			catch (SystemException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Renames a comment creator through CommentAccess, passing only the two names and not this
		/// object's issue id. The assertion sits outside the try, so a failure there is neither
		/// logged nor rolled back here, and no transaction has been started at that point.
		/// </summary>
		public void ReplaceCreatorByName(string strOldCreatorName, string strNewCreatorName)
		{
			AssertHelper.Assert(m_objDbProvider!=null, "dbProvider can not be null!");
			try{
				m_objDbProvider.BeginTransaction();
			
				CommentAccess CmtAcc = new CommentAccess(m_objDbProvider);
			
				CmtAcc.UpdateUserNameInComment(strOldCreatorName, strNewCreatorName);

				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				// Unlike the other methods, the ITAException is rethrown without an added
				// operation message.
				throw ex;
			}
			catch (SystemException ex){
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(System.Reflection.MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}
	}
}
