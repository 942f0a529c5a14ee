/*
 * Reads every row of tbSmtpServer with a fixed list of columns. Select asks GetSelectStatement for
 * the SQL and runs it on the provider passed to the constructor. The public static strings hold
 * the column names; each one is used both as the source column and as its alias, so callers read
 * result values with the same strings.
 */
using Dynamsoft.ITA.Framework ;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
    /// <summary>
    /// Summary description for SmtpServer.
    /// </summary>

    public class SmtpServerHostedAccess
    {
        /// <summary>
        /// Provider used by Select and exposed through GetDbProvider so callers can run other
        /// statements on it.
        /// </summary>
        private DbProvider m_objDbProvider;

        public DbProvider GetDbProvider()
        {
            return m_objDbProvider ;
        }

        //Create a new SmtpServer table access.
        public SmtpServerHostedAccess(DbProvider objDbProvider)
        {
            m_objDbProvider = objDbProvider;
        }

        //Select data.
        public DataResultTable Select()
        {
            SqlStatement objSqlStatement  = GetSelectStatement( );
            return m_objDbProvider.SelectTable( objSqlStatement );
        }

        /// <summary>
        /// The single place that holds the table name, used in every column prefix and in the FROM
        /// clause.
        /// </summary>
        private static string GetTableName( )
        {
            return "tbSmtpServer";
        }

        /// <summary>
        /// No WHERE clause is added, so the statement returns all configured servers.
        /// </summary>
        private SqlStatement GetSelectStatement( )
        {
            System.Text.StringBuilder strSqlStatement = new StringBuilder("SELECT ");

            // Each column becomes "table.column AS column,", for example
            // "tbSmtpServer.SmtpServerId AS SmtpServerId,", which keeps the result names equal to
            // the static fields.
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  SmtpServerId);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  SmtpServerName);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  ServerPort);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  ReturnAddress);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  UserName);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  Password);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  ConnectionTimeOut);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  ServerInternal);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  AuthenticationType);
            strSqlStatement.AppendFormat("{0}.{1} AS {1},", GetTableName( ),  SenderName);
            // The last column has no trailing comma so the FROM clause can follow it directly; a
            // column added after this one must add a comma here.
            strSqlStatement.AppendFormat("{0}.{1} AS {1}", GetTableName( ),  MaxFailTimes);
        
            strSqlStatement.AppendFormat( " FROM {0}", GetTableName());

            SqlStatement objSqlStatement = new SqlStatement( strSqlStatement );
            return objSqlStatement;
        }
        //Columns in table.
        public static string SmtpServerId = "SmtpServerId";
        public static string SmtpServerName = "SmtpServerName";
        public static string ServerPort = "ServerPort" ;
        public static string ReturnAddress = "ReturnAddress";
        public static string UserName = "UserName";
        public static string Password = "Password";
        public static string ConnectionTimeOut = "ConnectionTimeOut";
        /// <summary>
        /// The field is named ServerInternal but holds the column name "ServerInterval"; callers
        /// must read that column through this field.
        /// </summary>
        public static string ServerInternal = "ServerInterval";
        public static string AuthenticationType = "AuthenticationType";
        public static string SenderName = "SenderName";
        public static string MaxFailTimes = "MaxFailTimes";
    }
}
