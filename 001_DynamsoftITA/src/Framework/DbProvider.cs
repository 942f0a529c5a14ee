/*
 * Wraps one database connection from a provider-specific backend and sends every add, update,
 * delete, read and select through that connection and the current transaction, if there is one.
 * Configuration comes from the constructor argument or, in the default constructor, from the
 * hosted or non-hosted config source. Selects run a reader through Read and copy its rows into a
 * DataResultTable, object arrays or a DataTable, then close the reader. Transactions are counted,
 * so nested Begin calls only raise a counter and only the outermost Commit commits. The counter is
 * shared by two modes: an IDbTransaction object, or T-SQL transaction statements sent through Run
 * after DTCBeginTransaction.
 */
using System;
using System.Data;
using System.Collections;
using Dynamsoft.ITA.Framework;
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
    /// Database Access Provider.<br/>
	/// </summary>
	/// <version>1.0.0.0</version>
    public class DbProvider : IDisposable
    {
        #region protected member variables
        /// <summary>
        /// Backend created once in Init from the config. It supplies the connection, builds
        /// commands and adapters, and carries out Add, AddReturnId, Update and Delete.
        /// </summary>
        private IDatabaseProvider m_objDatabaseProvider;
        /// <summary>
        /// The single connection used by every call on this instance. CloseConnection sets it to
        /// null, and after that BeginTransaction, CommitTransaction and RollbackTransaction skip
        /// their work because each checks it for null.
        /// </summary>
        private IDbConnection m_objConnection;
        /// <summary>
        /// True while a transaction begun through DTCBeginTransaction is open. It sends Commit and
        /// Rollback down the T-SQL path instead of m_objTransaction, and it is cleared when the
        /// outermost commit or any rollback finishes.
        /// </summary>
        private bool m_isUseDTCTransaction;
        /// <summary>
        /// Passed into every command creation so statements join the open transaction. It is null
        /// outside a transaction and for the whole of the T-SQL mode.
        /// </summary>
        private IDbTransaction m_objTransaction;   // only use one transaction.
        /// <summary>
        /// Nesting depth: each Begin call adds one and each Commit subtracts one, and the real
        /// commit runs only when the count reaches zero. For example, Begin, Begin, Commit, Commit
        /// commits once, on the second Commit.
        /// </summary>
        private int m_iBeginTransactionTimes; //the begin transaction times
        /// <summary>
        /// Copied from the config in Init and used only by GetConnectServerIP.
        /// </summary>
        private string m_strServerIP;
        /// <summary>
        /// Isolation level recorded by DTCBeginTransaction for the Check methods. It stays
        /// ReadCommitted until that method sets it.
        /// </summary>
        private System.Data.IsolationLevel m_objDTCIsolationLevel = System.Data.IsolationLevel.ReadCommitted;

        #endregion

        #region public DatabaseAccess default constructor
        /// <summary>
        /// Constructor.<br/>
        /// Parse database configuration and assign to the related member varaiables
        /// and create database provider.
        /// </summary>
        public DbProvider()
        {
            DbConfig objDbConfig;
            // Hosted deployments take the database settings from CommonHosted, and all others take
            // them from ConfigController.
            if (!CommonHosted.CheckIsHosted())
            {
                objDbConfig = ConfigController.GetDbConfigs().dbConfig;
            }
            else
            {
                objDbConfig = CommonHosted.GetITADBConfig();
            }
            this.Init(objDbConfig);

        }

        /// <summary>
        /// Overload constructor.<br/>
        /// Create Database provider by configuration from the parameters.
        /// </summary>
        /// <param name="objDbConfig">Database configuration structure</param>
        public DbProvider(DbConfig objDbConfig)
        {
            this.Init(objDbConfig);
        }
        #endregion

        public string GetConnectServerIP()
        {
            return this.m_strServerIP;
        }

        #region private void Init()
        /// <summary>
        /// Private method: Init the db provider by given dbConfig.<br/>
        /// </summary>
        /// <param name="objDbConfig"></param>
        private void Init(DbConfig objDbConfig)
        {
            m_strServerIP = objDbConfig.dbServerIP.Value;
            m_objDatabaseProvider = DbProviderFactory.CreateDbProvider(objDbConfig);
            try
            {

                // Only SystemException-derived failures are wrapped. They are rethrown as
                // ITAException with the original exception inside.
                m_objConnection = m_objDatabaseProvider.GetConnection();
            }
            catch (SystemException e)
            {
                throw new ITAException(" " + "connecting database", e);
            }
            //when a new instance of DbProvider be created auto to assign transaction and connection to null
            m_iBeginTransactionTimes = 0;
            m_objTransaction = null;
            m_isUseDTCTransaction = false;
            // The fields are reset before this check, so a new instance never starts inside a
            // transaction.
            AssertHelper.Assert(m_objConnection != null, "Connection cannot be null.");
        }
        #endregion

        #region database execute opreration functions

        #region public bool Add(SqlStatement objSqlStatement)
        /// <summary>
        /// Add a record into database.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>true: success, false: failed.</returns>
        public bool Add(AddStatement objSqlStatement)
        {
            // Add, AddReturnId, Update and Delete all pass the shared connection and the current
            // transaction to the backend. This lets them take part in any transaction begun on
            // this instance; the transaction argument is null when none is open and in the T-SQL
            // mode.
            return m_objDatabaseProvider.Add(m_objConnection, m_objTransaction, objSqlStatement);
        } 
        #endregion

        #region public long AddReturnId( SqlStatement objSqlStatement )
        /// <summary>
        /// Add a record into database.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>the id of the added record.</returns>
        public long AddReturnId(AddStatement objSqlStatement)
        {
            // Same routing as Add. The id comes from the backend.
            return m_objDatabaseProvider.AddReturnId(m_objConnection, m_objTransaction, objSqlStatement);
        }
        #endregion

        #region public bool Update(SqlStatement objSqlStatement)
        /// <summary>
        /// Update records.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>true: sucess, false: failed.</returns>
        public bool Update(UpdateStatement objSqlStatement)
        {
            // Same routing as Add, with the backend's bool result passed back unchanged.
            return m_objDatabaseProvider.Update(m_objConnection, m_objTransaction, objSqlStatement);
        } 
        #endregion

        #region public bool Delete(SqlStatement objSqlStatement)
        /// <summary>
        /// Delete specified records.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>true: success, false: false.</returns>
        public bool Delete(DeleteStatement objSqlStatement)
        {
            // Same routing as Add, with the backend's bool result passed back unchanged.
            return m_objDatabaseProvider.Delete(m_objConnection, m_objTransaction, objSqlStatement);
        } 
        #endregion

        #region public IDataReader  Read(SqlStatement objSqlStatement)
        /// <summary>
        /// Read data from database.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>execute_result</returns>
        public IDataReader Read(SqlStatement objSqlStatement)
        {
            // Read and the select, table and run methods below share the same two preconditions: a
            // non-null statement with non-empty SQL text.
            AssertHelper.Assert(objSqlStatement != null, "Parameter SqlStatement cannot be null.");
            AssertHelper.Assert((objSqlStatement.GetSql() != null && objSqlStatement.GetSql().Length > 0), "The parameter sql sequence is empty.");
            IDataReader objReader = null;
            // The command is bound to the shared connection and current transaction, so reads see
            // uncommitted changes made earlier in the same transaction.
            IDbCommand objCommand = m_objDatabaseProvider.CreateCommand(m_objConnection, m_objTransaction, objSqlStatement);

            AssertHelper.DebugWriteLine("Excute: IList DbProvider.Read() : " + objCommand.CommandText);
            if (objCommand != null)
            {
                try
                {
                    // The reader goes to the caller, who must close it. SelectTable(SqlStatement),
                    // Select, SelectAllTables and GetTable do so in their finally blocks.
                    objReader = objCommand.ExecuteReader();
                }
                catch (System.SystemException e)
                {
                    throw e;
                }
                finally
                {
                    // The parameters are cleared and the command is disposed as soon as
                    // ExecuteReader returns. Only the reader goes back to the caller.
                    objCommand.Parameters.Clear();
                    objCommand.Dispose();
                    objCommand = null;
                }
            }
            // Null when the backend returned no command. The select methods call Read() on this
            // result directly.
            return objReader;
        } 
        #endregion

        #region public DataResultTable SelectTable(IDataReader objDataReader)
        /// <summary>
        /// According to the given data reader to get data and build a table.
        /// </summary>
        /// <param name="objDataReader">IDataReader instance.</param>
        /// <returns>table built from the data reader.</returns>
        /// <remarks>Invoker should realse dataReader.this method is safe.when dataReader is null ext.if(objArrayList==null) will be true.</remarks>
        public DataResultTable SelectTable(IDataReader objDataReader)
        {
            DataResultTable objDataResultTable = new DataResultTable();
            // A null reader, or one with no rows, gives a table with no columns and no rows. The
            // reader is not closed here.
            if (objDataReader != null && objDataReader.Read())
            {
                // Column names are taken once, from the first row's schema, and every row is
                // filled by ordinal position.
                int iFieldCount = objDataReader.FieldCount;
                if (iFieldCount <= 0)
                {
                    throw new ITAException("Cannot get column.");
                }

                DataResultColumns objDataResultColumns = objDataResultTable.GetColumns();
                AssertHelper.Assert(objDataResultColumns.GetColumnCount() == 0, "DataResult columns default should be zero.");
                for (int i = 0; i < iFieldCount; i++)
                {
                    objDataResultColumns.AddColumn(objDataReader.GetName(i));
                }
                // The first row is copied outside the loop because Read() in the condition above
                // has already moved onto it. The while loop copies rows two onward; with three
                // rows, one is copied here and two in the loop.
                DataResultRow objRow = objDataResultTable.NewRow();
                for (int i = 0; i < iFieldCount; i++)
                {
                    // Values are stored as the reader returns them, so database nulls stay
                    // DBNull.Value. Select turns them into null instead.
                    objRow.SetValue(i, objDataReader.GetValue(i));
                }
                objDataResultTable.Add(objRow);
                while (objDataReader.Read())
                {
                    objRow = objDataResultTable.NewRow();
                    AssertHelper.Assert(objRow.GetColumns().GetColumnCount() == iFieldCount, "The length of DataResult columns in new DataResult drResult is invalid.");
                    for (int i = 0; i < iFieldCount; i++)
                    {
                        objRow.SetValue(i, objDataReader.GetValue(i));
                    }
                    objDataResultTable.Add(objRow);
                }
            }
            return objDataResultTable;
        } 
        #endregion

        #region public DataResultTable SelectTable(SqlStatement objSqlStatement)
        /// <summary>
        /// Get data set according to given SQL statement object.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>DataSet</returns>
        public DataResultTable SelectTable(SqlStatement objSqlStatement)
        {
            // Copies rows the same way as the reader overload, but runs the statement itself
            // through Read. It closes and disposes the reader in finally, even when copying
            // throws.
            AssertHelper.Assert(objSqlStatement != null, "Parameter SqlStatement cannot be null.");
            AssertHelper.Assert((objSqlStatement.GetSql() != null && objSqlStatement.GetSql().Length > 0), "The parameter sql sequence is empty.");
            AssertHelper.DebugWriteLine("Excute: DataResultTable DbProvider.SelectTable()");
            DataResultTable objDataResultTable = new DataResultTable();
            IDataReader objReader = null;
            try
            {
                objReader = this.Read(objSqlStatement);
                // When the query returns no rows, no columns are added and an empty table is
                // returned.
                if (objReader.Read())
                {
                    int iFieldCount = objReader.FieldCount;
                    if (iFieldCount <= 0)
                    {
                        throw new ITAException("Cannot get column.");
                    }
                    DataResultColumns objDataResultColumns = objDataResultTable.GetColumns();
                    AssertHelper.Assert(objDataResultColumns.GetColumnCount() == 0, "DataResult columns default should be zero.");
                    for (int i = 0; i < iFieldCount; i++)
                    {
                        objDataResultColumns.AddColumn(objReader.GetName(i));
                    }
                    DataResultRow objRow = objDataResultTable.NewRow();
                    for (int i = 0; i < iFieldCount; i++)
                    {
                        objRow.SetValue(i, objReader.GetValue(i));
                    }
                    objDataResultTable.Add(objRow);
                    // Later rows reuse the column set built from the first row. The assertion
                    // checks that each new row has the same width.
                    while (objReader.Read())
                    {
                        objRow = objDataResultTable.NewRow();
                        AssertHelper.Assert(objRow.GetColumns().GetColumnCount() == iFieldCount, "The length of DataResult columns in new DataResult drResult is invalid.");
                        for (int i = 0; i < iFieldCount; i++)
                        {
                            objRow.SetValue(i, objReader.GetValue(i));
                        }
                        objDataResultTable.Add(objRow);
                    }
                }
            }
            catch (SystemException e)
            {
                throw e;
            }
            finally
            {
                // The reader is closed and disposed on every path, success or exception.
                if (objReader != null)
                {
                    objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
            }
            return objDataResultTable;
        } 
        #endregion

        #region public IList Select(SqlStatement objSqlStatement)
        /// <summary>
        /// Get data set according to given SQL statement object.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>DataSet</returns>
        public IList Select(SqlStatement objSqlStatement)
        {
            AssertHelper.Assert(objSqlStatement != null, "Parameter SqlStatement cannot be null.");
            AssertHelper.Assert((objSqlStatement.GetSql() != null && objSqlStatement.GetSql().Length > 0), "The parameter sql sequence is empty.");
            AssertHelper.DebugWriteLine("Excute: IList DbProvider.Select()");

            // Returns one object[] per row, ordered as the reader returns them, without column
            // names. An empty result gives an empty list rather than an empty table.
            IList objArrayList = new ArrayList();

            IDataReader objReader = null;
            try
            {
                objReader = this.Read(objSqlStatement);

                while ( objReader.Read() )
                {
                    // The field count is read on every row, but all rows of one result set share
                    // it.
                    int iFieldCount = objReader.FieldCount;
                    object[] objRow = new object[iFieldCount];
                    for (int i = 0; i < iFieldCount; i++)
                    {
                        // Database nulls become C# null so callers can test for them with == null.
                        // For example, a row (5, DBNull) becomes {5, null}.
                        if (objReader.GetValue(i).Equals(System.DBNull.Value))
                        {
                            objRow[i] = null;
                        }
                        else
                        {
                            objRow[i] = objReader.GetValue(i);
                        }
                    }
                    objArrayList.Add(objRow);
                }

            }
            catch (SystemException e)
            {
                throw e;
            }
            finally
            {
                if (objReader != null)
                {
                    objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
            }
            return objArrayList;
        }
        #endregion

        #region public DataResultTable[] SelectAllTables(SqlStatement objSqlStatement)
        /// <summary>
        /// Get all tables according to given SQL statement object.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>DataResultTable collection.</returns>
        public DataResultTable[] SelectAllTables(SqlStatement objSqlStatement)
        {
            AssertHelper.Assert(objSqlStatement != null, "Parameter SqlStatement cannot be null.");
            AssertHelper.Assert((objSqlStatement.GetSql() != null && objSqlStatement.GetSql().Length > 0), "The parameter sql sequence is empty.");
            AssertHelper.DebugWriteLine("Excute: DataResultTable DbProvider.SelectTable()");

            // Collects a DataResultTable for each result set of a batch that returns several sets.
            ArrayList objArray = new ArrayList();
            IDataReader objReader = null;
            try
            {
                objReader = this.Read(objSqlStatement);
                // A do/while loop processes the first result set before NextResult is asked about
                // the next one.
                do
                {
                    // A result set with no rows adds no table. A table's position in the array
                    // therefore differs from its set's position in the batch whenever an earlier
                    // set is empty. For example, sets with 2, 0 and 3 rows give an array of two
                    // tables.
                    if (objReader.Read())
                    {
                        DataResultTable objDataResultTable = new DataResultTable();
                        int iFieldCount = objReader.FieldCount;
                        if (iFieldCount <= 0)
                        {
                            throw new ITAException("Cannot get column.");
                        }
                        DataResultColumns objDataResultColumns = objDataResultTable.GetColumns();
                        AssertHelper.Assert(objDataResultColumns.GetColumnCount() == 0, "DataResult columns default should be zero.");
                        for (int i = 0; i < iFieldCount; i++)
                        {
                            objDataResultColumns.AddColumn(objReader.GetName(i));
                        }
                        DataResultRow objRow = objDataResultTable.NewRow();
                        for (int i = 0; i < iFieldCount; i++)
                        {
                            objRow.SetValue(i, objReader.GetValue(i));
                        }
                        objDataResultTable.Add(objRow);
                        while (objReader.Read())
                        {
                            objRow = objDataResultTable.NewRow();
                            AssertHelper.Assert(objRow.GetColumns().GetColumnCount() == iFieldCount, "The length of DataResult columns in new DataResult drResult is invalid.");
                            for (int i = 0; i < iFieldCount; i++)
                            {
                                objRow.SetValue(i, objReader.GetValue(i));
                            }
                            objDataResultTable.Add(objRow);
                        }
                        objArray.Add(objDataResultTable);
                    }
                } while (objReader.NextResult());
            }
            catch (SystemException e)
            {
                throw e;
            }
            finally
            {
                if (objReader != null)
                {
                    objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
            }
            // The ArrayList is copied into a typed array, which is empty when no set had rows.
            return (DataResultTable[])objArray.ToArray(typeof(DataResultTable));
        }
        #endregion

        /// <summary>
        /// Get data according to given SQL statement object.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>DataTable</returns>
        public DataTable GetTable(SqlStatement objSqlStatement)
        {
            // Builds an ADO.NET DataTable with typed columns, for callers that need the standard
            // DataTable type instead of DataResultTable.
            AssertHelper.Assert(objSqlStatement != null, "Parameter SqlStatement cannot be null.");
            AssertHelper.Assert((objSqlStatement.GetSql() != null && objSqlStatement.GetSql().Length > 0), "The parameter sql sequence is empty.");
            AssertHelper.DebugWriteLine("Excute: DataTable DbProvider.GetTable()");
            DataTable objTable = new DataTable();
            IDataReader objReader = null;
            try
            {
                objReader = this.Read(objSqlStatement);
                // Columns are taken from the reader's schema before the first Read. A query with
                // no rows therefore still gives a table with all its columns, unlike SelectTable.
                int iFieldCount = objReader.FieldCount;
                if (iFieldCount <= 0)
                {
                    throw new ITAException("Cannot get column.");
                }

                DataColumnCollection objDataColumns = objTable.Columns;
                AssertHelper.Assert(objDataColumns.Count == 0, "Data columns default should be zero.");
                for (int i = 0; i < iFieldCount; i++)
                {
                    // Each column gets the reader's CLR field type, so cells keep that type.
                    // Database nulls are stored as DBNull.
                    objDataColumns.Add(objReader.GetName(i),objReader.GetFieldType(i) );
                }

                DataRow objDr = null;
                while(objReader.Read())
                {
                    objDr = objTable.NewRow();
                    AssertHelper.Assert(objDr.ItemArray.Length == iFieldCount, "The length of Data columns in new Data dr is invalid.");
                    for (int i = 0; i < iFieldCount; i++)
                    {
                        objDr[i] = objReader.GetValue(i);
                    }

                    objTable.Rows.Add(objDr);
                }
            }
            catch (SystemException e)
            {
                throw e;
            }
            finally
            {
                if (objReader != null)
                {
                    objReader.Close();
                    objReader.Dispose();
                    objReader = null;
                }
            }
            return objTable;
        }

        #region public int Run( SqlStatement objSqlStatement )
        /// <summary>
        /// No DataRetreived. eg: Insert, Update and Delete
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>rows have been changed.</returns>
        public int Run(SqlStatement objSqlStatement)
        {
            // Returns the affected-row count from ExecuteNonQuery, or 0 when the backend gives no
            // command. The T-SQL transaction mode also uses it to send its SET, BEGIN, COMMIT and
            // ROLLBACK statements.
            AssertHelper.Assert(objSqlStatement != null, "Parameter SqlStatement cannot be null.");
            AssertHelper.Assert((objSqlStatement.GetSql() != null && objSqlStatement.GetSql().Length > 0), "The parameter sql sequence is empty.");
            IDbCommand objCommand = m_objDatabaseProvider.CreateCommand(m_objConnection, m_objTransaction, objSqlStatement);
            int iRow = 0;
            if (objCommand != null)
            {
                try
                {
                    iRow = objCommand.ExecuteNonQuery();
                }
                catch (SystemException e)
                {
                    throw e;
                }
                finally
                {
                    // The command is cleaned up whether or not execution threw.
                    objCommand.Parameters.Clear();
                    objCommand.Dispose();
                    objCommand = null;
                }
            }
            return iRow;
        } 
        #endregion

        /// <summary>
        /// Create data adapter according to the SQL statement object.
        /// </summary>
        /// <param name="objSqlStatement">SQL statement object</param>
        /// <returns>IDataAdapter</returns>
        public IDataAdapter CreateDataAdapter(SqlStatement objSqlStatement)
        {
            // The command is bound to the current connection and transaction and is not disposed
            // here. Its lifetime goes with the returned adapter.
            IDbCommand objCommand = m_objDatabaseProvider.CreateCommand(m_objConnection, m_objTransaction, objSqlStatement);
            return m_objDatabaseProvider.CreateDataAdapter(objCommand);
        } 
        #endregion

        #region public void Dispose()
        /// <summary>
        /// Dispose the new/created connection and transaction if necessary.
        /// </summary>
        public void Dispose()
        {
            // Dispose only closes the connection. A second call does nothing more because
            // CloseConnection checks for null first.
            this.CloseConnection();
        } 
        #endregion

        #region public void CloseConnection()
        /// <summary>
        /// Close database connection.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (this.m_objConnection != null)
                {
                    // Close is called only when the connection is not already closed. The
                    // connection is then disposed either way and the field set to null.
                    if (this.m_objConnection.State != ConnectionState.Closed)
                    {
                        this.m_objConnection.Close();
                    }
                    this.m_objConnection.Dispose();
                    this.m_objConnection = null;
                }
            }
            catch (SystemException e)
            {
                throw e;
            }
            try
            {
                // The transaction object is disposed after the connection without a commit or
                // rollback call. m_iBeginTransactionTimes and m_isUseDTCTransaction keep their
                // values.
                if (this.m_objTransaction != null)
                {
                    this.m_objTransaction.Dispose();
                    this.m_objTransaction = null;
                }
            }
            catch (SystemException e)
            {
                throw e;
            }
        } 
        #endregion

        #region public void CheckConnectionIsOpen()
        /// <summary>
        /// Check if the database connection is opened.
        /// </summary>
        public void CheckConnectionIsOpen()
        {
            // Only checks the state and never opens the connection. BeginTransaction and
            // DTCBeginTransaction are the methods here that open it.
            AssertHelper.Assert(m_objConnection != null, "Connection cannot be null.");
            AssertHelper.Assert(m_objConnection.State == ConnectionState.Open, "Connection cannot be opened.");
        } 
        #endregion

        #region public void CheckIsCorrectIsolatonLevel(IsolationLevel il)
        /// <summary>
        /// Check if the isolation level of transaction meet the specified value.
        /// </summary>
        /// <param name="il">The specified isolation level.</param>
        public void CheckIsCorrectIsolatonLevel(IsolationLevel il)
        {
            // In the T-SQL mode the level recorded by DTCBeginTransaction is compared. Otherwise a
            // transaction object must exist and its own IsolationLevel must match.
            if (this.m_isUseDTCTransaction)
            {
                AssertHelper.Assert(this.m_objDTCIsolationLevel == il, string.Format("Transaction isolaton level must be {0}.", il.ToString()));
            }
            else
            {
                AssertHelper.Assert(this.m_objTransaction != null, "Transaction must be started.");
                AssertHelper.Assert(this.m_objTransaction.IsolationLevel == il, string.Format("Transaction isolaton level must be {0}.", il.ToString()));
            }
        } 
        #endregion

        #region public void CheckIsNotSerializable()
        /// <summary>
        /// Check api cannot be executed under a serializable transaction.
        /// </summary>
        public void CheckIsNotSerializable()
        {
            // Outside the T-SQL mode this check also fails when no transaction is open, so it
            // requires a transaction that is not serializable.
            if (this.m_isUseDTCTransaction)
            {
                AssertHelper.Assert(this.m_objDTCIsolationLevel != IsolationLevel.Serializable, "Transaction cannot be serializable.");
            }
            else
            {
                AssertHelper.Assert(this.m_objTransaction != null &&
                    this.m_objTransaction.IsolationLevel != IsolationLevel.Serializable, "Transaction cannot be serializable.");
            }
        }
        #endregion

        #region public void CheckTransactionIsStarted()
        /// <summary>
        /// Check api must be excuted under a transaction.
        /// </summary>
        public void CheckTransactionIsStarted()
        {
            // In the T-SQL mode no transaction object exists, so the mode flag alone counts as a
            // started transaction.
            if (this.m_isUseDTCTransaction)
            {
                return;
            }
            AssertHelper.Assert(this.m_objTransaction != null, "Transaction must be started.");
        }
        #endregion

        #region public void BeginTransaction()
        /// <summary>
        /// Start a transaction with isolation level ReadCommitted.
        /// </summary>
        public void BeginTransaction()
        {
            // Uses ReadCommitted when no isolation level is given.
            this.BeginTransaction(System.Data.IsolationLevel.ReadCommitted); 
        }
        #endregion

        #region public void BeginTransaction(IsolationLevel il)
        /// <summary>
        /// Start a transaction with specified isolation level.
        /// </summary>
        /// <param name="il">The specified isolation level.</param>
        public void BeginTransaction(System.Data.IsolationLevel il)
        {
            // Only the outermost call opens the connection and starts the transaction; nested
            // calls only raise the counter. The level passed to a nested call is ignored, so
            // Begin(Serializable) followed by Begin(ReadUncommitted) stays Serializable.
            if (this.m_objConnection != null && this.m_iBeginTransactionTimes == 0)
            {
                if (this.m_objConnection.State != ConnectionState.Open)
                {
                    this.m_objConnection.Open();
                }
                this.m_objTransaction = this.m_objConnection.BeginTransaction(il);
            }
            this.m_iBeginTransactionTimes++;
        } 
        #endregion

        #region public void CommitTransaction()
        /// <summary>
        /// Commit a transaction.
        /// </summary>
        public void CommitTransaction()
        {
            //decrement 1 in CommitTransaction() and before the times decrements is equal 0 . 
            this.m_iBeginTransactionTimes--;
            // The commit runs only when this decrement reaches zero. After two Begins, the first
            // Commit brings the count to 1 and returns, and the second brings it to 0 and commits.
            if (this.m_objConnection != null && this.m_iBeginTransactionTimes == 0)
            {
                try
                {
                    if (this.m_isUseDTCTransaction)
                    {
                       // In the T-SQL mode no transaction object exists, so the commit is sent as
                       // a statement on the same connection.
                       string strSQLText = "COMMIT TRANSACTION";
                       SqlStatement objSqlStatement = new SqlStatement(strSQLText);
                       this.Run(objSqlStatement);
                    }
                    else
                    {
                        AssertHelper.Assert(this.m_objTransaction != null, "Transaction cannot be null.");
                        this.m_objTransaction.Commit();
                    }
                }
                catch (SystemException)
                {
                    // The error is rethrown, but the finally block still clears the mode flag, the
                    // transaction and the counter. A failed commit therefore leaves no transaction
                    // recorded.
                    throw;
                }
                finally
                {
                    m_isUseDTCTransaction = false;
                    this.m_objTransaction = null;
                    this.m_iBeginTransactionTimes = 0;
                }
            }

        } 
        #endregion

        #region public void RollbackTransaction()
        /// <summary>
        /// Rollback a transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            // Rollback ignores nesting depth. One call at any level ends the whole transaction and
            // sets the counter to zero.
            if (this.m_objConnection != null && this.m_iBeginTransactionTimes > 0)
            {
                try
                {
                    if (this.m_isUseDTCTransaction)
                    {
                        // The T-SQL mode rolls back with a statement on the connection, the same
                        // way it commits.
                        string strSQLText = "ROLLBACK TRANSACTION";
                        SqlStatement objSqlStatement = new SqlStatement(strSQLText);
                        this.Run(objSqlStatement);
                    }
                    else
                    {
                        AssertHelper.Assert(this.m_objConnection != null && this.m_objTransaction != null, "Transaction cannot be null.");
                        this.m_objTransaction.Rollback();
                    }
                }
                catch (SystemException)
                {
                }
                finally
                {
                    // Errors from the rollback are dropped by the empty catch above. The state is
                    // cleared here in every case.
                    m_isUseDTCTransaction = false;
                    this.m_objTransaction = null;
                    this.m_iBeginTransactionTimes = 0;
                }
            }
        } 
        #endregion

        /// <summary>
        /// Starts a transaction by sending T-SQL statements through Run instead of creating an
        /// IDbTransaction, optionally as a distributed transaction. While the mode flag is set,
        /// later calls only raise the counter, which CommitTransaction and RollbackTransaction
        /// share with BeginTransaction.
        /// </summary>
        public void DTCBeginTransaction(System.Data.IsolationLevel il, bool isUseDistributedTransaction)
        {
            if (!m_isUseDTCTransaction)
            {
                // Statements are sent only when a connection exists and no transaction is nested
                // yet. The mode flag below is set in either case.
                if (this.m_objConnection != null && this.m_iBeginTransactionTimes == 0)
                {
                    if (this.m_objConnection.State != ConnectionState.Open)
                    {
                        this.m_objConnection.Open();
                    }

                    // The level is recorded for the Check methods even when none of the branches
                    // below matches it. Levels other than the four handled send no SET statement,
                    // and the session keeps its current level.
                    this.m_objDTCIsolationLevel = il;
                    if (il == System.Data.IsolationLevel.ReadCommitted)
                    {
                        string strSQLText = "SET TRANSACTION ISOLATION LEVEL READ COMMITTED";
                        SqlStatement objSqlStatement = new SqlStatement(strSQLText);
                        // The SET statement runs before BEGIN, so it applies to the session and
                        // therefore to the transaction that follows.
                        this.Run(objSqlStatement);
                    }
                    else if (il == System.Data.IsolationLevel.RepeatableRead)
                    {
                        string strSQLText = "SET TRANSACTION ISOLATION LEVEL REPEATABLE READ";
                        SqlStatement objSqlStatement = new SqlStatement(strSQLText);
                        this.Run(objSqlStatement);
                    }
                    else if (il == System.Data.IsolationLevel.Serializable)
                    {
                        string strSQLText = "SET TRANSACTION ISOLATION LEVEL SERIALIZABLE";
                        SqlStatement objSqlStatement = new SqlStatement(strSQLText);
                        this.Run(objSqlStatement);
                    }
                    else if (il == System.Data.IsolationLevel.ReadUncommitted)
                    {
                        string strSQLText = "SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED";
                        SqlStatement objSqlStatement = new SqlStatement(strSQLText);
                        this.Run(objSqlStatement);
                    }

                    if (isUseDistributedTransaction)
                    {
                        // With XACT_ABORT ON, SQL Server rolls back the whole transaction on a
                        // run-time error. Both statements go in one batch.
                        string strSQLText = "SET XACT_ABORT ON; BEGIN DISTRIBUTED TRANSACTION";
                        this.Run(new SqlStatement(strSQLText));
                    }
                    else
                    {
                        // A local T-SQL transaction. m_objTransaction stays null, so later
                        // commands are created without a transaction object.
                        string strSQLText = "BEGIN TRANSACTION";
                        this.Run(new SqlStatement(strSQLText));
                    }
                }
                // From here on, CommitTransaction and RollbackTransaction send T-SQL statements
                // instead of using m_objTransaction.
                m_isUseDTCTransaction = true;
            }
            // Counted the same way as BeginTransaction, so each call is matched by one
            // CommitTransaction.
            this.m_iBeginTransactionTimes++;
        }
    }
}
