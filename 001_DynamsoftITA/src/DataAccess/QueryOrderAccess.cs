/*
 * Stores sort-order rows for a query in ITA_QueryOrder, where each row ties a query id to a field
 * id and an ascending or descending flag. Select, Update and DeleteByQueryId all match on the
 * QueryId column. Insert first asks SequenceAccess for a new row id and returns that id. The
 * static column-name strings feed both the SQL text and the DbParameter names, so changing one
 * changes both.
 */
using System;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Summary description for QueryOrderAccess.
	/// </summary>
	public class QueryOrderAccess
	{
		private Framework.DbProvider m_objDbProvider;
		public Framework.DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}
		public QueryOrderAccess(Framework.DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		public Framework.DataResultTable SelectByQueryId(int iQueryId)
		{

			// The integer is concatenated into the filter text, so iQueryId 7 gives " WHERE
			// QueryId = 7".
			string fwlSqlJoinTableFilter = " WHERE " + QueryId + " = " + iQueryId;
			Framework.SqlStatement fwlSqlStmt = GetSelectStatement(fwlSqlJoinTableFilter);
			return m_objDbProvider.SelectTable(fwlSqlStmt);
		}
		
		
		public int Insert(int iQueryId, int iFieldId, Framework.EnumOrderType enumOrderType)
		{
			int iNewId = Framework.SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

			Framework.AddStatement fwlAddStmt = new Framework.AddStatement();
			fwlAddStmt.SetTableName(GetTableName());
			fwlAddStmt.AddDbParameter(new Framework.DbParameter(QueryOrderAccess.QueryOrderId, iNewId));
			fwlAddStmt.AddDbParameter(new Framework.DbParameter(QueryOrderAccess.QueryId, iQueryId));
			fwlAddStmt.AddDbParameter(new Framework.DbParameter(QueryOrderAccess.FieldId, iFieldId));
			// The enum is stored as an int: enumAscending becomes 0 and any other value becomes 1.
			fwlAddStmt.AddDbParameter(new Framework.DbParameter(QueryOrderAccess.OrderType, enumOrderType==Framework.EnumOrderType.enumAscending ? 0 : 1));
			m_objDbProvider.Add(fwlAddStmt);

			return iNewId;
		}
	
		public void Update(int iQueryId, int iFieldId, Framework.EnumOrderType enumOrderType)
		{
			Framework.UpdateStatement fwlUpdateStmt = new Framework.UpdateStatement();
			fwlUpdateStmt.SetTableName(GetTableName());
			// The condition matches on QueryId only, so every order row of that query gets the new
			// field and direction.
			fwlUpdateStmt.SetCondition(QueryId + " = " + iQueryId);
			fwlUpdateStmt.AddDbParameter(new Framework.DbParameter(QueryOrderAccess.FieldId, iFieldId));
			fwlUpdateStmt.AddDbParameter(new Framework.DbParameter(QueryOrderAccess.OrderType, enumOrderType==Framework.EnumOrderType.enumAscending ? 0 : 1));

			m_objDbProvider.Update(fwlUpdateStmt);
		}

		public void DeleteByQueryId(int iQueryId) 
		{
			Framework.DeleteStatement fwlDeleteStmt = new Framework.DeleteStatement();
			fwlDeleteStmt.SetTableName(GetTableName());
			fwlDeleteStmt.SetCondition(QueryId + " = " + iQueryId);
			m_objDbProvider.Delete(fwlDeleteStmt);
		}
				
		
		public static string QueryOrderId = "QueryOrderId";
		
		public static string QueryId = "QueryId";
		
		public static string FieldId = "FieldId";

		/// <summary>
		/// The field name differs from the column name: values are written to and read from the
		/// AscDesc column.
		/// </summary>
		public static string OrderType = "AscDesc";
		public static String GetTableName()
		{
			return "ITA_QueryOrder";
		}
		private Framework.SqlStatement GetSelectStatement(string sqlJoinFilter) 
		{
			StringBuilder fwlSb = new StringBuilder("SELECT ");
			
			fwlSb.AppendFormat("{0}.{1} AS {1},", GetTableName(),FieldId);
			fwlSb.AppendFormat("{0}.{1} AS {1},", GetTableName(),OrderType);
			fwlSb.AppendFormat("{0}.{1} AS {1},", GetTableName(),QueryId);
			// The last column ends with a space instead of a comma so that the list closes before
			// FROM. The filter is appended after the table name exactly as given.
			fwlSb.AppendFormat("{0}.{1} AS {1} ", GetTableName(),QueryOrderId);
			fwlSb.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			Framework.SqlStatement fwlSqlStmt = new Framework.SqlStatement(fwlSb); 
			return fwlSqlStmt;			
		}
	}
}
