/*
 * Manages saved queries in the ITA_Query table through a DbProvider. Each row holds a name,
 * project, owner, public flag, query type, query text and page size. Selects share
 * GetSelectStatement and differ only in their WHERE and ORDER BY tail: public queries match on
 * project alone, private ones also on owner, and SelectGlobalPrivateQueries matches ProjectId 0.
 * Insert draws its id from SequenceAccess and returns it, but does not write QueryText; that
 * column is set afterwards by UpdateQueryText. Each Update method changes one column of the row
 * with the given QueryId.
 */
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	public class QueryAccess
	{
		/// <summary>
		/// Column names, used both to build the SQL and as the AS aliases, so result rows are keyed
		/// by these same strings.
		/// </summary>
		public static string QueryId = "QueryId";
		public static string QueryName = "QueryName";
		public static string ProjectId = "ProjectId";
		public static string IsPublic = "IsPublic";
		public static string OwnerId = "OwnerId";
		public static string QueryType = "QueryType";
		public static string QueryText = "QueryText";

		/// <summary>
		/// Page size saved with each query; it is written by Insert and by UpdateRecordsPerPage.
		/// </summary>
		public static string RecordsPerPage = "RecordsPerPage";

		/// <summary>
		/// Set once by the constructor, which stores it as given.
		/// </summary>
		private Dynamsoft.ITA.Framework.DbProvider m_objDbProvider;

		public Dynamsoft.ITA.Framework.DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public QueryAccess(Dynamsoft.ITA.Framework.DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
        /// <summary>
        /// Filters on QueryId alone, with no check of owner or public flag.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectByQueryId(int iQueryId)
		{
			string sqlJoinFilter = " WHERE " + QueryAccess.QueryId + " = " + iQueryId;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
  		}

        /// <summary>
        /// Returns the public queries of the project from every owner, sorted by name; IsPublic = 1
        /// is the public flag.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectPublicQueriesByProjectId( int iProjectId)
		{
			string sqlJoinFilter = " WHERE " + QueryAccess.ProjectId + " = " + iProjectId + " AND " + QueryAccess.IsPublic + " = 1 " +
				" ORDER BY " + QueryAccess.QueryName ;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
		}

        /// <summary>
        /// Returns one owner's private queries in one project, sorted by name; queries with
        /// ProjectId 0 match only when iProjectId is 0.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectPrivateQueriesByProjectId( int iProjectId,int iOwnerId )
		{
			string sqlJoinFilter = " WHERE " 
				+ QueryAccess.ProjectId + " = " + iProjectId 
				+ " AND "
                + QueryAccess.IsPublic + " = 0 " 
				+ " AND "
                + QueryAccess.OwnerId + " = " + iOwnerId 
				+ " ORDER BY " + QueryAccess.QueryName ;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
		}

        /// <summary>
        /// Same filter as SelectPrivateQueriesByProjectId with the project fixed at 0.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectGlobalPrivateQueries( int iOwnerId )
		{
			string sqlJoinFilter = " WHERE " 
				+ QueryAccess.ProjectId + " = 0 " 
				+ " AND "
                + QueryAccess.IsPublic + " = 0 " 
				+ " AND "
                + QueryAccess.OwnerId + " = " + iOwnerId 
				+ " ORDER BY " + QueryAccess.QueryName ;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
		}

        /// <summary>
        /// Returns public and private queries of every owner in the project, with no filter on
        /// IsPublic or OwnerId.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectAllQueriesByProjectId( int iProjectId)
		{
			string sqlJoinFilter = " WHERE " 
				+ QueryAccess.ProjectId + " = " + iProjectId 
				+ " ORDER BY " + QueryAccess.QueryName ;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
		}

        /// <summary>
        /// Returns the owner's private queries in every project, those with ProjectId 0 included,
        /// sorted by name.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectAllMyQueriesByOwnerId(int iUserId)
        {
            string sqlJoinFilter = " WHERE " 
                + QueryAccess.OwnerId + " = " + iUserId 
                + " AND "
                + QueryAccess.IsPublic + " = 0 " 
                + " ORDER BY " + QueryAccess.QueryName;
			Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);

			return m_objDbProvider.SelectTable (sqlResult);
		}

        /// <summary>
        /// Looks up a name in the same scope the other selects use: for a public query the project
        /// and name must match, for a private one also the owner. The name goes in as a
        /// DbParameter, while the ids are concatenated into the text.
        /// </summary>
        public Dynamsoft.ITA.Framework.DataResultTable SelectByQueryName(int iUserId, int iProjectId, string strName, bool isPublic)
        {
            string sqlJoinFilter = "";
            if (isPublic)
            {
                sqlJoinFilter = " WHERE " + QueryAccess.ProjectId + " = " + iProjectId + " AND " + QueryAccess.IsPublic + " = 1 " +
                    " AND " + QueryAccess.QueryName + "={0} " + " ORDER BY " + QueryAccess.QueryName;
            }
            else
            {
                sqlJoinFilter = " WHERE " + QueryAccess.ProjectId + " = " + iProjectId + " AND " + QueryAccess.IsPublic + " = 0 " 
                    +" AND " + QueryAccess.QueryName + " = {0} " 
                    + " AND " + QueryAccess.OwnerId + " = " + iUserId + " ORDER BY " + QueryAccess.QueryName ;
            }
            // The tail still holds the {0} marker; only the QueryName parameter is added for it.
            Dynamsoft.ITA.Framework.SqlStatement sqlResult = this.GetSelectStatement(sqlJoinFilter);
            sqlResult.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.QueryName,strName));
            return m_objDbProvider.SelectTable(sqlResult);
        }

		public int Insert(  int iProjectId,
                            string strName,
                            bool isPublic,
                            int iOwnerId,
                            Dynamsoft.ITA.Framework.EnumQueryType enumQueryType,
                            int iRecordsPerPage)
		{
            // The id is taken from the sequence first and passed explicitly as QueryId, so Insert
            // can return it without a read-back.
            int iNextId = Dynamsoft.ITA.Framework.SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);
			Dynamsoft.ITA.Framework.AddStatement sqlAdd = new Dynamsoft.ITA.Framework.AddStatement();

			sqlAdd.SetTableName(GetTableName());
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.QueryId, iNextId));
			// Names are sent as NVarChar(256), the same type UpdateQueryName uses.
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.QueryName, Dynamsoft.ITA.Framework.DBTYPE.NVarChar, 256, strName));
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.ProjectId, iProjectId));
			// The bool is passed as it is; the selects compare this column with 1 and 0.
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.IsPublic, isPublic));
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.OwnerId, iOwnerId));
            // Every value other than enumCommon is stored as enumMyWatch, so the column only
            // ever holds these two values.
            sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.QueryType,
                ( ((enumQueryType) == Dynamsoft.ITA.Framework.EnumQueryType.enumCommon) ? ( (int)(Dynamsoft.ITA.Framework.EnumQueryType.enumCommon) ) : ( (int)(Dynamsoft.ITA.Framework.EnumQueryType.enumMyWatch) ) )
                ));
			sqlAdd.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.RecordsPerPage, iRecordsPerPage));

			m_objDbProvider.Add(sqlAdd);

			return iNextId;
		}
		
		/// <summary>
		/// Changes only the name; a duplicate name is not checked here, though SelectByQueryName
		/// can be used to look for one first.
		/// </summary>
		public void UpdateQueryName(int iQueryId, string strName)
		{
			Dynamsoft.ITA.Framework.UpdateStatement objSqlUpdate = new Dynamsoft.ITA.Framework.UpdateStatement();
			
			objSqlUpdate.SetTableName(GetTableName());
			objSqlUpdate.SetCondition(QueryAccess.QueryId + " = " + iQueryId);

			objSqlUpdate.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.QueryName, Dynamsoft.ITA.Framework.DBTYPE.NVarChar, 256, strName));

			m_objDbProvider.Update(objSqlUpdate);
		}

        /// <summary>
        /// Changes only the page size of the query.
        /// </summary>
        public void UpdateRecordsPerPage(int iQueryId, int iRecordsPerPage)
		{
			Dynamsoft.ITA.Framework.UpdateStatement objSqlUpdate = new Dynamsoft.ITA.Framework.UpdateStatement();
			
			objSqlUpdate.SetTableName(GetTableName());
			objSqlUpdate.SetCondition(QueryAccess.QueryId + " = " + iQueryId);

            objSqlUpdate.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.RecordsPerPage, iRecordsPerPage));

			m_objDbProvider.Update(objSqlUpdate);
		}

        /// <summary>
        /// Writes the query text, which Insert leaves unset; the value is passed without an
        /// explicit type or size.
        /// </summary>
        public void UpdateQueryText(int iQueryId,string strQueryText)
        {
            Dynamsoft.ITA.Framework.UpdateStatement objSqlUpdate = new Dynamsoft.ITA.Framework.UpdateStatement();

            objSqlUpdate.SetTableName(GetTableName());
            objSqlUpdate.SetCondition(QueryAccess.QueryId + " = " + iQueryId);

            objSqlUpdate.AddDbParameter(new Dynamsoft.ITA.Framework.DbParameter(QueryAccess.QueryText, strQueryText));

            m_objDbProvider.Update(objSqlUpdate);
        }

        /// <summary>
        /// Removes only the row with this QueryId.
        /// </summary>
        public void Delete(int iQueryId)
		{
			Dynamsoft.ITA.Framework.DeleteStatement objSqlDelete = new Dynamsoft.ITA.Framework.DeleteStatement();

			objSqlDelete.SetTableName(GetTableName());
			objSqlDelete.SetCondition(QueryAccess.QueryId + " = " + iQueryId);

			m_objDbProvider.Delete(objSqlDelete);
		}

		public static string GetTableName()
		{
			return "ITA_Query";
		}

        /// <summary>
        /// Lists the eight columns aliased to their own names, the last without a comma;
        /// sqlJoinFilter follows the table name as it is.
        /// </summary>
        private Dynamsoft.ITA.Framework.SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            System.Text.StringBuilder sbdSQL = new System.Text.StringBuilder("SELECT ");

            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.IsPublic);
            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.OwnerId);
            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.ProjectId);
            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.QueryId);
            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.QueryName);
            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.QueryText);
            sbdSQL.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryAccess.QueryType);
            sbdSQL.AppendFormat("{0}.{1} AS {1} ", GetTableName(), QueryAccess.RecordsPerPage);
            sbdSQL.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

            Dynamsoft.ITA.Framework.SqlStatement sqlResult = new Dynamsoft.ITA.Framework.SqlStatement(sbdSQL);
            return sqlResult;
        }
	}
}
