/*
 * Reads and writes rows of the issue-link table, where each row pairs an issue with a linked issue
 * and a description, through the DbProvider given to the constructor. Lookups build SQL text from
 * table-qualified columns aliased to their bare names, add a filter, and pass the statement to
 * SelectTable. Several lookups treat a link as undirected, matching the given issue id in either
 * IssueId or LinkingIssueId. Writes go through AddStatement, UpdateStatement and DeleteStatement
 * objects handed to the provider.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
    public class LinkAccess
    {
        /// <summary>
        /// Column names, also used as result aliases and as parameter names in the write
        /// statements.
        /// </summary>
        public static string LinkId = "LinkId";
        public static string IssueId = "IssueId";
        public static string LinkingIssueId = "LinkingIssueId";
        public static string Description = "Description";

        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

        public static string GetTableName()
        {
            return "ITA_Issue_Link";
        }

        /// <summary>
        /// Appends the caller's text after the table name, so " Where LinkId = 5" gives "... FROM
        /// ITA_Issue_Link  Where LinkId = 5"; the text must begin with a leading space or keyword
        /// spacing of its own.
        /// </summary>
        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder sbSelectFilter = new StringBuilder("SELECT ");
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), LinkId);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueId);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1},", GetTableName(), LinkingIssueId);
            sbSelectFilter.AppendFormat("{0}.{1} AS {1} ", GetTableName(), Description);

            sbSelectFilter.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            SqlStatement objSqlStatement = new SqlStatement(sbSelectFilter);

            return objSqlStatement;
        }

        public LinkAccess(DbProvider objDbProvider)
        {
            AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");

            m_objDbProvider = objDbProvider;
        }

        /// <summary>
        /// Returns each link touching the issue with the id and title of the issue on its other
        /// side. Because the filter sits in the INNER JOIN condition, links that do not involve the
        /// issue drop out. Example: for a stored link IssueId 7, LinkingIssueId 3, calling with 3
        /// joins issue 7 and calling with 7 joins issue 3.
        /// </summary>
        public DataResultTable GetLinkingIssuesInfoByIssueId(long lIssueId)
        {
            StringBuilder strSelect = new StringBuilder("SELECT ");
            strSelect.AppendFormat("{0}.{1} AS {1},", GetTableName(), LinkId);
            strSelect.AppendFormat("{0}.{1} AS {1},", GetTableName(), Description);
            strSelect.AppendFormat("{0}.{1} AS {1},", IssueAccess.GetTableName(), IssueAccess.IssueId);
            strSelect.AppendFormat("{0}.{1} AS {1}", IssueAccess.GetTableName(), IssueAccess.Title);


            strSelect.AppendFormat(" FROM {0}", GetTableName());
            strSelect.AppendFormat(" INNER JOIN {0} ", IssueAccess.GetTableName());
            strSelect.AppendFormat(" ON ({0}.{1}={2}.{3} AND {2}.{4}={5})",
                IssueAccess.GetTableName(), IssueAccess.IssueId, GetTableName(), IssueId, LinkingIssueId, lIssueId);

            strSelect.AppendFormat(" OR ({0}.{1}={2}.{3} AND {2}.{4}={5})",
                IssueAccess.GetTableName(), IssueAccess.IssueId, GetTableName(), LinkingIssueId, IssueId, lIssueId);

            strSelect.AppendFormat(" ORDER BY {0} ", IssueAccess.IssueId);

            SqlStatement objSqlStatement = new SqlStatement(strSelect);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// Matches the issue on either side of a link, so each link it takes part in is returned
        /// once.
        /// </summary>
        public DataResultTable SelectByIssueId(long lIssueId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where IssueId = " + lIssueId + " OR LinkingIssueId=" + lIssueId);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable SelectById(long lLinkId)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" Where LinkId = " + lLinkId);

            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// LinkId is not supplied here, and no duplicate check is made; IsExistLinkingIssue gives
        /// that test in both directions.
        /// </summary>
        public void Insert(long lIssueId, long lLinkIssueId, string strDescription)
        {
            AddStatement objAddStatement = new AddStatement();
            objAddStatement.SetTableName(GetTableName());
            objAddStatement.AddDbParameter(new DbParameter(IssueId, lIssueId));
            objAddStatement.AddDbParameter(new DbParameter(LinkingIssueId, lLinkIssueId));
            objAddStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));

            m_objDbProvider.Add(objAddStatement);
        }

        /// <summary>
        /// Moves the listed links onto another issue by rewriting their IssueId column; a null or
        /// empty list returns without touching the database.
        /// </summary>
        public void UpdateIssueId(long[] aryLinkId, long lIssueId)
        {
            if (aryLinkId == null || aryLinkId.Length == 0)
            {
                return;
            }

            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());

            // For ids {4, 9} the loop yields " LinkId in (4,9," and the Substring drops the
            // trailing comma; with no ids it would drop the opening parenthesis instead, which is
            // why the empty case returns early.
            string strCondition = " LinkId in (";
            foreach (long lLinkId in aryLinkId)
            {
                strCondition += (lLinkId.ToString() + ",");
            }
            strCondition = strCondition.Substring(0, strCondition.Length - 1);
            strCondition += ")";

            objUpdateStatement.SetCondition(strCondition);
            objUpdateStatement.AddDbParameter(new DbParameter(IssueId, lIssueId));

            m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// Matches only the IssueId column, so links where this issue appears as LinkingIssueId
        /// stay in place.
        /// </summary>
        public void Delete(long lIssueId)
        {
            DeleteStatement objDeleteStatement = new DeleteStatement();
            objDeleteStatement.SetTableName(GetTableName());
            objDeleteStatement.SetCondition(" IssueId = " + lIssueId);

            m_objDbProvider.Delete(objDeleteStatement);
        }

        public void Delete(long[] aryLinkId)
        {
            if (aryLinkId == null || aryLinkId.Length == 0)
            {
                return;
            }

            DeleteStatement objDeleteStatement = new DeleteStatement();
            objDeleteStatement.SetTableName(GetTableName());

            // Same list building as in UpdateIssueId, e.g. {4, 9} becomes " LinkId in (4,9)".
            string strCondition = " LinkId in (";
            foreach (long lLinkId in aryLinkId)
            {
                strCondition += (lLinkId.ToString() + ",");
            }
            strCondition = strCondition.Substring(0, strCondition.Length - 1);
            strCondition += ")";

            objDeleteStatement.SetCondition(strCondition);

            m_objDbProvider.Delete(objDeleteStatement);
        }

        /// <summary>
        /// Tests both directions: asking about (3, 7) also finds a stored row with IssueId 7 and
        /// LinkingIssueId 3. A null result or zero rows gives false.
        /// </summary>
        public bool IsExistLinkingIssue(long lIssueId, long lLinkingIssueId)
        {
            StringBuilder sbSelectFilter = new StringBuilder("SELECT ");
            sbSelectFilter.AppendFormat("{0}.{1} AS {1}", GetTableName(), LinkId);
            sbSelectFilter.AppendFormat(" FROM {0}", GetTableName());
            sbSelectFilter.AppendFormat(" WHERE ({0}={1} AND {2}={3}) OR ({0}={3} AND {2}={1})", IssueId, lIssueId, LinkingIssueId, lLinkingIssueId);

            SqlStatement objSqlStatement = new SqlStatement(sbSelectFilter);

            DataResultTable drt = m_objDbProvider.SelectTable(objSqlStatement);
            if (drt != null && drt.GetRows().Count > 0)
            {
                return true;
            }

            return false;
        }
    }
}
