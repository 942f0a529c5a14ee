/*
 * Builds the SQL for the ITA_QueryCondition table and passes it to the DbProvider. Each row is one
 * condition line of a stored query, holding the connector, parentheses, field, operator and value.
 * The public column-name strings both build the SQL and let callers read returned rows by key,
 * which is why GetSelectStatement aliases each column to its own name. Integer keys are
 * concatenated into the SQL text, while text values go through DbParameter with the sizes listed
 * in the field notes.
 */
using System;
using System.Data;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class QueryConditionAccess
	{
		// Fine field (Name/Type/Size/NULL/Default/Constraint/Description):
		// QueryConditionId/INTEGER/PK//Default Sequence/AUTO/主键
		// QueryId/INTEGER//NOT NULL///查询ID
		// RowNo/INTEGER//NOT NULL///序号，查询条件行（由UI决定）
		// AndOr/VARCHAR/16/NULL///AND、OR
		// Open_Parenthesis/VARCHAR/16/NULL///开左括号
		// FieldId/INTEGER//NOT NULL///字段ID
		// Operator/VARCHAR/16/NULL///操作符
		// Value/VARCHAR/256/NULL///值
		// Close_Parenthesis/VARCHAR/16/NULL///关右括号
		
		// field name
		public static String QueryConditionId = "QueryConditionId";
		public static String QueryId = "QueryId";
		public static String RowNo = "RowNo";
		public static String AndOr = "AndOr";
		public static String Open_Parenthesis = "Open_Parenthesis";
		public static String FieldId = "FieldId";
		public static String Operator = "Operator";
		public static String Value = "Value";
		public static String Close_Parenthesis = "Close_Parenthesis";
        /// <summary>
        /// Not a table column, only the alias produced by SelectMaxRowNoByQueryId.
        /// </summary>
        public static String MaxRowNo = "MaxRowNo";

		// data to store
		private DbProvider	m_objDbProvider;
		
		public DbProvider GetDbProvider() 
		{
			return this.m_objDbProvider;
		}

		#region constructor
		public QueryConditionAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		#endregion
		#region data access

		public DataResultTable SelectByQueryConditionId (int iQueryConditionId)
		{
			// Returns zero or one row, because QueryConditionId is the primary key.
			String strJoinFilter = " WHERE " + QueryConditionId + " = " + iQueryConditionId;
			SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
			return this.m_objDbProvider.SelectTable (objSqlStatement);
		}

        public DataResultTable SelectByQueryId(int iQueryId)
        {
            // Ordered by RowNo, so the conditions come back in their row order for the query.
            String strJoinFilter = " WHERE " + QueryId + " = " + iQueryId + " ORDER BY "+RowNo;
            SqlStatement objSqlStatement = this.GetSelectStatement(strJoinFilter);
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

        public int Insert(int iQueryId, int iRowNo, String strAndOr, String strOpenParenthesis, int iFieldId, String strOperator, String strValue, String strCloseParenthesis)
		{
            // The key comes from SequenceAccess under this table's name before the insert, and it
            // is returned to the caller.
            int iNewQueryConditionId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

			AddStatement objAddStatement = new AddStatement ();
			objAddStatement.SetTableName (GetTableName());
            objAddStatement.AddDbParameter(new DbParameter(QueryConditionId, iNewQueryConditionId));
            objAddStatement.AddDbParameter(new DbParameter(QueryId, iQueryId));
            objAddStatement.AddDbParameter(new DbParameter(RowNo, iRowNo));
            // Text columns are sent as NVarChar with the widths 16 and 256 from the field notes
            // above.
            objAddStatement.AddDbParameter(new DbParameter(AndOr, DBTYPE.NVarChar, 16, strAndOr));
            objAddStatement.AddDbParameter(new DbParameter(Open_Parenthesis, DBTYPE.NVarChar, 16, strOpenParenthesis));
			objAddStatement.AddDbParameter (new DbParameter (FieldId, iFieldId));
            objAddStatement.AddDbParameter(new DbParameter(Operator, DBTYPE.NVarChar, 16, strOperator));
            objAddStatement.AddDbParameter(new DbParameter(Value, DBTYPE.NVarChar, 256, strValue));
            objAddStatement.AddDbParameter(new DbParameter(Close_Parenthesis, DBTYPE.NVarChar, 16, strCloseParenthesis));
			this.m_objDbProvider.Add (objAddStatement);
            return iNewQueryConditionId;
}

        public void Update(int iQueryConditionId, String strAndOr, String strOpenParenthesis, int iFieldId, String strOperator, String strValue, String strCloseParenthesis)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement ();
			objUpdateStatement.SetTableName (GetTableName());
            // QueryId and RowNo are not part of the update, so a condition keeps its query and its
            // row position.
            objUpdateStatement.SetCondition(QueryConditionId + " = " + iQueryConditionId);
            objUpdateStatement.AddDbParameter(new DbParameter(AndOr, DBTYPE.NVarChar, 16, strAndOr));
            objUpdateStatement.AddDbParameter(new DbParameter(Open_Parenthesis, DBTYPE.NVarChar, 16, strOpenParenthesis));
            objUpdateStatement.AddDbParameter(new DbParameter(FieldId, iFieldId));
            objUpdateStatement.AddDbParameter(new DbParameter(Operator, DBTYPE.NVarChar, 16, strOperator));
            objUpdateStatement.AddDbParameter(new DbParameter(Value, DBTYPE.NVarChar, 256, strValue));
            objUpdateStatement.AddDbParameter(new DbParameter(Close_Parenthesis, DBTYPE.NVarChar, 16, strCloseParenthesis));
			this.m_objDbProvider.Update (objUpdateStatement);
		}

		public void Delete (int iQueryConditionId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement ();
			objDeleteStatement.SetTableName (GetTableName());
            // Deletes by primary key, so at most one row is removed.
            objDeleteStatement.SetCondition(QueryConditionId + " = " + iQueryConditionId);
			this.m_objDbProvider.Delete (objDeleteStatement);
		}

        public DataResultTable SelectMaxRowNoByQueryId(int iQueryId)
        {
            // Yields one row whose MaxRowNo holds the highest RowNo for the query; for example,
            // rows 1, 2 and 5 give 5. When the query has no rows, SQL MAX returns NULL.
            String strSql = " SELECT MAX(" + RowNo + ") AS " + MaxRowNo;
            strSql += " FROM " + GetTableName();
            strSql += " WHERE " + QueryId + " = " + iQueryId;

            SqlStatement objSqlStatement = new SqlStatement(strSql);
            return this.m_objDbProvider.SelectTable(objSqlStatement);
        }

		#endregion

		public static String GetTableName()
		{
			return "ITA_QueryCondition";
		}

		#region private method
        private SqlStatement GetSelectStatement(String sqlJoinFilter)
		{
			// Lists every column, qualified by table and aliased to its own name. The caller's
			// filter, which may hold WHERE and ORDER BY, is appended verbatim after FROM.
			StringBuilder sbStatement = new StringBuilder("SELECT ");
            sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), AndOr);
            sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), Close_Parenthesis);
			sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), FieldId);
            sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), Open_Parenthesis);
            sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), Operator);
			sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryConditionId);
            sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), QueryId);
            sbStatement.AppendFormat("{0}.{1} AS {1}, ", GetTableName(), RowNo);
            // The last column has no trailing comma, so a new column needs its own comma placed
            // correctly.
            sbStatement.AppendFormat("{0}.{1} AS {1} ", GetTableName(), Value);
            sbStatement.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);

			SqlStatement objSqlStatement = new SqlStatement (sbStatement);
			return objSqlStatement;
		}
		#endregion
	}
}
