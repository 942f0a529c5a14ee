/*
 * Builds and runs SQL Server commands for insert, update and delete requests described by
 * statement objects, and creates new connections. Each write method turns the statement's
 * parameter names into SQL text whose values are bound as @-prefixed parameters. It then passes
 * that text and the same parameter collection to the private CreateCommand, which attaches the
 * parameters, enlists the optional transaction, and opens the connection if it is not already
 * open. Commands are disposed after each call, but connections and transactions are left as they
 * are for the caller to manage. The connection string is the one given to the constructor or, if
 * that is null or empty, is read from ConfigController the first time GetConnection runs.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Text;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Provider for SqlDatabase
	/// </summary>
	public class SqlDbProvider : IDatabaseProvider
	{
		/// <summary>
		/// Connection string used by GetConnection; it is filled from the database configuration on
		/// first use when the constructor received null or an empty string.
		/// </summary>
		private string m_strConnectString;
		/// <summary>
		/// constructor 
		/// </summary>
		public SqlDbProvider(string strConnectString)
		{
			m_strConnectString = strConnectString;
		}
		
		/// <summary>
		/// return a newly create connection
		/// </summary>
		public IDbConnection GetConnection()
		{
			IDbConnection dbConnection = null;
			try
			{
				// The configuration lookup only happens for a missing or empty string, and the
				// result is stored, so later calls skip the lookup.
				if (m_strConnectString == null || m_strConnectString == "")
				{
					// The configuration is read twice: once to check it for null and once to take
					// the connection string from it.
					if(ConfigController.GetDbConfigs() == null)
						throw new ITAException("Error in getting database configuration setting, please check the database configuration.");

					m_strConnectString = ConfigController.GetDbConfigs().dbConfig.dbConnectionString.Value;
				}

				// Constructing the SqlConnection does not open it; CreateCommand opens it later,
				// when a command is built on it.
				dbConnection = new SqlConnection(m_strConnectString);								
			}
			catch(SqlException exc)
			{
				// If the connection object already exists when a SqlException is caught, it is
				// closed if needed and disposed before the exception is passed on.
				if(dbConnection != null)
				{
					if(dbConnection.State != ConnectionState.Closed)
						dbConnection.Close();
					dbConnection.Dispose();
					dbConnection = null;
				}
				throw exc;
			}

			AssertHelper.Assert(dbConnection != null,"The connection cannot be null after a new connection is created.");

			return dbConnection;
		}
			
		
		/// <summary>
		/// add a row for specified table
		/// </summary>
		public bool Add(IDbConnection dbConnection, IDbTransaction dbTransaction, AddStatement sqlStatement)
		{
			// Requires a statement with a table name and at least one parameter; the parameter
			// names serve as both column names and placeholder names.
			AssertHelper.Assert(sqlStatement != null, "Parameter SqlStatement cannot be null.");
			AssertHelper.Assert(sqlStatement.GetTableName() != null && sqlStatement.GetTableName() != "", "Cannot get table name.");
			AssertHelper.Assert(sqlStatement.GetParamCollection() != null && sqlStatement.GetParamCollection().Count > 0, "Cannot find any column.");

			// Both builders start with a space, and each name is followed by a comma that is cut
			// after the loop. For example, parameters Name and Age give ' Name,Age' and '
			// @Name,@Age'.
			StringBuilder strColumn = new StringBuilder(" ");
			StringBuilder strVariables = new StringBuilder(" ");

			foreach(DbParameter param in sqlStatement.GetParamCollection())
			{
				strColumn.AppendFormat("{0},", param.GetParamName());
				strVariables.AppendFormat("@{0},", param.GetParamName());
			}

			strColumn.Remove(strColumn.Length-1, 1);
			strVariables.Remove(strVariables.Length-1,1);

			// With table Users this yields INSERT INTO Users ( Name,Age) VALUES( @Name,@Age).
			string strSql = string.Format("INSERT INTO {0} ({1}) VALUES({2})", sqlStatement.GetTableName(), 
				strColumn.ToString(), strVariables.ToString());

			AssertHelper.DebugWriteLine("------------>>"+strSql);

			// The same parameter collection is passed so that CreateCommand can bind each @name
			// placeholder to its value.
			IDbCommand dbCommand = CreateCommand(dbConnection, dbTransaction, CommandType.Text, strSql, sqlStatement.GetParamCollection());

			// The method returns true whenever no exception escapes; it does not report how many
			// rows were affected.
			if(dbCommand != null)
			{
				try
				{
					dbCommand.ExecuteNonQuery();					
				}
				catch(SystemException exc)
				{
					throw exc;
				}
				finally
				{
					// Only the command is released here. The connection and transaction stay as
					// they were, so the caller can reuse or close them.
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();
					dbCommand = null;
				}
			}
			return true;
		}


		/// <summary>
		/// add a row for specified table
		/// return the Identity value for the inserted row
		/// </summary>
		public long AddReturnId(IDbConnection dbConnection, IDbTransaction dbTransaction, AddStatement sqlStatement)
		{
			// Builds the same INSERT as Add, followed in the same batch by a SELECT of @@Identity,
			// the last identity value generated on the connection.
			AssertHelper.Assert(sqlStatement != null, "Parameter SqlStatement cannot be null.");
			AssertHelper.Assert(sqlStatement.GetTableName() != null && sqlStatement.GetTableName() != "", "Cannot get table name.");
			AssertHelper.Assert(sqlStatement.GetParamCollection() != null && sqlStatement.GetParamCollection().Count > 0, "Cannot find any column.");

			StringBuilder strColumn = new StringBuilder(" ");
			StringBuilder strVariables = new StringBuilder(" ");

			foreach(DbParameter param in sqlStatement.GetParamCollection())
			{
				strColumn.AppendFormat("{0},", param.GetParamName());
				strVariables.AppendFormat("@{0},", param.GetParamName());
			}

			strColumn.Remove(strColumn.Length-1, 1);
			strVariables.Remove(strVariables.Length-1,1);
			string strSql		= string.Format("INSERT INTO {0} ({1}) VALUES({2});Select @@Identity AS 'ID' ", 
				sqlStatement.GetTableName(), 
				strColumn.ToString(), 
				strVariables.ToString());

			AssertHelper.DebugWriteLine("------------>>"+strSql);
			IDbCommand dbCommand = CreateCommand(dbConnection, dbTransaction, 
				CommandType.Text, strSql, 
				sqlStatement.GetParamCollection());
			// Stays 0 when no command was created.
			long ID	= 0;
			if(dbCommand != null)
			{
				try
				{
					// ExecuteScalar returns the first column of the first row, here the ID column
					// of the second statement, which is then converted to a long.
					ID = Convert.ToInt64(dbCommand.ExecuteScalar());
				}
				catch(SystemException exc)
				{
					throw exc;
				}
				finally
				{
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();
					dbCommand = null;
				}
			}
			return ID;
		}

		/// <summary>
		/// update specified record fo specified table
		/// </summary>
		public bool Update(IDbConnection dbConnection, IDbTransaction dbTransaction, UpdateStatement sqlStatement)
		{			
			// Each parameter becomes a name=@name pair. For example, Name and Age give '
			// Name=@Name,Age=@Age' once the trailing comma is cut.
			AssertHelper.Assert(sqlStatement != null, "Parameter SqlStatement cannot be null.");
			AssertHelper.Assert(sqlStatement.GetTableName() != null && sqlStatement.GetTableName() != "", "Cannot get table name.");
			AssertHelper.Assert(sqlStatement.GetParamCollection() != null && sqlStatement.GetParamCollection().Count > 0, "Cannot find any column.");
			
			StringBuilder strColumnList = new StringBuilder(" ");

			foreach(DbParameter param in sqlStatement.GetParamCollection())
			{
				strColumnList.AppendFormat("{0}=@{0},", param.GetParamName());
			}


			strColumnList.Remove(strColumnList.Length-1, 1);

			// The condition text is inserted as given. A null or empty condition leaves out the
			// WHERE clause, so the SET applies to every row of the table.
			string strCondition = "";
			if(sqlStatement.GetCondition() != null && sqlStatement.GetCondition() != "")
			{
				strCondition = string.Format(" WHERE {0}", sqlStatement.GetCondition());
			}

			string strSql = string.Format("UPDATE {0} SET {1} {2}", sqlStatement.GetTableName(), strColumnList, strCondition);
				

			AssertHelper.DebugWriteLine("############>>"+strSql);

			IDbCommand dbCommand = CreateCommand(dbConnection, dbTransaction, CommandType.Text, strSql, sqlStatement.GetParamCollection());

			if(dbCommand != null)
			{
				try
				{
					dbCommand.ExecuteNonQuery();
				}
				catch(SystemException exc)
				{
					throw exc;
				}
				finally
				{
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();
					dbCommand = null;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Delete some records for specified table
		/// </summary>
		public bool Delete(IDbConnection dbConnection, IDbTransaction dbTransaction, DeleteStatement sqlStatement)
		{
			// Unlike Update, a condition is required here, so a DELETE without WHERE is never
			// built.
			AssertHelper.Assert(sqlStatement != null, "Parameter SqlStatement cannot be null.");
			AssertHelper.Assert(sqlStatement.GetTableName() != null && sqlStatement.GetTableName() != "", "Cannot get table name.");
			AssertHelper.Assert(sqlStatement.GetCondition() != null && sqlStatement.GetCondition() != "", "Cannot get condition.");

			string strSql = string.Format("DELETE FROM {0} WHERE {1}", sqlStatement.GetTableName(), sqlStatement.GetCondition());
			AssertHelper.DebugWriteLine("============>>"+strSql);

			// The parameter collection is not checked in this method; if it is null, CreateCommand
			// attaches no parameters.
			IDbCommand dbCommand = CreateCommand(dbConnection, dbTransaction, System.Data.CommandType.Text, strSql, sqlStatement.GetParamCollection());

			if(dbCommand != null)
			{
				try
				{
					dbCommand.ExecuteNonQuery();
				}
				catch(SystemException exc)
				{
					throw exc;
				}
				finally
				{
					dbCommand.Parameters.Clear();
					dbCommand.Dispose();
					dbCommand = null;
				}
			}
			
			return true;
		}


		/// <summary>
		/// Wraps a command in a SqlDataAdapter; the assertion requires a SqlCommand, the only kind
		/// of command this class creates.
		/// </summary>
		public System.Data.IDataAdapter CreateDataAdapter (IDbCommand a_sqlCmd)
		{
			AssertHelper.Assert(a_sqlCmd != null && a_sqlCmd is SqlCommand, "The parameter 'a_sqlCmd' is not correct.");
			return new SqlDataAdapter(a_sqlCmd as SqlCommand);				
		}


		/// <summary>
		/// use sqlStatement to create a new sqlCommand 
		/// </summary>
		public IDbCommand CreateCommand(IDbConnection dbConnection, IDbTransaction dbTransaction, SqlStatement sqlStatement)
		{
			// The statement's SQL is a format string whose {0}, {1}... slots are filled with the
			// @-prefixed parameter names in collection order. The result is run as text with those
			// parameters bound.
			AssertHelper.Assert(sqlStatement != null, "The parameter of SqlStatement cannot be null.");

			string strSql = GetExecutableSql(sqlStatement.GetSql(), sqlStatement.GetParamCollection());

			return CreateCommand(dbConnection, dbTransaction, CommandType.Text, strSql, sqlStatement.GetParamCollection());
		}



		/// <summary>
		/// All command paths pass through here. A transaction, if given, must be a SqlTransaction
		/// on this same connection.
		/// </summary>
		private IDbCommand CreateCommand(IDbConnection dbConnection, IDbTransaction dbTransaction, System.Data.CommandType a_objCmdType, string a_strCmdText, DbParamCollection a_arrDbParams)
		{
			AssertHelper.Assert(dbConnection != null,"dbConnection cannot be null..");
			AssertHelper.Assert(a_strCmdText != null && a_strCmdText.Length > 0, "The parameter 'a_strCmdText' is not correct.");
			AssertHelper.Assert((dbTransaction == null || dbTransaction is SqlTransaction), "DbTransaction must be a SqlTransaction.");
			AssertHelper.Assert((dbTransaction == null || dbTransaction.Connection == dbConnection), "DbTransaction Connection must equal to dbConnection.");

			IDbCommand dbCommand = null;
			try
			{
				dbCommand = new SqlCommand(a_strCmdText);
				dbCommand.Connection = dbConnection as SqlConnection;
				if(dbTransaction != null)
					dbCommand.Transaction = dbTransaction as SqlTransaction;
				dbCommand.CommandType = a_objCmdType;
				if(a_arrDbParams != null)
				{
					// AttachParameters adds the parameters to the command it receives and returns
					// that same command.
					dbCommand = AttachParameters(dbCommand,a_arrDbParams);
				}

				if(dbCommand.Connection.State != ConnectionState.Open)
					dbCommand.Connection.Open();

				// CommandTimeout is in seconds, so a command may run for five minutes before it
				// times out.
				dbCommand.CommandTimeout = 300;
			}
			catch(SqlException exc)
			{
				throw exc;
			}
			return dbCommand;
		}

		/// <summary>
		/// Converts the collection into SqlParameter objects and adds each one to the command. A
		/// null value is replaced with DBNull.Value, which ADO.NET sends as SQL NULL.
		/// </summary>
		private IDbCommand AttachParameters(IDbCommand sqlCmd, DbParamCollection dbParamCollection) 
		{			
			IDbDataParameter[] sqlParams = TranslateParameters(dbParamCollection);
			foreach (IDbDataParameter parameter in sqlParams) 
			{
				// Null values are sent as DBNull.
				if (parameter.Value == null) 
				{
					parameter.Value = DBNull.Value;
				}
				sqlCmd.Parameters.Add (parameter);
			}
			return sqlCmd;
		}

		/// <summary>
		/// convert DbParamCollection to IDbDataParameter[]
		/// </summary>
		private IDbDataParameter[] TranslateParameters(DbParamCollection dbParamCollection)
		{
			// One slot per parameter, filled in collection order.
			IDbDataParameter[] arrSqlParams = new SqlParameter[dbParamCollection.Count];

			int i = 0;
			foreach(DbParameter dbParam in dbParamCollection)
			{
				arrSqlParams[i++] = MakeParam(dbParam);
			}

			return arrSqlParams;
		}

		private IDbDataParameter MakeParam(DbParameter dbparam)
		{
			// SqlTypeConvert.From supplies the SqlDbType for the parameter's own type; name,
			// length, direction and value are passed through unchanged.
			return MakeParam(dbparam.GetParamName(),SqlTypeConvert.From(dbparam.GetParamType()),dbparam.GetLength(),dbparam.GetDirection(),dbparam.GetParamValue());
		}

		private IDbDataParameter MakeParam(string a_paramName, SqlDbType DbType, Int32 Size, ParameterDirection Direction, Object Value) 
		{
			// Return-value parameters keep their name as given, and all others get the @ prefix. A
			// size of 0 or less uses the constructor without a size.
			string strParamName			= Direction != ParameterDirection.ReturnValue ? GetParamName(a_paramName) : a_paramName;
			SqlParameter dbParam			= Size > 0 ? new SqlParameter(strParamName, DbType, Size) :  new SqlParameter(strParamName, DbType);
			
			dbParam.Direction			= Direction;
			// An output parameter with a null value is left without a value; in every other case
			// the value is copied.
			if (!(Direction == ParameterDirection.Output && Value == null))
				dbParam.Value			= Value;

			// Return the parameter
			return dbParam;
		}

		private string GetParamName(string paramName)
		{
			return string.Format("@{0}", paramName);
		}


		private string GetExecutableSql(string sql, DbParamCollection dbParamCollection)
		{
			string strExecutableSql = null;
			if(dbParamCollection != null && dbParamCollection.Count > 0)
			{
				string[] strParam = new string[dbParamCollection.Count];
				int i = 0;
				foreach(DbParameter param in dbParamCollection)
				{
					strParam[i++] = GetParamName(param.GetParamName());					
				}
				strExecutableSql = string.Format(sql, strParam);
			}
			else
			{
				strExecutableSql = sql;
			}

			return strExecutableSql;
		}
	}
}
