/*
 * Reads and writes the ITA_Field table through the DbProvider given to the constructor, and
 * changes the schema that depends on it. Queries go through GetSelectStatement, which lists every
 * field column under its own name and appends a caller-supplied WHERE or ORDER BY tail. Insert
 * draws a new id from SequenceAccess.GetNextId and returns it; the column methods take such an id
 * and add or drop its column, named by StringHelper.GetFieldColumnById, in ITA_Issue and
 * ITA_Issue_History. UpdateView re-issues ALTER VIEW for the two issue views. Row changes and
 * column changes are separate calls, and none of them opens a transaction.
 */
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class FieldAccess
	{
		/// <summary>
		/// These names serve as column names, DbParameter names and select aliases alike, so
		/// changing one changes all three uses.
		/// </summary>
		static public string FieldId = "FieldId";
		static public string Name = "Name";
		static public string Description = "Description";
		static public string DataType = "DataType";
		static public string DigitNum = "DigitNum";
		static public string FieldCategory = "FieldCategory";
		static public string CanAddRules = "CanAddRules";
		/// <summary>
		/// Column name of the field's data type in the history detail tables.
		/// </summary>
		static public string FieldDataType = "FieldDataType";
		private DbProvider m_objDbProvider;

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public FieldAccess(DbProvider objDbProvider)
		{			
			m_objDbProvider = objDbProvider;
		}

        /// <summary>
        /// update the view data
        /// </summary>
        public void UpdateView()
        {
            // Both views join each issue to its issue type and project and keep only issues of
            // projects with IsActive = 1. Because they select ITA_Issue.*, re-issuing ALTER VIEW
            // expands the column list again, so the views take in F columns added or dropped by
            // the methods below.
            SqlStatement objSqlStatement = new SqlStatement(
                "Alter VIEW ITA_V_Issue AS\n (\n" +
                " SELECT ITA_Project.ProjectId AS ProjectId, ITA_Project.ProjectName AS Project,\n" +
                "       ITA_IssueType.IssueTypeName AS IssueType, ITA_Issue.*\n" +
                " FROM ITA_Issue INNER JOIN\n" +
                "       ITA_IssueType ON\n       " +
                "ITA_Issue.IssueTypeId = ITA_IssueType.IssueTypeId INNER JOIN\n" +
                "       ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId\n" +
                " WHERE (ITA_Project.IsActive = 1)\n )"
                );
            m_objDbProvider.Run(objSqlStatement);
            // The LEFT OUTER JOIN keeps issues that have no comment, with Comment as NULL; an
            // issue with several comments appears once per comment.
            SqlStatement objSqlCommentStatement = new SqlStatement(
                "Alter VIEW ITA_V_IssueWithComment AS\n " +
                " (\n" +
                " SELECT ITA_IssueType.IssueTypeName AS IssueType,\n" +
                "       ITA_Project.ProjectName AS Project, ITA_Project.ProjectId AS ProjectId, ITA_Issue.*,\n" +
                "       ITA_Issue_Comment.Comment AS Comment \n" +
                " FROM ITA_Issue INNER JOIN\n" +
                "       ITA_IssueType ON\n" +
                "       ITA_Issue.IssueTypeId = ITA_IssueType.IssueTypeId INNER JOIN\n" +
                "       ITA_Project ON\n       " +
                " ITA_Project.ProjectId = ITA_IssueType.ProjectId LEFT OUTER JOIN\n" +
                "       ITA_Issue_Comment ON\n     " +
                " ITA_Issue.IssueId = ITA_Issue_Comment.IssueId\n" +
                " WHERE (ITA_Project.IsActive = 1)\n " +
                " )"
                );
            m_objDbProvider.Run(objSqlCommentStatement);
        }
        
        public DataResultTable SelectByFieldId(int iFieldId)
		{
			// The integer id is written straight into the WHERE text, e.g. 7 gives " WHERE FieldId
			// = 7".
			SqlStatement objSqlStatement = GetSelectStatement(" WHERE FieldId = " + iFieldId);
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable SelectByFieldName(string strName)
		{
			// The name is not written into the SQL; the {0} placeholder is paired with the
			// DbParameter added next.
			SqlStatement objSqlStatement = GetSelectStatement(" WHERE Name={0}");
			objSqlStatement.AddDbParameter(new DbParameter(Name, strName));
			return m_objDbProvider.SelectTable(objSqlStatement);
		}

		public DataResultTable GetList()
		{
			SqlStatement objSqlStatement = GetSelectStatement(" ORDER BY Name");
			return m_objDbProvider.SelectTable(objSqlStatement);				
		}
        /*  Get fields by type */
        public DataResultTable GetFieldsByDataType(EnumFieldDataType enumDataType)
        {
            // The enum is cast to int, the same form in which Insert stores DataType.
            SqlStatement objSqlStatement = GetSelectStatement(" WHERE DataType={0}");
            objSqlStatement.AddDbParameter(new DbParameter(DataType, (int)enumDataType));
            return m_objDbProvider.SelectTable(objSqlStatement);
        }

        public DataResultTable GetFieldsByFieldCategory(EnumFieldCategory enumFieldCategory)
        {
            SqlStatement objSqlStatement = GetSelectStatement(" WHERE FieldCategory={0}");
            objSqlStatement.AddDbParameter(new DbParameter(FieldCategory, (int)enumFieldCategory));
            return m_objDbProvider.SelectTable(objSqlStatement);
        }
        /*  End get fields by type as a general function in this class.*/

		public int Insert(string strName, string strDescription, EnumFieldDataType enumDataType, 
            short nDigitNum, EnumFieldCategory enumFiledCategory, bool isCanAddRules)
		{
			// The id is taken before the row is written and returned, so the same id can be passed
			// to the column methods.
			int iFieldId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);

			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(GetTableName());			
			objAddStatement.AddDbParameter(new DbParameter(FieldId, iFieldId));
			// Name is sent as NVarChar(256) and Description as NVarChar(512); the short digit
			// count is widened to int below.
			objAddStatement.AddDbParameter(new DbParameter(Name, DBTYPE.NVarChar, 256, strName));
			objAddStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));
			objAddStatement.AddDbParameter(new DbParameter(DataType, (int)enumDataType));
			objAddStatement.AddDbParameter(new DbParameter(DigitNum, (int)nDigitNum));
			objAddStatement.AddDbParameter(new DbParameter(FieldCategory, (int)enumFiledCategory));
            objAddStatement.AddDbParameter(new DbParameter(CanAddRules, isCanAddRules));
            m_objDbProvider.Add(objAddStatement);

			return iFieldId;
		}

		public void InsertIssueColumn(int iFieldId, DBTYPE dbtDataType, int iDecimalDigits)
		{
			string fieldColumn = StringHelper.GetFieldColumnById(iFieldId);
			// Only ids whose column name comes back as "F" plus the id pass, e.g. id 12 must map
			// to F12; any other name counts as a system or common column and fails the assertion.
			AssertHelper.Assert(fieldColumn == ("F"+iFieldId.ToString()), "cannot add system or common column.");
			string sqlAlterString=string.Format("ALTER TABLE {0} ADD ", "ITA_Issue");

			sqlAlterString = sqlAlterString + fieldColumn;

			// Maps the field's database type to the column's SQL type. Double and Float both
			// become FLOAT, and iDecimalDigits is read only for Decimal, as the scale: 2 gives
			// "Numeric (18,2) NULL". Any other type fails the assertion. Example: id 12 with
			// NVarChar yields "ALTER TABLE ITA_Issue ADD F12 NVARCHAR(256) NULL".
			switch(dbtDataType)
			{
				case DBTYPE.VarChar:
					// Every column is added as NULL, so rows already in the table can take it
					// without a value.
					sqlAlterString = sqlAlterString + " VARCHAR(256) NULL";
					break;
				case DBTYPE.NVarChar:
					sqlAlterString = sqlAlterString + " NVARCHAR(256) NULL";
					break;
				case DBTYPE.Text:
					sqlAlterString = sqlAlterString + " TEXT NULL";
					break;
				case DBTYPE.NText:
					sqlAlterString = sqlAlterString + " NTEXT NULL";
					break;
				case DBTYPE.Double:
					sqlAlterString = sqlAlterString + " FLOAT NULL";
					break;
			    case DBTYPE.Float:
			        sqlAlterString = sqlAlterString + " FLOAT NULL";
			        break;
			    case DBTYPE.BigInt:
					sqlAlterString = sqlAlterString + " BIGINT NULL";
					break;
				case DBTYPE.Int:
					sqlAlterString = sqlAlterString + " INT NULL";
					break;
				case DBTYPE.Boolean:
					sqlAlterString = sqlAlterString + " BIT NULL";
					break;
				case DBTYPE.Decimal:
					sqlAlterString = sqlAlterString + " Numeric (18,"+iDecimalDigits+") NULL";
					break;
				default:
					AssertHelper.Assert(false, "Issue Table: custom field do not contain the type :" + dbtDataType.ToString());
					break;
			}

			AssertHelper.DebugWriteLine("******* AlterSqlString = :" + sqlAlterString);
			SqlStatement objAlterSqlStatement = new SqlStatement(sqlAlterString);
			// The DDL runs at once on the provider; the matching ITA_Field row is written by
			// Insert, not here.
			m_objDbProvider.Run(objAlterSqlStatement);
		}


		public void InsertIssueHistoryColumn(int iFieldId, DBTYPE dbtDataType, int iDecimalDigits)
		{
			// Mirrors InsertIssueColumn for ITA_Issue_History with the same type mapping; the two
			// switches must stay alike so an issue and its history hold the field with the same
			// SQL type.
			string fieldColumn = StringHelper.GetFieldColumnById(iFieldId);
			AssertHelper.Assert(fieldColumn == ("F"+iFieldId.ToString()), "cannot add system or common column.");
			string sqlAlterString=string.Format("ALTER TABLE {0} ADD ", "ITA_Issue_History");

			sqlAlterString = sqlAlterString + fieldColumn;

			switch(dbtDataType)
			{
				case DBTYPE.VarChar:
					sqlAlterString = sqlAlterString + " VARCHAR(256) NULL";
					break;
				case DBTYPE.NVarChar:
					sqlAlterString = sqlAlterString + " NVARCHAR(256) NULL";
					break;
				case DBTYPE.Text:
					sqlAlterString = sqlAlterString + " TEXT NULL";
					break;
				case DBTYPE.NText:
					sqlAlterString = sqlAlterString + " NTEXT NULL";
					break;
				case DBTYPE.Double:
					sqlAlterString = sqlAlterString + " FLOAT NULL";
					break;
			    case DBTYPE.Float:
			        sqlAlterString = sqlAlterString + " FLOAT NULL";
			        break;
			    case DBTYPE.BigInt:
					sqlAlterString = sqlAlterString + " BIGINT NULL";
					break;
				case DBTYPE.Int:
					sqlAlterString = sqlAlterString + " INT NULL";
					break;
				case DBTYPE.Boolean:
					sqlAlterString = sqlAlterString + " BIT NULL";
					break;
				case DBTYPE.Decimal:
					sqlAlterString = sqlAlterString + " Numeric (18,"+iDecimalDigits+") NULL";
					break;
				default:
					AssertHelper.Assert(false, "Issue Table: custom field do not contain the type :" + dbtDataType.ToString());
					break;
			}

			AssertHelper.DebugWriteLine("******* AlterSqlString = :" + sqlAlterString);
			SqlStatement objAlterSqlStatement = new SqlStatement(sqlAlterString);
			m_objDbProvider.Run(objAlterSqlStatement);
		}


		public void DeleteIssueColumn(int iFieldId)
		{
			string fieldColumn = StringHelper.GetFieldColumnById(iFieldId);
			// The same F-plus-id check as on insert keeps this from dropping a system or common
			// column.
			AssertHelper.Assert(fieldColumn == ("F"+iFieldId.ToString()), "cannot delete system or common column.");

			string sqlAlterString=string.Format("ALTER TABLE {0} DROP COLUMN {1}",
				"ITA_Issue", fieldColumn);
			SqlStatement objAlterSqlStatement = new SqlStatement(sqlAlterString);
			m_objDbProvider.Run(objAlterSqlStatement);			
		}


		public void DeleteIssueHistoryColumn(int iFieldId)
		{
			// Drops the matching column from ITA_Issue_History; DeleteIssueColumn does the same
			// for ITA_Issue, and both must be called for the column to leave both tables.
			string fieldColumn = StringHelper.GetFieldColumnById(iFieldId);
			AssertHelper.Assert(fieldColumn == ("F"+iFieldId.ToString()), "cannot delete system or common column.");

			string sqlAlterString=string.Format("ALTER TABLE {0} DROP COLUMN {1}",
				"ITA_Issue_History", fieldColumn);
			SqlStatement objAlterSqlStatement = new SqlStatement(sqlAlterString);
			m_objDbProvider.Run(objAlterSqlStatement);			
		}

		public void Update(int iFieldId, string strName, string strDescription)
		{
			UpdateStatement objUpdateStatement = new UpdateStatement();
			objUpdateStatement.SetTableName(GetTableName());
			// Only Name and Description change; data type, digit count, category and CanAddRules
			// stay as inserted. The id is written into the condition text.
			objUpdateStatement.SetCondition(FieldId + " = " + iFieldId);
			objUpdateStatement.AddDbParameter(new DbParameter(Name, DBTYPE.NVarChar, 256, strName));								   
			objUpdateStatement.AddDbParameter(new DbParameter(Description, DBTYPE.NVarChar, 512, strDescription));
			m_objDbProvider.Update(objUpdateStatement);
		}

		public void Delete(int iFieldId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(GetTableName());
			// Removes the ITA_Field row only; the F columns in the issue tables stay until the
			// column-dropping methods remove them.
			objDeleteStatement.SetCondition(FieldId + " = " + iFieldId);
			m_objDbProvider.Delete(objDeleteStatement);
		}

		private static string GetTableName()
		{
			return "ITA_Field";
		}

		private SqlStatement GetSelectStatement(string sqlJoinFilter)
		{
			// Each column is aliased to its own name, and only the last one has no trailing comma.
			// The filter follows the table name after a space, so " WHERE FieldId = 5" gives
			// "SELECT ITA_Field.FieldId AS FieldId, ... FROM ITA_Field  WHERE FieldId = 5"; an
			// empty filter selects every row.
			StringBuilder sqlStringBuilder = new StringBuilder("SELECT ");
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldId);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), Name);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), Description);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), DataType);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), DigitNum);
			sqlStringBuilder.AppendFormat("{0}.{1} AS {1},", GetTableName(), FieldCategory);
            sqlStringBuilder.AppendFormat("{0}.{1} AS {1}", GetTableName(), CanAddRules);
			
			sqlStringBuilder.AppendFormat(" FROM {0} {1}",
				GetTableName(),
				sqlJoinFilter);

			SqlStatement objSqlStatement = new SqlStatement(sqlStringBuilder);
			return objSqlStatement;
		}
	}
}
