/*
 * Reads and writes issue comments in the ITA_Issue_Comment table through the DbProvider given to
 * the constructor. Most selects go through GetSelectStatement, which lists the five columns
 * aliased to their own names and appends a WHERE and ORDER BY tail built by the caller.
 * GetLastCommentByIssueId builds its own TOP 1 query instead. Inserts and updates pass values as
 * DbParameters, while id conditions are concatenated into the SQL text. Created dates are long
 * numbers, so comparing and ordering on CreatedDate is numeric.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class CommentAccess
	{
		/// <summary>
		/// Column names, used both to build the SQL and as the AS aliases, so result rows are keyed
		/// by these same strings.
		/// </summary>
		public static string CommentId = "CommentId";
	    public static string IssueId="IssueId";
        public static string Comment="Comment";
        public static string CreatedBy="CreatedBy";
        public static string CreatedDate="CreatedDate";

		/// <summary>
		/// Set once by the constructor; the assert there requires it to be non-null.
		/// </summary>
		private DbProvider m_objDbProvider;

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

        /// <summary>
        /// sqlJoinFilter is appended after the table name as it is, so it must carry its own WHERE
        /// or ORDER BY; an empty string selects every comment.
        /// </summary>
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			StringBuilder sbdSQL=new StringBuilder("SELECT ");

            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.CommentId);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.IssueId);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.Comment);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.CreatedBy);
            // The last column has no trailing comma, which keeps the SELECT list valid before
            // FROM.
            sbdSQL.AppendFormat("{0}.{1} AS {1} ", GetTableName(), CommentAccess.CreatedDate);
            sbdSQL.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement sqlResult = new SqlStatement(sbdSQL);
            return sqlResult;
		}

		public CommentAccess(DbProvider objDbProvider)
		{
			AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

			m_objDbProvider=objDbProvider;
		}

        /// <summary>
        /// Deletes every comment of the issue, not a single comment, and returns whatever the
        /// provider's Delete reports.
        /// </summary>
        public bool Delete(long lIssueId)
        {	
            string strTableName=GetTableName();

            DeleteStatement sqlDelete = new DeleteStatement();
            sqlDelete.SetTableName(strTableName);
            sqlDelete.SetCondition(" IssueId =" + lIssueId.ToString());

            return m_objDbProvider.Delete(sqlDelete);
        }

        public DataResultTable SelectByCommentId(long lCommentId)
        {
            SqlStatement sqlResult = this.GetSelectStatement(" WHERE CommentId = " + lCommentId);
            return m_objDbProvider.SelectTable(sqlResult);
        }

        public DataResultTable SelectByIssueId(long lIssueId)
        {
            // Newest comments come first because the tail orders by CreatedDate descending.
            SqlStatement sqlResult = this.GetSelectStatement(" WHERE IssueId = " + lIssueId + " Order by CreatedDate DESC");
            return m_objDbProvider.SelectTable(sqlResult);
        }

        /// <summary>
        /// Returns the newest comment of the issue created at or before lCreateCommentDate. For
        /// comments dated 100, 200 and 300 and a date of 250, the row dated 200 comes back. It
        /// returns null when no comment qualifies.
        /// </summary>
        public DataResultRow GetLastCommentByIssueId(long lIssueId, long lCreateCommentDate)
        {
            StringBuilder sbdSQL = new StringBuilder("SELECT Top 1 ");
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.CommentId);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.IssueId);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.Comment);
            sbdSQL.AppendFormat("{0}.{1} AS {1},", GetTableName(), CommentAccess.CreatedBy);
            sbdSQL.AppendFormat("{0}.{1} AS {1} ", GetTableName(), CommentAccess.CreatedDate);
            sbdSQL.AppendFormat(" FROM {0} ", GetTableName());
            // {0} is the issue id, {1} the cutoff date and {2} the CreatedDate column name, used
            // twice for the filter and the ordering.
            sbdSQL.AppendFormat(" WHERE IssueId={0} AND {2}<={1} Order by {2} DESC", lIssueId, lCreateCommentDate, CommentAccess.CreatedDate);

            SqlStatement sqlResult = new SqlStatement(sbdSQL);
            DataResultTable dtRetTable = m_objDbProvider.SelectTable(sqlResult);

            // TOP 1 gives zero or one row, so a null table or an empty result both end in null.
            if (dtRetTable != null && dtRetTable.GetRows().Count == 1)
            {
                return dtRetTable.GetRow(0);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// CommentId is not supplied; the new id is whatever AddReturnId reports for the inserted
        /// row.
        /// </summary>
        public long Insert(long lIssueId, string strCreatedBy, long lCreatedDate,string strComment)
        {	
            AddStatement sqlAdd = new AddStatement();

            sqlAdd.SetTableName(GetTableName());
            sqlAdd.AddDbParameter(new DbParameter(CommentAccess.IssueId,lIssueId));
            sqlAdd.AddDbParameter(new DbParameter(CommentAccess.CreatedBy, Dynamsoft.ITA.Framework.DBTYPE.NVarChar, 256, strCreatedBy));
            sqlAdd.AddDbParameter(new DbParameter(CommentAccess.CreatedDate,lCreatedDate));
            sqlAdd.AddDbParameter(new DbParameter(CommentAccess.Comment, Dynamsoft.ITA.Framework.DBTYPE.NText, 0,strComment));

            return m_objDbProvider.AddReturnId(sqlAdd);
        }

        public void Update(long lCommentId, string strComment)
        {
            UpdateStatement sqlUpdate = new UpdateStatement();
            sqlUpdate.SetTableName(GetTableName());
            // Only the Comment column changes; the creator and created date of the row stay as
            // they were.
            sqlUpdate.SetCondition("\"CommentId\"="+lCommentId);
            sqlUpdate.AddDbParameter(new DbParameter(CommentAccess.Comment, strComment));
            m_objDbProvider.Update(sqlUpdate);
        }

        /// <summary>
        /// Renames the creator on every comment whose CreatedBy equals the old name. Both names go
        /// in as NVarChar(256) parameters rather than as SQL text.
        /// </summary>
        public void UpdateUserNameInComment(string strOldCreatorName, string strNewCreatorName)
        {
            SqlStatement sqlUpdate = new SqlStatement("UPDATE "+GetTableName()+" SET "+CreatedBy+"=@newname WHERE "+CreatedBy+"=@oldname");
            sqlUpdate.AddDbParameter(new DbParameter("newname", DBTYPE.NVarChar, 256, strNewCreatorName));
            sqlUpdate.AddDbParameter(new DbParameter("oldname", DBTYPE.NVarChar, 256, strOldCreatorName));
            m_objDbProvider.Run(sqlUpdate);
        }

        /// <summary>
        /// Every statement in this class targets this one table.
        /// </summary>
        private static string GetTableName()
        {
            return "ITA_Issue_Comment";
        }
    } //end of CommentAccess
} //end of namespace
