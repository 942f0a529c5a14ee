/*
 * Reads and writes rows of the ITA_LayoutControl table, which places fields on an issue type's
 * layout by X and Y position. Every query is built as SQL text from the column-name constants and
 * the integer or enum values passed in, then run through the DbProvider given to the constructor.
 * The selects share one column list from GetSelectStatement. Single-row lookups return the first
 * row or null, and most list queries order by Y then X. Deletes require the caller to have already
 * opened a serializable transaction, while inserts, height updates and the MoveUp and MoveDown row
 * shifts do not check for one.
 */
using System;
using System.Data;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class LayoutControlAccess
	{	

		/// <summary>
		/// Column names of ITA_LayoutControl, used both as DbParameter names when writing and as
		/// keys for result columns when reading; note that FieldID holds "FieldId".
		/// </summary>
		public static string LayoutControlId = "LayoutControlId";
		public static string IssueTypeId = "IssueTypeId";
		public static string LayoutControlType = "LayoutControlType";
		public static string ParentLayoutControlId = "ParentLayoutControlId";
		public static string X_Position = "X_Position";
		public static string Y_Position = "Y_Position";
		public static string FieldID = "FieldId";
		public static string FieldControlType = "FieldControlType";
		public static string Height = "Height";

		private DbProvider m_objDbProvider;
		public LayoutControlAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		public DataRow SelectByLayoutControlId(int iLayoutControlId)
		{
			SqlStatement objSqlStatement = GetSelectStatement(" Where LayoutControlId = " + iLayoutControlId);
			DataTable dt = m_objDbProvider.GetTable(objSqlStatement);
			// Returns null both when the provider gives no table and when no row matches.
			if (dt != null && dt.Rows.Count != 0)
			{
				return dt.Rows[0];
			}
			return null;
		}

		public DataRow SelectByIssueTypeAndField(int iIssueTypeId, int iField)
		{
			// Ordering by Y then X makes the returned row the topmost, then leftmost, control for
			// the field when it appears more than once.
			SqlStatement objSqlStatement = GetSelectStatement(" Where IssueTypeId = " + iIssueTypeId + " and FieldId=" + iField + " Order by Y_Position ASC,X_Position ASC");
			DataTable dt = m_objDbProvider.GetTable(objSqlStatement);
			if (dt != null && dt.Rows.Count != 0)
			{
				return dt.Rows[0];
			}
			return null;
		}

		public DataRow SelectByIssueTypeAndFieldControlType(int iIssueTypeId, EnumFieldControlType enumFieldControlType)
		{
			// There is no ORDER BY here, so with several matching rows the one returned is
			// whatever the database yields first.
			SqlStatement objSqlStatement = GetSelectStatement(" Where IssueTypeId = " + iIssueTypeId 
				+ " and FieldControlType=" + ((int)enumFieldControlType));
			DataTable dt = m_objDbProvider.GetTable(objSqlStatement);
			if (dt != null && dt.Rows.Count != 0)
			{
				return dt.Rows[0];
			}
			return null;
		}

		public DataTable GetListByIssueTypeOrderByPosition(int iIssueTypeId)
		{
			// The whole layout of an issue type in reading order: by row (Y), then by column (X).
			SqlStatement objSqlStatement = GetSelectStatement(" Where IssueTypeId = " + iIssueTypeId + " Order by Y_Position ASC,X_Position ASC");
			return m_objDbProvider.GetTable(objSqlStatement);
		}
		public DataTable GetListByIssueTypeForChangeHeight(int iIssueTypeId)
		{
			int textType = (int)(EnumFieldDataType.enumString);
			int memoType = (int)(EnumFieldDataType.enumPlainText);
			// The filter starts with ", ITA_Field", which turns the FROM clause into a join of
			// both tables. The select list stays table-qualified, so only layout columns come
			// back, limited to controls whose field's DataType is enumString or enumPlainText.
			SqlStatement objSqlStatement = GetSelectStatement(
				", ITA_Field Where ITA_LayoutControl.IssueTypeId = " 
				+ iIssueTypeId 
				+ " AND ITA_Field.FieldId=ITA_LayoutControl.FieldId AND (ITA_Field.DataType=" 
				+ textType + " OR ITA_Field.DataType=" + memoType + ")");
			return m_objDbProvider.GetTable(objSqlStatement);
		}
		public DataTable GetListByFieldId(int iFieldId)
		{
			SqlStatement objSqlStatement = GetSelectStatement(" Where FieldId = " + iFieldId + " Order by Y_Position ASC,X_Position ASC");
			return m_objDbProvider.GetTable(objSqlStatement);
		}

		

		public DataTable GetListByIssueTypeAndLayoutControlTypeOrderByPosition(int iIssueTypeId, EnumLayoutControlType enumLayoutControlType)
		{
			SqlStatement objSqlStatement = GetSelectStatement(" Where IssueTypeId = " + iIssueTypeId + " and LayoutControlType=" + (int)(enumLayoutControlType) + " Order by Y_Position ASC,X_Position ASC");
			return m_objDbProvider.GetTable(objSqlStatement);
		}

		public DataTable GetListByParentLayoutControlId(int iParentLayoutControlId)
		{
			// Child controls of one parent, in the same Y-then-X order.
			SqlStatement objSqlStatement = GetSelectStatement(" Where ParentLayoutControlId = " + iParentLayoutControlId + " Order by Y_Position ASC,X_Position ASC");
			return m_objDbProvider.GetTable(objSqlStatement);

		}
		public void UpdateHeight(int iLayoutControlId, int iHeight)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			// Changes only the Height of the single row with this id.
			objUpdateStatement.SetCondition(LayoutControlId + " = " + iLayoutControlId);
			objUpdateStatement.AddDbParameter(new DbParameter(Height, iHeight));
			m_objDbProvider.Update(objUpdateStatement);
		}

	
		public int Add(int iIssueTypeId, EnumLayoutControlType enumLayoutControlType, int iParentLayoutControlId, int iXPosition, int iYPosition, int iFieldId, int iHeight, EnumFieldControlType enumFieldControlType)
		{
			
			// The new key comes from SequenceAccess for this table name, not from the insert
			// itself, and is returned so callers can reference the row.
			int newlayoutcontrolId = SequenceAccess.GetNextId("ITA_LayoutControl", m_objDbProvider);
			AddStatement objAddStatement = new AddStatement();
			
			objAddStatement.SetTableName(GetTableName());
			
			objAddStatement.AddDbParameter(new DbParameter(LayoutControlId, newlayoutcontrolId));
			objAddStatement.AddDbParameter(new DbParameter(IssueTypeId, iIssueTypeId));
			objAddStatement.AddDbParameter(new DbParameter(LayoutControlType, (int)enumLayoutControlType));
			objAddStatement.AddDbParameter(new DbParameter(ParentLayoutControlId, iParentLayoutControlId));
			objAddStatement.AddDbParameter(new DbParameter(X_Position, iXPosition));
			objAddStatement.AddDbParameter(new DbParameter(Y_Position, iYPosition));
			objAddStatement.AddDbParameter(new DbParameter(FieldID, iFieldId));
			objAddStatement.AddDbParameter(new DbParameter(Height, iHeight));
			// Enums are stored as their int values, matching how the selects and deletes filter on
			// them.
			objAddStatement.AddDbParameter(new DbParameter(FieldControlType, (int)enumFieldControlType));
			m_objDbProvider.Add(objAddStatement);

			return newlayoutcontrolId;
		}

		public void DeleteByLayoutControlId(int iLayoutControlId)
		{
			// Each delete here first demands an open transaction at Serializable level, so callers
			// must begin one on this provider before calling.
			m_objDbProvider.CheckTransactionIsStarted();
			m_objDbProvider.CheckIsCorrectIsolatonLevel(IsolationLevel.Serializable);
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			objDeleteStatement.SetCondition(LayoutControlId + " = " + iLayoutControlId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		public void DeleteByIssueTypeAndField(int iIssueTypeId, int iFieldId)
		{
			m_objDbProvider.CheckTransactionIsStarted();
			m_objDbProvider.CheckIsCorrectIsolatonLevel(IsolationLevel.Serializable);
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			// Removes the placement of one field from one issue type's layout.
			objDeleteStatement.SetCondition(IssueTypeId + " = " + iIssueTypeId+" and "+FieldID+" = "+iFieldId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		public void DeleteByIssueType(int iIssueTypeId)
		{
			m_objDbProvider.CheckTransactionIsStarted();
			m_objDbProvider.CheckIsCorrectIsolatonLevel(IsolationLevel.Serializable);
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			objDeleteStatement.SetCondition(IssueTypeId + " = " + iIssueTypeId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		public void DeleteByIssueTypeAndLayoutControlType(int iIssueTypeId, EnumLayoutControlType enumLayoutControlType)
		{
			m_objDbProvider.CheckTransactionIsStarted();
			m_objDbProvider.CheckIsCorrectIsolatonLevel(IsolationLevel.Serializable);
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			// Deletes all rows of one layout control type in the issue type and leaves the other
			// types.
			objDeleteStatement.SetCondition(IssueTypeId + " = " + iIssueTypeId + " and " + LayoutControlType + " = " + (int)(enumLayoutControlType));
			m_objDbProvider.Delete(objDeleteStatement);
		}

		public bool IsExist(int iIssueTypeId, int iXPosition, int iYPosition)
		{
			// A slot counts as taken if a row sits exactly at (X, Y) or any row sits at X 0 on the
			// same Y. For X 2 and Y 3, either (2, 3) or (0, 3) matches.
			string strSql="Select * from " + GetTableName()
				+" Where "+IssueTypeId+" = "+iIssueTypeId
				+" and((X_Position = "+iXPosition+" and Y_Position = "+iYPosition+") or (X_Position = 0 and Y_Position = "+iYPosition+"))";
			SqlStatement objSqlStatement = new SqlStatement(strSql);
			DataTable dt = m_objDbProvider.GetTable(objSqlStatement);
			return dt.Rows.Count>0;
		}

		public bool IsFieldBeenUsed(int iFieldId, int iIssueTypeId)
		{
			// True when the field is placed anywhere in this issue type's layout.
			string strSql="Select * from " + GetTableName()
				+" Where FieldId="+iFieldId+" AND IssueTypeId="+iIssueTypeId;
			SqlStatement objSqlStatement = new SqlStatement(strSql);
			DataTable dt = m_objDbProvider.GetTable(objSqlStatement);
			return dt.Rows.Count>0;
		}

		public string GetTableName()
		{
			return "ITA_LayoutControl";
		}

		private SqlStatement GetSelectStatement(string sqlJoinFilter) 
		{
			StringBuilder strBuilder = new StringBuilder("SELECT ");
			// Each column is written as ITA_LayoutControl.Column AS Column, so tables joined in by
			// the filter cannot make names ambiguous and the result columns keep the constants'
			// names. The last column has no trailing comma because the FROM clause follows.
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), LayoutControlId);	
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), LayoutControlType);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), ParentLayoutControlId);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), X_Position);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), Y_Position);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldID);
			strBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldControlType);
			strBuilder.AppendFormat("{0}.{1} AS {1}", GetTableName(), Height);
			// sqlJoinFilter is appended as-is after the table name, so it must begin with a WHERE,
			// an ORDER BY or a join such as ", ITA_Field ...".
			strBuilder.AppendFormat(" FROM {0} {1}", GetTableName(), sqlJoinFilter);
			return new SqlStatement(strBuilder);
		}

		public void MoveUp(int iIssueTypeId, int iYPosition)
		{
			// Moves up by one row every control of type enumControl in the issue type that lies
			// below iYPosition, closing a gap: rows at Y 3 and 4 with iYPosition 2 become 2 and 3.
			// Other layout control types are left unchanged.
			string strMoveUpSql="update ITA_LayoutControl set Y_Position = Y_Position-1 where IssueTypeId="+iIssueTypeId.ToString()+" and LayoutControlType="+((int)EnumLayoutControlType.enumControl).ToString()+
				" and Y_Position>"+iYPosition;
			SqlStatement objSqlStatement = new SqlStatement(strMoveUpSql);
			m_objDbProvider.Run(objSqlStatement);
		}

		public void MoveDown(int iIssueTypeId, int iYPosition)
		{
			// Uses >=, so the row at iYPosition moves too and that Y becomes free: rows at Y 2 and
			// 3 with iYPosition 2 become 3 and 4. Like MoveUp, it shifts only enumControl rows and
			// does not check for a transaction.
			string strMoveDownSql="update ITA_LayoutControl set Y_Position = Y_Position+1 where IssueTypeId="+iIssueTypeId.ToString()+" and LayoutControlType="+((int)EnumLayoutControlType.enumControl).ToString()+
				" and Y_Position>="+iYPosition;
			SqlStatement objSqlStatement = new SqlStatement(strMoveDownSql);
			m_objDbProvider.Run(objSqlStatement);
		}
	}

}
