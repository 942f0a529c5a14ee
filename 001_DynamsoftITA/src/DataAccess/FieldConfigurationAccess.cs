using System.Text;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Data access for the ITA_FieldConfiguration table, where each row links one field to an issue
	/// type, workflow state or transition. All SQL goes through the DbProvider given to the
	/// constructor.
	/// </summary>
	public class FieldConfigurationAccess
	{
		private DbProvider m_objDbProvider=null;

		public DbProvider GetDbProvider( )
		{
			return m_objDbProvider;
		}

		public FieldConfigurationAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		//select by iFieldConfigurationId
		public DataResultTable SelectById(int iFieldConfigurationId)
		{
			// The id is an int, so concatenating it into the filter always yields a numeric
			// literal; the same holds for the other id filters in this class.
			SqlStatement sqlStatement = GetSelectStatement (" Where " + FieldConfigurationId + " = " + iFieldConfigurationId);

			//execute , select
			return m_objDbProvider.SelectTable(sqlStatement);
		}

		//get field configuration set list
		//if enumFieldsConfigurationFromType = Transition , then iIssueTypeOrStateOrTransitionId is transition id  
		//if enumFieldsConfigurationFromType = State , then iIssueTypeOrStateOrTransitionId is state id  
		//if enumFieldsConfigurationFromType = Null , then iIssueTypeOrStateOrTransitionId is issuetype id  
		public DataResultTable GetList(EnumFieldsConfigurationFromType enumFieldsConfigurationFromType , int iIssueTypeOrStateOrTransitionId)
		{
			// The enum is cast to int because FromType is stored as its numeric value, matching
			// what Insert writes.
			SqlStatement sqlStatement = GetSelectStatement (" Where " + FromType + " = " + (int)enumFieldsConfigurationFromType + " and " + IssueTypeOrStateOrTransitionId + " = " + iIssueTypeOrStateOrTransitionId);

			//execute , select
			return m_objDbProvider.SelectTable(sqlStatement);	
		}

		//get field configuration set list sort by field name
		//if enumFieldsConfigurationFromType = Transition , then iIssueTypeOrStateOrTransitionId is transition id  
		//if enumFieldsConfigurationFromType = State , then iIssueTypeOrStateOrTransitionId is state id  
		//if enumFieldsConfigurationFromType = Null , then iIssueTypeOrStateOrTransitionId is issuetype id  
		public DataResultTable GetListSortByName(EnumFieldsConfigurationFromType enumFieldsConfigurationFromType , int iIssueTypeOrStateOrTransitionId)
		{
			// Uses an implicit join with ITA_Field so each row carries the field's Name and
			// CanAddRules. The explicit aliases keep the column names the same as in the plain
			// select, so callers can read either result the same way.
			string strSql  = "select ITA_FieldConfiguration." + FieldConfigurationId + " as FieldConfigurationId, ITA_FieldConfiguration." + FieldId
				+ " as FieldId, ITA_FieldConfiguration." + FromType + " as FromType," + "ITA_FieldConfiguration."
				+ IssueTypeOrStateOrTransitionId + " as IssueTypeOrStateOrTransitionId," + "ITA_FieldConfiguration."
				+ IssueTypeId + " as IssueTypeId, ITA_Field.Name as Name,ITA_Field.CanAddRules as CanAddRules from ITA_FieldConfiguration,ITA_Field where ITA_FieldConfiguration."
				+ FieldId + " =ITA_Field." + FieldId + " and ITA_FieldConfiguration." + FromType + " = " + (int)enumFieldsConfigurationFromType 
				+ " and ITA_FieldConfiguration." + IssueTypeOrStateOrTransitionId + " = " + iIssueTypeOrStateOrTransitionId + " Order By ITA_Field.Name";
			SqlStatement sqlStatement = new SqlStatement(strSql);

			//execute , select
			return m_objDbProvider.SelectTable(sqlStatement);	
		}

		//get field configuration set list without date fields, sort by field name
		//if enumFieldsConfigurationFromType = Transition , then iIssueTypeOrStateOrTransitionId is transition id  
		//if enumFieldsConfigurationFromType = State , then iIssueTypeOrStateOrTransitionId is state id  
		//if enumFieldsConfigurationFromType = Null , then iIssueTypeOrStateOrTransitionId is issuetype id  
		public DataResultTable GetListNoDateTypeSortByName(EnumFieldsConfigurationFromType enumFieldsConfigurationFromType , int iIssueTypeOrStateOrTransitionId)
		{
			// Same query as GetListSortByName, but it also excludes ITA_Field rows whose DataType
			// is 5 or 4. The method name says these are the date types, so the numbers must stay
			// in step with how DataType is stored.
			string strSql  = "select ITA_FieldConfiguration." + FieldConfigurationId + " as FieldConfigurationId, ITA_FieldConfiguration." + FieldId
				+ " as FieldId, ITA_FieldConfiguration." + FromType + " as FromType," + "ITA_FieldConfiguration."
				+ IssueTypeOrStateOrTransitionId + " as IssueTypeOrStateOrTransitionId," + "ITA_FieldConfiguration."
				+ IssueTypeId + " as IssueTypeId, ITA_Field.Name as Name,ITA_Field.CanAddRules as CanAddRules from ITA_FieldConfiguration,ITA_Field where ITA_FieldConfiguration."
				+ FieldId + " =ITA_Field." + FieldId + " and ITA_FieldConfiguration." + FromType + " = " + (int)enumFieldsConfigurationFromType 
				+ " and ITA_FieldConfiguration." + IssueTypeOrStateOrTransitionId + " = " + iIssueTypeOrStateOrTransitionId + " and (ITA_Field."
                + "DataType <> " + 5 + " and ITA_Field.DataType <> " + 4 + ") Order By ITA_Field.Name";
			SqlStatement sqlStatement = new SqlStatement(strSql);

			//execute , select
			return m_objDbProvider.SelectTable(sqlStatement);	
		}
		//get field configuration set list order by field name
		//if enumFieldsConfigurationFromType = Transition , then iIssueTypeOrStateOrTransitionId is transition id  
		//if enumFieldsConfigurationFromType = State , then iIssueTypeOrStateOrTransitionId is state id  
		//if enumFieldsConfigurationFromType = Null , then iIssueTypeOrStateOrTransitionId is issuetype id  
		public DataResultTable GetFieldList(EnumFieldsConfigurationFromType enumFieldsConfigurationFromType , int iIssueTypeOrStateOrTransitionId)
		{
			// Column names are not qualified here, so this relies on FromType and
			// IssueTypeOrStateOrTransitionId existing only in ITA_FieldConfiguration. If ITA_Field
			// ever gets a column with one of those names, the query becomes ambiguous.
			string strSql  = "select " + FieldConfigurationId + ",Name,CanAddRules from ITA_FieldConfiguration,ITA_Field where ITA_FieldConfiguration."
				+ FieldId + " =ITA_Field." + FieldId + " and " + FromType + " = " + (int)enumFieldsConfigurationFromType 
				+ " and " + IssueTypeOrStateOrTransitionId + " = " + iIssueTypeOrStateOrTransitionId + " Order By Name";
			SqlStatement sqlStatement = new SqlStatement(strSql);

			//execute , select
			return m_objDbProvider.SelectTable(sqlStatement);
		}


		//add new fieldConfiguration
		public int Insert(int iFieldId , EnumFieldsConfigurationFromType enumFieldsConfigurationFromType , int iIssueTypeOrStateOrTransitionId , int iIssueTypeId)
		{
			//FieldConfigurationId
			int iMaxId = SequenceAccess.GetNextId(GetTableName() , m_objDbProvider);
			//add
			AddStatement sqlStatement = new AddStatement( );			
			// The id comes from SequenceAccess rather than the database, so it must be taken
			// before the insert. It is returned to the caller so the new row can be referenced
			// without a second query.
			sqlStatement.SetTableName (GetTableName());

			sqlStatement.AddDbParameter (new DbParameter(FieldConfigurationId,iMaxId));
			sqlStatement.AddDbParameter (new DbParameter(FieldId,iFieldId));
			sqlStatement.AddDbParameter (new DbParameter(FromType,(int)enumFieldsConfigurationFromType));
			sqlStatement.AddDbParameter (new DbParameter(IssueTypeOrStateOrTransitionId,iIssueTypeOrStateOrTransitionId));
			sqlStatement.AddDbParameter (new DbParameter(IssueTypeId, iIssueTypeId));

			// An id taken from the sequence is spent whether or not this Add succeeds.
			m_objDbProvider.Add(sqlStatement);

			return iMaxId;

		}

		//delete fieldconfiguration by id
		public void Delete(int iFieldConfigurationId)
		{
			DeleteStatement sqlStatement = new DeleteStatement();
			sqlStatement.SetTableName (GetTableName());
			// Deletes at most the single row with this primary key; an id that doesn't exist
			// removes nothing.
			sqlStatement.SetCondition (FieldConfigurationId + " = " + iFieldConfigurationId);

			m_objDbProvider.Delete(sqlStatement);
		}

		//get table name 
		public static string GetTableName()
		{
			return "ITA_FieldConfiguration";
		}

		//build the select statement
		private SqlStatement GetSelectStatement (string sqlJoinFilter)
		{
			// Every column is qualified with the table name and aliased back to its bare name, so
			// a join placed in sqlJoinFilter cannot make the names ambiguous. sqlJoinFilter is
			// appended verbatim after FROM and must start with a space or a keyword such as "
			// Where ".
			StringBuilder sbExpression = new StringBuilder("SELECT ");
			sbExpression.AppendFormat("{0}.{1} AS {1},", GetTableName() , FieldConfigurationId); 
			sbExpression.AppendFormat("{0}.{1} AS {1},", GetTableName() , FieldId); 
			sbExpression.AppendFormat("{0}.{1} AS {1},", GetTableName() , FromType); 
			sbExpression.AppendFormat("{0}.{1} AS {1},", GetTableName() , IssueTypeOrStateOrTransitionId);
			sbExpression.AppendFormat("{0}.{1} AS {1}", GetTableName() , IssueTypeId);
			sbExpression.AppendFormat(" FROM {0} {1}", GetTableName() , sqlJoinFilter); 

			SqlStatement sqlStatement = new SqlStatement(sbExpression);
			return sqlStatement;
		}

		//fields
		public static string FieldConfigurationId = "FieldConfigurationId";
		/// <summary>
		/// These static strings are column names used to build SQL and to read result rows;
		/// renaming one changes both.
		/// </summary>
		public static string FieldId = "FieldId";
		public static string FromType = "FromType";
		public static string IssueTypeOrStateOrTransitionId = "IssueTypeOrStateOrTransitionId";
		public static string IssueTypeId = "IssueTypeId";
	}
}
