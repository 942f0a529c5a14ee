/*
 * Reads, updates and inserts rows of the ITA_UserGroupChange table through a DbProvider given at
 * construction. Each row holds a change flag and the date it was set. The select reads both
 * columns with no filter. UpdateUserGroupChange sets the flag to true and stamps the current
 * system time. Insert adds a row using values supplied by the caller.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

#region Namespace

#endregion

namespace Dynamsoft.ITA.DataAccess
{
	#region Class UserGroupChangeAccess

    public class UserGroupChangeAccess
    {
        #region Static

        /// <summary>
        /// Column names, also used as select aliases so result columns can be read by these same
        /// strings.
        /// </summary>
        public static string IsChanged = "IsChanged";
        public static string ChangeDate = "ChangeDate";

        #endregion
        #region Member

        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }
        #endregion
        #region Constructor

        public UserGroupChangeAccess(DbProvider objDbProvider)
        {
            this.m_objDbProvider = objDbProvider;
        }
        #endregion

        #region Method Used DB

        public DataResultTable SelectUserGroupChange()
        {
            // An empty join filter leaves only the table name after FROM, so every row is
            // returned.
            SqlStatement objSqlStatement = GetSelectStatement("");
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        /// <summary>
        /// No condition is set on this statement, unlike the per-id updates in
        /// GeneralConfigurationAccess. The flag is always written as true, and the date comes from
        /// DateTimeHelper.GetSystemNow at call time.
        /// </summary>
        public void UpdateUserGroupChange()
        {
            UpdateStatement objUpdateStatement = new UpdateStatement();
            objUpdateStatement.SetTableName(GetTableName());

            objUpdateStatement.AddDbParameter(new DbParameter(
                IsChanged,
                true));
            DateTime dtSystemTime = DateTimeHelper.GetSystemNow();
            objUpdateStatement.AddDbParameter(new DbParameter(
                ChangeDate,
                dtSystemTime));

            m_objDbProvider.Update(objUpdateStatement);
        }

        /// <summary>
        /// The parameter IsChanged hides the static column name, so the column name below is
        /// reached through the class name. The method returns true once the provider's Add call
        /// returns.
        /// </summary>
        public bool Insert(bool IsChanged, DateTime dtChangeDate)
        {
            AddStatement objAddStatement = new AddStatement();
            objAddStatement.SetTableName(GetTableName());

            objAddStatement.AddDbParameter(new DbParameter(
				UserGroupChangeAccess.IsChanged,
				IsChanged));
            objAddStatement.AddDbParameter(new DbParameter(
                ChangeDate,
                dtChangeDate));
            m_objDbProvider.Add(objAddStatement);
            return true;
        }
        #endregion

        #region Private Methods

        static private string GetTableName()
        {
            return "ITA_UserGroupChange";
        }

        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder sbSelect = new StringBuilder("SELECT ");

            sbSelect.AppendFormat("{0}.{1} AS {1},",
                GetTableName(),
                IsChanged);
            sbSelect.AppendFormat("{0}.{1} AS {1}",
                GetTableName(),
                ChangeDate);

            // sqlJoinFilter is placed raw after the table name; with "" the text ends in "FROM
            // ITA_UserGroupChange " with a trailing space.
            sbSelect.AppendFormat(" FROM {0} {1}",
                GetTableName(),
                sqlJoinFilter);

            SqlStatement objSqlState = new SqlStatement(sbSelect);
            return objSqlState;
        }

        #endregion
    }
    #endregion
}
