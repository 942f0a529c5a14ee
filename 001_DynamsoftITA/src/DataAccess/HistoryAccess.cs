/*
 * Reads and writes the revision rows of issue history through the DbProvider given to the
 * constructor, which every method uses to run its SQL. Add creates a revision by copying chosen
 * columns of the live issue row from the issue table in one batch, and returns the identity that
 * the batch selects at its end. Lookups find a row by issue id and revision number: revision 1 is
 * read as the creation record, and revisions above 1 are read as edits. Single-row lookups return
 * null, or -1 for numbers, when nothing matches. Other methods delete all revisions of an issue,
 * rename user or group names in given columns, rewrite the issue type id and sort field ids by
 * field name.
 */
using System;
using System.Data;
using System.Text;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// Summary description for HistoryAccess.
    /// </summary>
    public class HistoryAccess
    {
        //
        // Our DataBase
        //
        // DbProvider - our DataBase wrapper
        //
        private DbProvider m_objDbProvider = null;

        /// <summary>
        /// Public column names that callers use to read history rows by name; the queries in this
        /// class spell their column names inline and do not read these fields.
        /// </summary>
        static public string IssueId = "IssueId";
        static public string Title = "Title";
        static public string State = "State";
        static public string AssignedTo = "AssignedTo";
        static public string Description = "Description";
        static public string CreatedBy = "CreatedBy";
        static public string CreatedDate = "CreatedDate";
        static public string ChangedBy = "ChangedBy";
        static public string ChangedDate = "ChangedDate";
        static public string Priority = "Priority";
        static public string Rev = "Rev";
        static public string ChangedFields = "ChangedFields";

        /// <summary>
        /// Column names of the change and creation detail tables built from history rows.
        /// </summary>
        static public string ChangedField = "ChangedField";
        static public string OldValue = "OldValue";
        static public string NewValue = "NewValue";
        static public string CreatedField = "CreatedField";
        static public string CreateNewValue = "CreateNewValue";

        /// <summary>
        /// Used by DeleteByIssueId and Add; the other queries in this class write the table name as
        /// literal text, so a rename has to change both.
        /// </summary>
        static public string GetTableName()
        {
            return "ITA_Issue_History";
        }

        /// <summary>
        /// The provider is stored without a check; a null provider only fails when a method first
        /// uses it.
        /// </summary>
        public HistoryAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }

        ///<summary>
        /// delete history based on issue id
        ///</summary>
        /// 
        public void DeleteByIssueId(long lIssueId)
        {
            DeleteStatement objDeleteStatement = new DeleteStatement();
            objDeleteStatement.SetTableName(GetTableName());
            // The condition is built from the numeric id, so issue 42 gives "IssueId=42". It
            // matches every revision of the issue, not just the latest.
            objDeleteStatement.SetCondition("IssueId=" + lIssueId);
            m_objDbProvider.Delete(objDeleteStatement);
        }


        ///<summary>
        /// Update related user or group name in issue
        ///</summary>
        /// 
        public void UpdateUserOrGroupNameInHistory(string strOldName, string strNewName, string[] arrColumnName)
        {
            SqlStatement objSqlStatement = null;

            // A null or empty column array does nothing. Each column gets its own UPDATE, so two
            // columns mean two statements. The old and new names go as NVarChar(256) parameters,
            // and only the column name is placed in the SQL text.
            if (null != arrColumnName && 0 != arrColumnName.Length)
            {
                for (int i = 0; i < arrColumnName.Length; i++)
                {
                    string strColumnName = arrColumnName[i];
                    // With column AssignedTo this gives "UPDATE ITA_Issue_History SET
                    // AssignedTo=@newname WHERE AssignedTo=@oldname", so only rows holding exactly
                    // the old name are changed.
                    objSqlStatement = new SqlStatement("UPDATE ITA_Issue_History SET " + strColumnName + "=@newname WHERE " + strColumnName + "=@oldname");
                    objSqlStatement.AddDbParameter(new DbParameter("oldname", DBTYPE.NVarChar, 256, strOldName));
                    objSqlStatement.AddDbParameter(new DbParameter("newname", DBTYPE.NVarChar, 256, strNewName));
                    m_objDbProvider.Run(objSqlStatement);
                }
            }
        }

        ///<summary>
        /// Updates the issuetypeid in history table
        ///</summary>
        /// 
        public void UpdateIssueType(long lIssueId, int iIssueTypeId)
        {
            SqlStatement objSqlStatement = null;
            // Sets the type id on every revision row of the issue, not only the newest one.
            objSqlStatement = new SqlStatement("UPDATE ITA_Issue_History SET IssueTypeId=" + iIssueTypeId + " WHERE IssueId=" + lIssueId);
            m_objDbProvider.Run(objSqlStatement);
        }

        ///<summary>
        /// Get information of user who doing the editing and when.
        ///</summary>
        /// 
        public DataResultTable GetEditInfoByIssueId(long lIssueId)
        {
            // Rev > 1 leaves out the creation revision, so only edits are listed, newest first. An
            // issue that was never edited gives a table with no rows.
            string strSql = "SELECT ChangedBy, ChangedDate, Rev FROM ITA_Issue_History WHERE Rev > 1 AND IssueId = " + lIssueId + " ORDER BY Rev DESC";

            SqlStatement objSqlStatement = new SqlStatement(strSql);
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        ///<summary>
        /// Get the first revison of the issue
        ///</summary>
        /// 
        public DataResultRow GetCreateDetailByIssueId(long lIssueId)
        {
            // Revision 1 is read as the record made when the issue was created. The result is null
            // if that row is missing.
            return GetHistoryDetailByIssueId(lIssueId, 1);
        }

        ///<summary>
        /// Get info of revison lRev of issue lIssueId
        ///</summary>
        /// 
        public DataResultRow GetHistoryDetailByIssueId(long lIssueId, long lRev)
        {
            string sql = "SELECT * FROM ITA_Issue_History WHERE IssueId="
                        + lIssueId + " AND Rev=" + lRev;
            SqlStatement objSqlStatement = new SqlStatement(sql);

            // SELECT * returns every history column. If more than one row matched the id and
            // revision, only the first would be returned.
            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);
            if (objDataTable != null && objDataTable.GetRows().Count > 0)
            {
                return objDataTable.GetRow(0);
            }
            
            return null;
        }

        ///<summary>
        /// Get issue column values based on IssueId and Rev
        ///</summary>
        ///
        public DataResultRow GetHistoryInfoByIssueId(long lIssueId, long lRev)
        {
            // Only these ten columns come back, so the returned row has no Rev, IssueTypeId or
            // other history columns.
            string sql = "SELECT IssueId,Title,State,AssignedTo,Description,CreatedBy,CreatedDate,ChangedBy,ChangedDate,Priority FROM ITA_Issue_History WHERE IssueId="
                        + lIssueId + " AND Rev=" + lRev;
            SqlStatement objSqlStatement = new SqlStatement(sql);

            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);
            if (objDataTable != null && objDataTable.GetRows().Count > 0)
            {
                return objDataTable.GetRow(0);
            }

            return null;
        }

        ///<summary>
        /// Get issue type id in issue history table
        ///</summary>
        /// 
        public int GetIssueTypeIdInHistory(long lIssueId, long lRev)
        {
            SqlStatement objSqlStatement = new SqlStatement(
                                                @"SELECT IssueTypeId
                                                  FROM ITA_Issue_History Where IssueId = " + lIssueId
                                                  +" AND Rev="+lRev);
            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);
            // -1 is returned when the revision is not found, so callers must treat it as "no row"
            // and not as a type id.
            if (objDataTable != null && objDataTable.GetRows().Count != 0)
            {
                DataResultRow objDataRow = objDataTable.GetRow(0);
                return objDataRow.GetInt32("IssueTypeId");
            }
            return -1;
        }

        ///<summary>
        /// select issue history table based on issue id
        ///</summary>
        /// 
        public DataResultRow SelectLatestByIssueId(long lIssueId)
        {
            // TOP 1 together with ORDER BY Rev DESC picks the row with the highest revision
            // number. TOP is SQL Server syntax.
            SqlStatement objSqlStatement = new SqlStatement(
                @"SELECT TOP 1 * FROM ITA_Issue_History Where IssueId = " + lIssueId
                + " ORDER BY Rev DESC");

            DataResultTable objDataTable = m_objDbProvider.SelectTable(objSqlStatement);

            if (objDataTable != null && objDataTable.GetRows().Count != 0)
            {
                return objDataTable.GetRow(0);
            }
            return null;
        }

        ///<summary>
        /// add an issue
        ///</summary>
        /// 
        public long Add(long lIssueId,
                        StringArray aryIssueColumnNamesToBeCopy,
                        string strOriginalStatus,
                        bool isStateChange,
                        string strChangedFields)
        {
            StringBuilder sbIssueColumn = new StringBuilder("");
            bool bFirst = true;
            // Joins the column names with commas, so {Title, State} gives "Title,State". The array
            // must hold at least one name, or the INSERT text has an empty column list.
            foreach (string strIssueColumn in aryIssueColumnNamesToBeCopy)
            {
                if (bFirst)
                {
                    bFirst = false;
                }
                else
                {
                    sbIssueColumn.Append(",");
                }
                sbIssueColumn.Append(strIssueColumn);
            }

            //The command text format is as :
            //
            //INSERT INTO [ITA_Issue_History]
            //(Title, Description, State, AssignedTo, Associated, CreatedBy, CreatedDate, ChangedBy, ChangedDate, AssociationDescription, DueDate, Type,  ActualResult, ExpectedResult, Priority, Severity, TestID, TestRun, TestResult, Attachments, MergeData, IssueTypeId, OriginalStatus, IsStateChange, ChangedFields )
            //SELECT Title, Description, State, AssignedTo, Associated, CreatedBy, CreatedDate, ChangedBy, ChangedDate, AssociationDescription, DueDate, Type,  ActualResult, ExpectedResult, Priority, Severity, TestID, TestRun, TestResult, Attachments, MergeData, IssueTypeId, @OriginalStatus, @IsStateChange, @ChangedFields
            //FROM ITA_Issue where IssueId = lIssueId
            //Select @@Identity As HistoryId
            string strCommandText = String.Format("INSERT INTO {0} ({1}, OriginalStatus, IsStateChange, ChangedFields) SELECT {1}, @OriginalStatus, @IsStateChange, @ChangedFields FROM {2} Where IssueId={3};Select @@Identity AS HistoryId",
                                                GetTableName(),
                                                sbIssueColumn.ToString(),
                                                IssueAccess.GetTableName(),
                                                lIssueId);

            SqlStatement objSqlStatement = new SqlStatement(strCommandText);

            //Specially for bit value, the value is translate to 0 or 1 by ADO.NET.
            objSqlStatement.AddDbParameter(new DbParameter("OriginalStatus", DBTYPE.NVarChar, 256, strOriginalStatus));
            // The three values that are not copied from the issue go in as parameters. The
            // trailing "Select @@Identity" lets SelectTable return the new row's id.
            objSqlStatement.AddDbParameter(new DbParameter("IsStateChange", DBTYPE.Boolean, 1, isStateChange));
            objSqlStatement.AddDbParameter(new DbParameter("ChangedFields", DBTYPE.NText, 0, strChangedFields));

            // Stays -1 unless the batch gives back exactly one row.
            long lNewId = -1;
            DataResultTable dataTable = m_objDbProvider.SelectTable(objSqlStatement);
            if (dataTable != null && dataTable.GetRows().Count == 1)
            {
                DataResultRow dataRow = dataTable.GetRow(0);

                // The identity value is read as a long.
                lNewId = dataRow.GetInt64("HistoryId");
            }

            return lNewId;
        }

        ///<summary>
        /// Sort fields by field name
        ///</summary>
        /// 
        public DataResultTable SortFieldsByFieldName(string strFieldIds)
        {
            // A null or empty string gives null, as does a string in which no piece parses as a
            // long.
            if ((null == strFieldIds) || ("" == strFieldIds))
            {
                return null;
            }

            StringBuilder sbFieldIds = new StringBuilder();
            // Each piece is trimmed and parsed, and pieces that are not numbers are dropped. For
            // example, " 5, x,12" becomes "5,12", so only numbers reach the IN list. Duplicate ids
            // are kept.
            foreach (string strFieldId in strFieldIds.Split(','))
            {
                long lFieldId;
                if (long.TryParse(strFieldId.Trim(), out lFieldId))
                {
                    if (sbFieldIds.Length > 0)
                    {
                        sbFieldIds.Append(",");
                    }
                    sbFieldIds.Append(lFieldId);
                }
            }

            if (sbFieldIds.Length == 0)
            {
                return null;
            }

            // Builds "SELECT <FieldId> FROM ITA_Field WHERE <FieldId> in (5,12) ORDER BY <Name>",
            // using the column names from FieldAccess. The result is the ids put in alphabetical
            // order of field name, and ids with no matching field are left out.
            StringBuilder sbCommandText = new StringBuilder("SELECT ");

            sbCommandText.AppendFormat("{0}", FieldAccess.FieldId);
            sbCommandText.Append(" FROM ITA_Field");
            sbCommandText.AppendFormat(" WHERE {0} in ({1})", FieldAccess.FieldId, sbFieldIds.ToString());
            sbCommandText.AppendFormat(" ORDER BY {0}", FieldAccess.Name);

            SqlStatement objSqlStatement = new SqlStatement(sbCommandText.ToString());
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
    }
}
