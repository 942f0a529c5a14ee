/*
 * Reads, inserts and deletes rows of the ITA_License table, which pairs a license id with a serial
 * number. Lookups build SQL text directly and return the first matching DataRow or null. Insert
 * takes its id from SequenceAccess and requires the caller's transaction to be serializable.
 */
using System;
using System.Data;
using System.Text;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.DataAccess
{
	public class LicenseAccess
	{
		protected DbProvider m_objDbProvider;
		public DbProvider GetDbProvider()
		{
			return this.m_objDbProvider;
		}
		public LicenseAccess(DbProvider objDbProvider)
		{
			this.m_objDbProvider = objDbProvider;
		}

		public DataRow SelectById(int iLicenseId)
		{

			string tableName = this.GetTableName();
			string strColunms = this.GetColumnsString();

			string sqlStatement = "SELECT " + strColunms
				+ " FROM "
				+ tableName
				+ " WHERE LicenseId = " + iLicenseId
				;
			SqlStatement objSqlStatement = new SqlStatement(sqlStatement);
			DataTable objDataTable = this.m_objDbProvider.GetTable(objSqlStatement);
			// A null table and an empty result both give null, so callers cannot tell the two
			// apart.
			if(objDataTable != null && objDataTable.Rows.Count != 0)
			{
				return objDataTable.Rows[0];
			}
			return null;
		}

		public DataRow SelectBySerialNumber(string strSerialNumber)
		{
			string tableName = this.GetTableName();
			string strColunms = this.GetColumnsString();
			// Single quotes are doubled so the value stays inside the SQL literal, e.g. AB'12
			// becomes 'AB''12'. A null serial concatenates as an empty string, so the query
			// searches for ''.
			string strEscapedSerialNumber = (strSerialNumber == null) ? null : strSerialNumber.Replace("'", "''");

			string sqlStatement = "SELECT " + strColunms
				+ " FROM "
				+ tableName
				+ " WHERE SerialNo = '" + strEscapedSerialNumber + "'"
				;
			SqlStatement objSqlStatement = new SqlStatement(sqlStatement);
			DataTable objDataTable = this.m_objDbProvider.GetTable(objSqlStatement);
			if(objDataTable != null && objDataTable.Rows.Count != 0)
			{
				return objDataTable.Rows[0];
			}
			return null;
		}
		private string GetColumnsString()
		{
			StringBuilder strBuilder = new StringBuilder();

			// Joins the names of EnumLicenseColumnName values 0 and 1 with commas, then drops the
			// trailing comma, so the column list follows that enum's order.
			for(int i=0; i<2; i++)
			{
				strBuilder.Append( ((EnumLicenseColumnName)i).ToString() );
				strBuilder.Append(",");
			}
			strBuilder.Remove(strBuilder.Length-1,1);
			return strBuilder.ToString();
		}

		public DataTable GetList()
		{				
			string tableName = this.GetTableName();

			string sqlStatement = "SELECT LicenseId, SerialNo FROM ITA_License WHERE SerialNo IN(SELECT distinct SerialNo FROM ITA_License) ORDER BY LicenseId ASC";
			SqlStatement objSqlStatement = new SqlStatement(sqlStatement);
			DataTable objDataTable = this.m_objDbProvider.GetTable(objSqlStatement);
			return objDataTable;
		}
		public int Insert(string strSerialNumber)
		{
			//Serializable for .Net to access a ther SQL Server sequence generator
			this.m_objDbProvider.CheckIsCorrectIsolatonLevel(IsolationLevel.Serializable);
	
						
			// The id comes from SequenceAccess for this table name, is written as LicenseId and is
			// returned to the caller; the serial number is sent as an NVarChar parameter of length
			// 50.
			int iId = SequenceAccess.GetNextId(this.GetTableName(),this.m_objDbProvider);

			AddStatement objAddStatement = new AddStatement();
			objAddStatement.SetTableName(this.GetTableName());
			objAddStatement.AddDbParameter(new DbParameter(((EnumLicenseColumnName)EnumLicenseColumnName.LicenseId).ToString(), iId));
			objAddStatement.AddDbParameter(new DbParameter(((EnumLicenseColumnName)EnumLicenseColumnName.SerialNo).ToString(), DBTYPE.NVarChar, 50,strSerialNumber));

			this.m_objDbProvider.Add(objAddStatement);	
			return iId;
		}

		private string GetTableName()
		{				
			return "ITA_License";
		}

		public void Delete(int iLicenseId)
		{
			DeleteStatement objDeleteStatement = new DeleteStatement();
			objDeleteStatement.SetTableName(this.GetTableName());
			objDeleteStatement.SetCondition("LicenseId = "+ iLicenseId);

			this.m_objDbProvider.Delete(objDeleteStatement);			
		}
	}
}
