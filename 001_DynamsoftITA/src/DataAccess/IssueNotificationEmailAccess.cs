/*
 * Reads and writes rows of ITA_Issue_NotificationEmail, each linking a notification and an issue
 * to an old and a new issue revision, a failure count and a sent flag. Every select goes through
 * GetSelectStatement, which fixes the column list and appends the caller's filter text. Writes are
 * built as AddStatement, UpdateStatement or DeleteStatement objects on the same table and passed
 * to the DbProvider given to the constructor. Rows inserted with isAlreadySent false are what
 * SelectAllToBeSent returns until UpdateState sets the flag.
 */
using System;
using System.Text;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    public class IssueNotificationEmailAccess
    {
        /// <summary>
        /// Each string is both a table column and, through the AS aliases in GetSelectStatement,
        /// the name of the matching result column, so results can be read by these same fields.
        /// </summary>
        public static string NotificationEmailId = "NotificationEmailId";
        public static string NotificationId = "NotificationId";
        public static string IssueId = "IssueId";
        public static string OldIssueRev = "OldIssueRev";
        public static string NewIssueRev = "NewIssueRev";
        public static string FailTimes = "FailTimes";
        public static string State = "State";

        /// <summary>
        /// Set only in the constructor and used by every query and write; it is not checked for
        /// null, so a null provider fails at the first call.
        /// </summary>
        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return this.m_objDbProvider;
        }

        /// <summary>
        /// Qualifies each column with the table name and aliases it to its own name, then appends
        /// FROM and the filter after one space, so the filter may be a WHERE clause, a join or
        /// empty. For ' Where State=0' the text ends 'State AS State  FROM
        /// ITA_Issue_NotificationEmail  Where State=0'.
        /// </summary>
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder sbColumns = new StringBuilder("SELECT ");
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueNotificationEmailAccess.NotificationEmailId);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), NotificationId);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueId);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), OldIssueRev);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), NewIssueRev);
            sbColumns.AppendFormat("{0}.{1} AS {1},", GetTableName(), FailTimes);
            sbColumns.AppendFormat("{0}.{1} AS {1} ", GetTableName(), State);
            sbColumns.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement objSqlStatement = new SqlStatement(sbColumns); return objSqlStatement;
        }

        public IssueNotificationEmailAccess(DbProvider objDbProvider)
        {
            this.m_objDbProvider = objDbProvider;
        }

        private static string GetTableName()
        {
            return "ITA_Issue_NotificationEmail";
        }

        public DataResultTable SelectByNotificationEmailId(long lNotificationEmailId)
        {
            // The id is pasted in as decimal text, so 42 gives ' Where NotificationEmailId = 42'.
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where NotificationEmailId = " + lNotificationEmailId);
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByNotificationId(int iNotificationId)
        {
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where NotificationId = " + iNotificationId);
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectByIssueId(long lIssueId)
        {
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where IssueId = " + lIssueId);
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectAllToBeSent()
        {
            // State is written from isAlreadySent as a Boolean by Insert and UpdateState, so
            // State=0 picks rows whose flag is false.
            SqlStatement objSqlStatement = this.GetSelectStatement(" Where State=0");
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// NotificationEmailId is not passed; the id that AddReturnId reports for the new row is
        /// returned unchanged.
        /// </summary>
        public long Insert(int iNotificationId, long lIssueId, long lOldIssueRev, long lNewIssueRev, int iFailTimes, bool isAlreadySent)
        {
            AddStatement objAddStatement = new AddStatement();
            objAddStatement.SetTableName(GetTableName());

            objAddStatement.AddDbParameter(new DbParameter(NotificationId, iNotificationId));
            objAddStatement.AddDbParameter(new DbParameter(IssueId, lIssueId));
            objAddStatement.AddDbParameter(new DbParameter(OldIssueRev, lOldIssueRev));
            objAddStatement.AddDbParameter(new DbParameter(NewIssueRev, lNewIssueRev));
            objAddStatement.AddDbParameter(new DbParameter(FailTimes, iFailTimes));
            // The flag gets an explicit Boolean type and size 1, while the other values use the
            // DbParameter overload chosen by their C# type.
            objAddStatement.AddDbParameter(new DbParameter(State, DBTYPE.Boolean, 1, isAlreadySent));

            long lNotificationEmailId = this.m_objDbProvider.AddReturnId(objAddStatement);

            return lNotificationEmailId;
        }

        /// <summary>
        /// Replaces FailTimes with the given value rather than adding to the stored count.
        /// </summary>
        public void UpdateFailTimes(long lNotificationEmailId, int iFailTimes)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(" NotificationEmailId = " + lNotificationEmailId.ToString());
            objUpdateStatement.AddDbParameter(new DbParameter(FailTimes, iFailTimes));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Changes only State; UpdateState(id, true) takes the row out of SelectAllToBeSent
        /// results.
        /// </summary>
        public void UpdateState(long lNotificationEmailId, bool iIsAlreadySent)
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());
            objUpdateStatement.SetCondition(" NotificationEmailId = " + lNotificationEmailId.ToString());
            objUpdateStatement.AddDbParameter(new DbParameter(State, DBTYPE.Boolean, 1, iIsAlreadySent));
            this.m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary> Do a physical delete. </summary>
        public void DeleteByNotificationEmailId(long lNotificationEmailId)
        {
            // The condition is a bare comparison without WHERE, as in every SetCondition call
            // here, e.g. ' NotificationEmailId = 7'.
            DeleteStatement objSqlStatement = new DeleteStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.SetCondition(" NotificationEmailId = " + lNotificationEmailId.ToString());
            this.m_objDbProvider.Delete(objSqlStatement);
        }

        /// <summary> Do a physical delete. </summary>
        public void DeleteByIssueId(long lIssueId)
        {
            // Removes every row for the issue, whatever its notification or state.
            DeleteStatement objSqlStatement = new DeleteStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.SetCondition(" IssueId = " + lIssueId.ToString());
            this.m_objDbProvider.Delete(objSqlStatement);
        }

        /// <summary> Do a physical delete. </summary>
        public void DeleteByNotificationId(int iNotificationId)
        {
            // Removes every row for the notification, across all issues.
            DeleteStatement objSqlStatement = new DeleteStatement();
            objSqlStatement.SetTableName(GetTableName());
            objSqlStatement.SetCondition(" NotificationId = " + iNotificationId.ToString());
            this.m_objDbProvider.Delete(objSqlStatement);
        }
    }
}
