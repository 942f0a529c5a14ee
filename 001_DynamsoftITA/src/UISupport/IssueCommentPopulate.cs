/*
 * Loads the comments of one issue and rewrites each row's CreatedDate in place before the table is
 * returned. The DateTime value is treated as UTC, converted to local time, and formatted as a
 * string through DateTimeHelper.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// IssueCommentPopulate is a class to populate the comments of an issue.
    /// </summary>
    public class IssueCommentPopulate
    {
        private long m_lIssueId;
        private DbProvider m_objDbProvider;

        public IssueCommentPopulate(long lIssueId, DbProvider objDbProvider)
        {
            m_lIssueId = lIssueId;
            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// The function to get the ds of data result table.
        /// </summary>
        /// <returns>return the ds of data result table</returns>
        public DataResultTable GetComments()
        {
            IssueComments objIssueComments = new IssueComments(m_lIssueId ,m_objDbProvider);
            DataResultTable objResultDataTable = objIssueComments.GetCommentsByIssueId();

            DateTimeHelper dateTimeHelper = new DateTimeHelper();
            foreach (DataResultRow objRow in objResultDataTable.GetRows())
            {
                object objCreatedDate = objRow.GetValue("CreatedDate");
                string strLocalDateTime = null;
                // A null date, or one whose cast or conversion throws, becomes an empty string.
                // Every row therefore ends with a string in CreatedDate, never a DateTime.
                if (objCreatedDate == null)
                {
                    strLocalDateTime = "";
                }
                else
                {
                    try
                    {
                        DateTime objUtcDateTime = (DateTime)objCreatedDate;
                        DateTime objLocalDateTime = dateTimeHelper.ToLocalDateTime(objUtcDateTime);
                        strLocalDateTime = dateTimeHelper.ToDateTimeString(objLocalDateTime);
                    }
                    catch (Exception)
                    {
                        strLocalDateTime = "";
                    }
                }
                // Changes the column's value from a date to text, so callers must read CreatedDate
                // as a string.
                objRow.SetValue("CreatedDate", strLocalDateTime);
            }
            
            return objResultDataTable;
        }
    }
}
