/*
 * Builds and runs SQL for the ITA_IssueType table through a DbProvider given at construction. The
 * select methods pass a WHERE/ORDER BY fragment to a private builder. That builder joins
 * ITA_IssueType to the ProjectOrTemplateAccess table on ProjectId, so each row also carries that
 * table's IsTemplate column. Insert takes its id from SequenceAccess before adding the row, and
 * Update and Delete target one row by id. The public static strings are the column names, and they
 * are also the result aliases that callers read rows by.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Summary description for IssueTypeAccess.
	/// </summary>
	public class IssueTypeAccess
	{
		#region  Class data
		private DbProvider m_objDbProvider;
		#endregion Class data

		#region Property
		#endregion Property
		#region DataType Property
		#endregion DataType Property

		#region DataTable Property
		#endregion DataTable Property

		#region DataPath Property
		#endregion DataPath Property
			
		#region Other Property
		#endregion Other Property

		#region Constructors/Destructors
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public IssueTypeAccess( DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}
		#endregion Constructors/Destructors

		#region Dynamic properties declaration
		public static string IssueTypeId = "IssueTypeId";
		/// <summary>
		/// Holds the column name ProjectId. The joined table has a column of the same name, which
		/// is why filters use GetProjectOrTemplateIdColumn.
		/// </summary>
		public static string ProjectOrTemplateId = "ProjectId";
		public static string IssueTypeName = "IssueTypeName";
		public static string Description = "Description";
		/// <summary>
		/// IsTemplate belongs to the joined ProjectOrTemplateAccess table, not to ITA_IssueType, so
		/// it is available only through the join.
		/// </summary>
		public static string IsProjectTemplate = "IsTemplate";
		#endregion Dynamic properties declaration
			

		#region Methods
		public DataResultTable SelectByIssueTypeId( int iIssueTypeId )
		{
			string strJoinFilter = " WHERE " + IssueTypeId + " = " + iIssueTypeId;
			SqlStatement sqlSelect = GetSelectStatement( strJoinFilter );
			
			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public DataResultTable SelectByProjectOrTemplateId(int iProjectOrTemplateId)
		{
			// The column is table-qualified because ProjectId exists in both joined tables, and an
			// unqualified name would be ambiguous.
			String strJoinFilter = " WHERE " + GetProjectOrTemplateIdColumn() + " = " + iProjectOrTemplateId + " ORDER BY " + IssueTypeName;
			SqlStatement sqlSelect = GetSelectStatement( strJoinFilter );
			
			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public DataResultTable SelectByIssueTypeNameInTheProject(int iProjectOrTemplateId, String strIssueTypeName)
		{
			// Values go in at the {0} and {1} placeholders rather than as literal text, and the
			// two parameters below are added in the same order as the placeholders.
			String strJoinFilter = " WHERE " + GetProjectOrTemplateIdColumn() + "={0}  AND " + IssueTypeName + "={1}  ORDER BY " + IssueTypeName;
			SqlStatement sqlSelect = GetSelectStatement( strJoinFilter );
			sqlSelect.AddDbParameter(new DbParameter(ProjectOrTemplateId, iProjectOrTemplateId));
			sqlSelect.AddDbParameter(new DbParameter(IssueTypeName, strIssueTypeName));

			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public DataResultTable SelectByDistinctIssueTypeName()
		{
			// Under the LEFT OUTER JOIN, an issue type with no matching row in the other table has
			// a NULL IsTemplate. NULL fails = 0, so that issue type is dropped, and each distinct
			// name among rows with IsTemplate 0 appears once.
			String strJoinFilter = " WHERE " + IsProjectTemplate + " = 0 ORDER BY " + IssueTypeName;
			SqlStatement sqlSelect = GetSelectDistinctStatement( strJoinFilter );
			
			return m_objDbProvider.SelectTable( sqlSelect );
		}

		public int Insert( String strName, String strDescription, int iProjectOrTemplateId )
		{
			// The id is drawn before the insert and returned, so the caller learns the new key.
			// The name is sized at 256 NVarChar and the description at 512.
			int iIssueTypeId = SequenceAccess.GetNextId( GetTableName(), m_objDbProvider );
			AddStatement addStatement = new AddStatement();  

			addStatement.SetTableName( GetTableName() );
			addStatement.AddDbParameter( new DbParameter( IssueTypeId, iIssueTypeId ) );
			addStatement.AddDbParameter( new DbParameter( IssueTypeName, DBTYPE.NVarChar, 256, strName ) );
			addStatement.AddDbParameter( new DbParameter( Description, DBTYPE.NVarChar, 512, strDescription ) );
			addStatement.AddDbParameter( new DbParameter( ProjectOrTemplateId, iProjectOrTemplateId ) );
			
			m_objDbProvider.Add( addStatement );
			return iIssueTypeId;
		}
		public void Update( int iIssueTypeId, String strName, String strDescription )
		{
			UpdateStatement updateStatement = new UpdateStatement();  
			updateStatement.SetTableName( GetTableName() );
			// Only the name and description change; the ProjectId set at insert stays as it was.
			updateStatement.SetCondition( IssueTypeId + " = " + iIssueTypeId );
			updateStatement.AddDbParameter(new DbParameter( IssueTypeName, DBTYPE.NVarChar, 256, strName ) );
			updateStatement.AddDbParameter(new DbParameter( Description, DBTYPE.NVarChar, 512, strDescription ) );
			
			m_objDbProvider.Update( updateStatement );
		}
		public void Delete( int iIssueTypeId )
		{
			DeleteStatement deleteStatement = new DeleteStatement();
			deleteStatement.SetTableName( GetTableName() );
			deleteStatement.SetCondition( IssueTypeId + " = " + iIssueTypeId );

			m_objDbProvider.Delete( deleteStatement );
		}
		public static string GetTableName()
		{
			return "ITA_IssueType";
		}
		public static string GetProjectOrTemplateIdColumn()
		{ 
			// Yields "ITA_IssueType.ProjectId".
			return (GetTableName() + "." + ProjectOrTemplateId);
		}

        private SqlStatement GetSelectStatement(string sqlJoinFilter)
        {
            StringBuilder stb = new StringBuilder("SELECT ");
            stb.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeId);
            stb.AppendFormat("{0}.{1} AS {1},", GetTableName(), IssueTypeName);
            stb.AppendFormat("{0}.{1} AS {1},", GetTableName(), Description);
            stb.AppendFormat("{0}.{1} AS {1},", GetTableName(), ProjectOrTemplateId);
            stb.AppendFormat("{0}.{1} AS {1} ", ProjectOrTemplateAccess.GetTableName(), IsProjectTemplate);

            // The outer join keeps issue types whose ProjectId has no match, with IsTemplate NULL.
            stb.AppendFormat(" FROM {0} LEFT OUTER JOIN {1} ON ", GetTableName(), ProjectOrTemplateAccess.GetTableName());
            stb.AppendFormat("{0}.ProjectId = {1}.ProjectId ", GetTableName(), ProjectOrTemplateAccess.GetTableName());

            // The fragment is appended as given, so it must begin with WHERE or be empty, and it
            // may end with ORDER BY.
            stb.AppendFormat(" {0} ", sqlJoinFilter);

            SqlStatement sqlSelect = new SqlStatement(stb);
            return sqlSelect;
        }

        private SqlStatement GetSelectDistinctStatement(string sqlJoinFilter)
        {
            StringBuilder stb = new StringBuilder("SELECT DISTINCT ");
            // Only the name is selected, so DISTINCT merges issue types that share a name across
            // different projects.
            stb.AppendFormat("{0}.{1} AS {1}", GetTableName(), IssueTypeName);

            stb.AppendFormat(" FROM {0} LEFT OUTER JOIN {1} ON ", GetTableName(), ProjectOrTemplateAccess.GetTableName());
            stb.AppendFormat("{0}.ProjectId = {1}.ProjectId ", GetTableName(), ProjectOrTemplateAccess.GetTableName());

            stb.AppendFormat(" {0} ", sqlJoinFilter);

            SqlStatement sqlSelect = new SqlStatement(stb);
            return sqlSelect;
        }
		#endregion Methods
	}
}
