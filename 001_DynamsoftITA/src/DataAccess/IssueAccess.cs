/*
 * Queries and changes rows of the issue table through a DbProvider that the constructor asserts is
 * not null. Lookups by issue id return null when nothing matches, or -1 and 0 for numeric results.
 * Neighbour lookups find the previous or next issue of the same issue type in id order. Inserts
 * and updates take statements that callers have already built. Deleting by issue type first clears
 * rows in watch, notification email, link, comment, attachment and history tables, and only then
 * removes the issues.
 */
using System;
using System.Data;
using System.Text;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// Summary description for IssueAccess.
    /// </summary>
    public class IssueAccess
    {
        //
        // Our DataBase
        //
        // DbProvider - our DataBase wrapper
        //
        private DbProvider m_objDbProvider = null;

        /// <summary>
        /// Public column names for callers to read issue rows; the queries here spell their column
        /// names inline and do not read these fields.
        /// </summary>
        public static string IssueId = "IssueId";
        public static string Title = "Title";
        public static string Rev = "Rev";
        public static string IssueTypeId = "IssueTypeId";

        /// <summary>
        /// Public and static, so HistoryAccess.Add can name this table as the source of the columns
        /// it copies.
        /// </summary>
        public static string GetTableName()
        {
            return "ITA_Issue";
        }

        public IssueAccess(DbProvider objDbProvider)
        {
            // The provider is checked before it is stored, because every method below runs its SQL
            // through it.
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

            m_objDbProvider = objDbProvider;
        }

        ///<summary>
        /// check if an issue exist
        ///</summary>
        public bool IsIssueExist(long lIssueId)
        {
            SqlStatement objSqlStatement = new SqlStatement(
                                                @"SELECT IssueId
                                                  FROM ITA_Issue 
                                                  Where IssueId = " + lIssueId);
            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);
            // The method only checks whether any row comes back. A null table from SelectTable
            // also gives false.
            if ((objDataTable != null) && (objDataTable.GetRows().Count > 0))
            {
                return true;
            }
            return false;
        }

        ///<summary>
        /// Get Issue Type Id In Issue table
        ///</summary>
        public int GetIssueTypeIdInIssue(long lIssueId)
        {
            SqlStatement objSqlStatement = new SqlStatement(
                                                @"SELECT IssueTypeId
                                                  FROM ITA_Issue 
                                                  Where IssueId = " + lIssueId);
            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);
            // -1 means the issue was not found. It is not a real type id.
            if (objDataTable != null && objDataTable.GetRows().Count != 0)
            {
                DataResultRow objDataRow = objDataTable.GetRow(0);
                return objDataRow.GetInt32("IssueTypeId");
            }
            return -1;
        }

        ///<summary>
        /// select all field based on issue id
        ///</summary>
        /// 
        public DataResultRow SelectAllFieldsByIssueId(long lIssueId)
        {
            // Returns the whole issue row with all of its columns, or null when there is no issue
            // with that id.
            SqlStatement objSqlStatement = new SqlStatement(
             @"SELECT * FROM ITA_Issue Where IssueId=" + lIssueId);

            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);

            if (objDataTable != null && objDataTable.GetRows().Count != 0)
            {
                return objDataTable.GetRow(0);
            }
            return null;
        }

        ///<summary>
        /// Get the title by issue id
        ///</summary>
        /// 
        public string GetTitleByIssueId(long lIssueId)
        {
            SqlStatement objSqlStatement = new SqlStatement(
                @"SELECT Title FROM ITA_Issue Where IssueId=" + lIssueId);

            DataResultTable dataTable = m_objDbProvider.SelectTable(objSqlStatement);

            // Returns null when the issue is missing. Otherwise it returns whatever GetString
            // gives for the Title column.
            if (dataTable != null && dataTable.GetRows().Count != 0)
            {
                DataResultRow row = dataTable.GetRow(0);
                return row.GetString("Title");
            }
            return null;
        }

        ///<summary>
        /// Get the ChangedBy by issue id
        ///</summary>
        /// 
        public string GetChangedByByIssueId(long lIssueId)
        {
            SqlStatement objSqlStatement = new SqlStatement(
                @"SELECT ChangedBy FROM ITA_Issue Where IssueId=" + lIssueId);

            DataResultTable dataTable = m_objDbProvider.SelectTable(objSqlStatement);

            // Same pattern as GetTitleByIssueId, but for the ChangedBy column.
            if (dataTable != null && dataTable.GetRows().Count != 0)
            {
                DataResultRow row = dataTable.GetRow(0);
                return row.GetString("ChangedBy");
            }
            return null;
        }

        ///<summary>
        /// select the columns based on issue id
        ///</summary>
        /// 
        public DataResultRow SelectByIssueId(StringArray aryColumnNames, long lIssueId)
        {
            bool bFirst = true;

            StringBuilder sbColumnName = new StringBuilder("SELECT ");

            // Joins the requested columns with commas. For example, ["Title","State"] and id 7
            // give "SELECT Title,State FROM ITA_Issue Where IssueId=7". At least one column name
            // is needed for the SQL to have a select list.
            foreach (string strColumnName in aryColumnNames)
            {
                if (bFirst)
                {
                    bFirst = false;
                }
                else
                {
                    sbColumnName.Append(",");
                }
                sbColumnName.Append(strColumnName);
            }

            sbColumnName.AppendFormat(@" FROM ITA_Issue Where IssueId={0}", lIssueId);

            SqlStatement objSqlStatement = new SqlStatement(sbColumnName.ToString());

            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);

            if (objDataTable != null && objDataTable.GetRows().Count != 0)
            {
                return objDataTable.GetRow(0);
            }
            return null;
        }

        ///<summary>
        /// select the previous issue based on issue id
        ///</summary>
        ///
        public DataRow GetPreviousByIssueId(long lIssueId)
        {
            // Self-join: a is the given issue, and b runs over the issues of the same type with a
            // lower id. TOP 1 with a descending order picks the closest lower id. If a type holds
            // ids 3, 8 and 15, id 15 gives 8 and id 3 gives null. An id that is not in the table
            // also gives null, because a has no row.
            SqlStatement objSqlStatement = new SqlStatement(
                                                @"SELECT top 1 b.* 
                                                    FROM ITA_Issue a, ITA_Issue b 
                                                    Where a.IssueId = " + lIssueId
                                                    + " and a.IssueTypeId=b.IssueTypeId and b.IssueId< " + lIssueId
                                                    + " order by b.IssueId desc");

            // Uses GetTable and returns an ADO.NET DataRow, where the other lookups return a
            // DataResultRow.
            DataTable dataTable = m_objDbProvider.GetTable(objSqlStatement);

            if (dataTable != null && dataTable.Rows.Count != 0)
            {
                return dataTable.Rows[0];
            }
            return null;
        }

        ///<summary>
        /// select the next issue based on issue id
        ///</summary>
        /// 
        public DataRow GetNextByIssueId(long lIssueId)
        {
            // Mirror of GetPreviousByIssueId, using a higher id and ascending order. With ids 3, 8
            // and 15 of one type, id 8 gives 15 and id 15 gives null.
            SqlStatement objSqlStatement = new SqlStatement(
                @"SELECT top 1 b.* 
                    FROM ITA_Issue a, ITA_Issue b 
                    Where a.IssueId = " + lIssueId
                    + " and a.IssueTypeId=b.IssueTypeId and b.IssueId> " + lIssueId
                    + " order by b.IssueId ASC");

            DataTable dataTable = m_objDbProvider.GetTable(objSqlStatement);

            if (dataTable != null && dataTable.Rows.Count != 0)
            {
                return dataTable.Rows[0];
            }
            return null;
        }

        public long GetMaxIssueId()
        {
            // The MAX aggregate gives at most one row, and its value is read as a long under the
            // alias IssueId. The method returns 0 only when no table or no row comes back.
            SqlStatement objSqlStatement = new SqlStatement(
                @"SELECT MAX(IssueId) AS IssueId FROM ITA_Issue ORDER BY IssueId DESC");

            DataResultTable dataTable = m_objDbProvider.SelectTable(objSqlStatement);

            if (dataTable != null && dataTable.GetRows().Count != 0)
            {
                DataResultRow row = dataTable.GetRow(0);
                return row.GetInt64("IssueId");
            }
            return 0;
        }


        /// <summary>
        /// Returns every issue of the type, or whatever SelectTable yields when no issue matches.
        /// No null check is made here.
        /// </summary>
        public DataResultTable GetTableByIssueTypeId(int iIssueTypeId)
        {
            SqlStatement objSqlStatement = new SqlStatement(
                "SELECT * FROM ITA_Issue Where IssueTypeId = " + iIssueTypeId);

            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);

            return objDataTable;
        }

        ///<summary>
        /// add an issue
        ///</summary>
        /// 
        public long Add(AddStatement objAddStatement)
        {
            // The new issue id comes from the provider's AddReturnId; the caller builds the
            // AddStatement with the table and values.
            long lIssueId = m_objDbProvider.AddReturnId(objAddStatement);
            return lIssueId;
        }

        ///<summary>
        /// update an issue
        ///</summary>
        /// 
        public void Update(UpdateStatement objUpdateStatement)
        {
            m_objDbProvider.Update(objUpdateStatement);
        }

        ///<summary>
        /// update an issue to different Issue Type
        ///</summary>
        /// 
        public void UpdateIssueTypeId(long lIssueId, int iIssueTypeId)
        {
            // Changes only the issue row. The type on its history rows is changed by
            // HistoryAccess.UpdateIssueType, not here.
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName("ITA_Issue");
            objUpdateStatement.SetCondition("IssueId = " + lIssueId.ToString());
            // The column name is taken from StringHelper.GetFieldColumnById and not from the
            // IssueTypeId field above.
            objUpdateStatement.AddDbParameter(new DbParameter(StringHelper.GetFieldColumnById(3), iIssueTypeId));
            m_objDbProvider.Update(objUpdateStatement);
        }

        ///<summary>
        /// Update related user or group name in issue
        ///</summary>
        /// 
        public void UpdateUserOrGroupName(string strOldName, string strNewName, string[] arrColumnName)
        {
            SqlStatement objSqlStatement = null;
            // Same pattern as HistoryAccess.UpdateUserOrGroupNameInHistory: one parameterised
            // UPDATE per column, and nothing happens for a null or empty array.
            if (null != arrColumnName && 0 != arrColumnName.Length)
            {
                for (int i = 0; i < arrColumnName.Length; i++)
                {
                    string strColumnName = arrColumnName[i];
                    objSqlStatement = new SqlStatement("UPDATE ITA_Issue set " + strColumnName + "=@newname where " + strColumnName + "=@oldname");
                    objSqlStatement.AddDbParameter(new DbParameter("oldname", DBTYPE.NVarChar, 256, strOldName));
                    objSqlStatement.AddDbParameter(new DbParameter("newname", DBTYPE.NVarChar, 256, strNewName));
                    m_objDbProvider.Run(objSqlStatement);
                }
            }
        }

        ///<summary>
        /// delete an issue
        ///</summary>
        /// 
        public void DeleteByIssueId(long lIssueId)
        {
            // Removes only the ITA_Issue row. Rows for the issue in history or in other tables are
            // not touched by this method.
            DeleteStatement objDeleteStatement = new DeleteStatement();
            objDeleteStatement.SetTableName("ITA_Issue");
            objDeleteStatement.SetCondition("IssueId = " + lIssueId.ToString());
            m_objDbProvider.Delete(objDeleteStatement);

        }

        ///<summary>
        /// delete an issue by issue type id
        ///</summary>
        /// 
        public void DeleteByIssueTypeId(int iIssueTypeId)
        {
            SqlStatement objSqlStatement = null;

            // Each child delete finds its rows through a subquery on ITA_Issue. So all of them
            // must run before the issues themselves are deleted at the end, or the subquery would
            // match nothing and leave child rows behind.
            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_Watch WHERE ITA_Issue_Watch.IssueId"
                            + " IN(SELECT IssueId FROM ITA_Issue WHERE IssueTypeId=" + iIssueTypeId + ")");
            m_objDbProvider.Run(objSqlStatement);

            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_NotificationEmail WHERE ITA_Issue_NotificationEmail.IssueId"
                            + " IN(SELECT IssueId FROM ITA_Issue WHERE IssueTypeId=" + iIssueTypeId + ")");
            m_objDbProvider.Run(objSqlStatement);

            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_Link WHERE ITA_Issue_Link.IssueId"
                            + " IN(SELECT IssueId FROM ITA_Issue WHERE IssueTypeId=" + iIssueTypeId + ")");
            m_objDbProvider.Run(objSqlStatement);

            // Links are removed in both directions: first where the issue is IssueId, then where
            // it is LinkingIssueId.
            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_Link WHERE ITA_Issue_Link.LinkingIssueId"
                            + " IN(SELECT IssueId FROM ITA_Issue WHERE IssueTypeId=" + iIssueTypeId + ")");
            m_objDbProvider.Run(objSqlStatement);

            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_Comment WHERE ITA_Issue_Comment.IssueId"
                            + " IN(SELECT IssueId FROM ITA_Issue WHERE IssueTypeId=" + iIssueTypeId + ")");
            m_objDbProvider.Run(objSqlStatement);

            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_Attachment WHERE ITA_Issue_Attachment.IssueId"
                            + " IN(SELECT IssueId FROM ITA_Issue WHERE IssueTypeId=" + iIssueTypeId + ")");
            m_objDbProvider.Run(objSqlStatement);

            // History is filtered on its own IssueTypeId column and not through a subquery. Rows
            // are matched only if that column agrees with the issue's type.
            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue_History WHERE ITA_Issue_History.IssueTypeId=" + iIssueTypeId);
            m_objDbProvider.Run(objSqlStatement);

            objSqlStatement = new SqlStatement("DELETE FROM ITA_Issue WHERE ITA_Issue.IssueTypeId=" + iIssueTypeId);
            m_objDbProvider.Run(objSqlStatement);
        }
    }
}
