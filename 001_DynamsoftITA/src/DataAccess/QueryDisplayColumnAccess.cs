/*
 * Builds and runs the SQL for saved-search result columns through the DbProvider passed in. It can
 * read one column by id, read all of a query's columns in Position order, read by query and field,
 * and read a query's highest Position. It also inserts, updates and deletes single rows. The
 * static name strings serve as both SQL column names and parameter names, and GetSelectStatement
 * aliases each column to that same name so callers can read rows with those constants. The class
 * holds no state besides the provider, so transactions belong to the caller.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Data access for the ITA_QueryDisplayColumn table: each row is one result column of a saved
	/// search, and the rows of one QueryId are read back in Position order.
	/// </summary>
	public class QueryDisplayColumnAccess
	{
		// field name
		public static String QueryDisplayColumnId = "QueryDisplayColumnId";
		public static String QueryId = "QueryId";
		public static String FieldId = "FieldId";
		public static String Position = "Position";
		public static String ColumnWidth = "ColumnWidth";
		/// <summary>
		/// Alias only, not a table column: SelectMaxPostionByQueryId returns its MAX(Position)
		/// under this name.
		/// </summary>
		public static String MaxPosition = "MaxPosition";

		// data to store
		private DbProvider	m_objDbProvider;
		
		public DbProvider GetDbProvider() 
		{
			return this.m_objDbProvider;
		}

		#region constructor
		public QueryDisplayColumnAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		#endregion

		#region data access
		public DataResultTable SelectByQueryDisplayColumnId(int iQueryDisplayColumnId)
		{
			SqlStatement objSqlStatement = this.GetSelectStatement(" WHERE " + QueryDisplayColumnId + " = @" + QueryDisplayColumnId);
			objSqlStatement.AddDbParameter(new DbParameter(QueryDisplayColumnId, iQueryDisplayColumnId));
			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable SelectByQueryId(int iQueryId)
		{
			// Ordering by Position returns the columns in display order; rows with equal Position
			// come back in no set order.
			SqlStatement objSqlStatement = this.GetSelectStatement(" WHERE " + QueryId + " = @" + QueryId + " ORDER BY " + Position);
			objSqlStatement.AddDbParameter(new DbParameter(QueryId, iQueryId));
			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}

		/// <summary>
		/// Parameters come query first, then field. The result can hold zero rows, or several if
		/// the same pair was inserted twice, since Insert does not check for an existing pair.
		/// </summary>
		public DataResultTable SelectByFieldIdAndQueryId(int iQueryId, int iFieldId)
		{
			SqlStatement objSqlStatement = this.GetSelectStatement(" WHERE " + QueryId + " = @" + QueryId + " AND " + FieldId + " = @" + FieldId);
			objSqlStatement.AddDbParameter(new DbParameter(QueryId, iQueryId));
			objSqlStatement.AddDbParameter(new DbParameter(FieldId, iFieldId));
			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}

		/// <summary>
		/// Always returns one row, even when the query has no columns: MAX over no rows gives NULL
		/// under MaxPosition, so callers must handle a null before adding one for the next
		/// position.
		/// </summary>
		public DataResultTable SelectMaxPostionByQueryId(int iQueryId)
		{
			String strSql = " SELECT MAX(" + Position + ") AS " + MaxPosition;
			strSql += " FROM " + GetTableName();
			strSql += " WHERE " + QueryId + " = @" + QueryId;

			SqlStatement objSqlStatement = new SqlStatement(strSql);
			objSqlStatement.AddDbParameter(new DbParameter(QueryId, iQueryId));
			return this.m_objDbProvider.SelectTable(objSqlStatement);
		}

		/// <summary>
		/// Takes the next id for this table from SequenceAccess before inserting and returns it so
		/// the caller can refer to the new row. Position comes before width here.
		/// </summary>
		public int Insert(int iQueryId, int iFieldId, int iPosition, int iColumnWidth)
		{
			int iNewQueryDisplayColumnId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(GetTableName());
			objAddStatement.AddDbParameter(new DbParameter(QueryDisplayColumnId, iNewQueryDisplayColumnId));
			objAddStatement.AddDbParameter(new DbParameter(QueryId, iQueryId));
			objAddStatement.AddDbParameter(new DbParameter(FieldId, iFieldId));
			objAddStatement.AddDbParameter(new DbParameter(Position, iPosition));
			objAddStatement.AddDbParameter(new DbParameter(ColumnWidth, iColumnWidth));
			this.m_objDbProvider.Add(objAddStatement);
			return iNewQueryDisplayColumnId;
		}

		/// <summary>
		/// Width comes before position here, the reverse of Insert. Only these two values change;
		/// the row's query and field stay as they are.
		/// </summary>
		public void Update(int iQueryDisplayColumnId, int iColumnWidth, int iPosition)
		{
			String strSql = "UPDATE " + GetTableName() + " SET " + ColumnWidth + " = @" + ColumnWidth + ", " + Position + " = @" + Position;
			strSql += " WHERE " + QueryDisplayColumnId + " = @" + QueryDisplayColumnId;

			SqlStatement objSqlStatement = new SqlStatement(strSql);
			objSqlStatement.AddDbParameter(new DbParameter(ColumnWidth, iColumnWidth));
			objSqlStatement.AddDbParameter(new DbParameter(Position, iPosition));
			objSqlStatement.AddDbParameter(new DbParameter(QueryDisplayColumnId, iQueryDisplayColumnId));
			this.m_objDbProvider.Run(objSqlStatement);
		}

		/// <summary>
		/// Removes one column by its own id. The query's other columns keep their Position values,
		/// so gaps can remain.
		/// </summary>
		public void Delete(int iQueryDisplayColumnId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			objDeleteStatement.SetCondition(QueryDisplayColumnId + " = @" + QueryDisplayColumnId);
			objDeleteStatement.AddDbParameter(new DbParameter(QueryDisplayColumnId, iQueryDisplayColumnId));
			this.m_objDbProvider.Delete(objDeleteStatement);
		}
		#endregion

		public static String GetTableName()
		{
			return "ITA_QueryDisplayColumn";
		}

		#region private method
		/// <summary>
		/// sqlJoinFilter is appended after the table name as is, so it must begin with its own
		/// keyword such as WHERE or ORDER BY; an empty string selects every row.
		/// </summary>
		private SqlStatement GetSelectStatement(String sqlJoinFilter)
		{
			StringBuilder sbStatement = new StringBuilder("SELECT ");
			sbStatement.AppendFormat("{0}.{1} AS {1},", GetTableName(), QueryDisplayColumnId);
			sbStatement.AppendFormat("{0}.{1} AS {1},", GetTableName(), QueryId);
			sbStatement.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldId);
			sbStatement.AppendFormat("{0}.{1} AS {1},", GetTableName(), Position);
			sbStatement.AppendFormat("{0}.{1} AS {1} ", GetTableName(), ColumnWidth);
			sbStatement.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			return new SqlStatement(sbStatement.ToString());
		}
		#endregion
	}
}
