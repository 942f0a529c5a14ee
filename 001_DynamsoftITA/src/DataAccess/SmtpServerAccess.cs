/*
 * Stores and loads SMTP server settings in the ITA_SmtpServer table through a DbProvider passed to
 * the constructor. Insert takes the next id from SequenceAccess before writing the row and returns
 * that id, so callers learn the key without a second query. The two Update overloads rewrite a row
 * chosen by its id and differ only in whether UserName and Password are written. Select reads
 * through GetSelectStatement, whose aliases give the result columns the same names as the static
 * fields.
 */
using Dynamsoft.ITA.Framework;
using System.Text;

namespace Dynamsoft.ITA.DataAccess
{
	public class SmtpServerAccess
	{
		/// <summary>
		/// Column names, used as parameter names when writing and as aliases when reading, so one
		/// string identifies a column in both directions.
		/// </summary>
		public static string SmtpServerId = "SmtpServerId";
		public static string SmtpServerName = "SmtpServerName";
		public static string ServerPort = "ServerPort";
		public static string ReturnAddress = "ReturnAddress";
		public static string UserName = "UserName";
		public static string Password = "Password";
		public static string ConnectionTimeOut = "ConnectionTimeOut";
		public static string ServerInternal = "ServerInternal";
        public static string IsNeedSmtpAuthentication = "IsNeedSmtpAuthentication";
        public static string SenderName = "SenderName";
        public static string MaxFailTimes = "MaxFailTimes";
        public static string IsUseSSL = "IsUseSSL";
		private DbProvider m_objDbProvider;

		#region "公共方法"
        public DbProvider GetDbProvider()
        {
            return m_objDbProvider;
        }

		public SmtpServerAccess(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
		}

		/// <summary>
		/// There is no WHERE clause, so the result holds every stored server, or no rows if none
		/// has been stored.
		/// </summary>
		public DataResultTable Select()
		{
			SqlStatement objStatement = GetSelectStatement();
			return m_objDbProvider.SelectTable(objStatement);
		}

		public int Insert(string strSmtpServerName, int iServerPort, string strReturnAddress, string strUserName, string strPassword, int iConnectionTimeOut, int iServerInternal, bool isNeedSmtpAuthentication, string strSenderName, int iMaxFailTimes, bool isUseSSL)
		{
			// The key comes from SequenceAccess and is written explicitly as a parameter, so this
			// insert does not depend on the database to generate it.
			int iSmtpServerId = SequenceAccess.GetNextId(GetTableName(), m_objDbProvider);
			AddStatement objST = new AddStatement();
			objST.SetTableName(GetTableName());
			objST.AddDbParameter(new DbParameter(SmtpServerId, iSmtpServerId));
			// These NVarChar sizes match both Update overloads: 256 for names and credentials and
			// 512 for the return address.
			objST.AddDbParameter(new DbParameter(SmtpServerName, DBTYPE.NVarChar, 256, strSmtpServerName));
			objST.AddDbParameter(new DbParameter(ServerPort, iServerPort));
			objST.AddDbParameter(new DbParameter(ReturnAddress, DBTYPE.NVarChar, 512, strReturnAddress));
			objST.AddDbParameter(new DbParameter(UserName, DBTYPE.NVarChar, 256, strUserName));
			objST.AddDbParameter(new DbParameter(Password, DBTYPE.NVarChar, 256, strPassword));
			objST.AddDbParameter(new DbParameter(ConnectionTimeOut, iConnectionTimeOut));
			objST.AddDbParameter(new DbParameter(ServerInternal, iServerInternal));
            objST.AddDbParameter(new DbParameter(IsNeedSmtpAuthentication, isNeedSmtpAuthentication));
            objST.AddDbParameter(new DbParameter(SenderName, DBTYPE.NVarChar, 256, strSenderName));
            objST.AddDbParameter(new DbParameter(MaxFailTimes, iMaxFailTimes));
            objST.AddDbParameter(new DbParameter(IsUseSSL, isUseSSL));
			m_objDbProvider.Add(objST);
			return iSmtpServerId;
		}

		/// <summary>
		/// Leaves the stored UserName and Password unchanged, since neither is in the set list. Use
		/// the other overload to change them.
		/// </summary>
		public void Update(int iSmtpServerId, string strSmtpServerName, int iServerPort, string strReturnAddress, int iConnectionTimeOut, int iServerInternal, bool isNeedSmtpAuthentication, string strSenderName, int iMaxFailTimes, bool isUseSSL)
		{
			UpdateStatement objST = new UpdateStatement();
			objST.SetTableName(GetTableName());
			// The id is the condition and is also set to the same number, so the key of the
			// matched row stays the same.
			objST.SetCondition(SmtpServerId + " = " + iSmtpServerId);
			objST.AddDbParameter(new DbParameter(SmtpServerId, iSmtpServerId));
			objST.AddDbParameter(new DbParameter(SmtpServerName, DBTYPE.NVarChar, 256, strSmtpServerName));
			objST.AddDbParameter(new DbParameter(ServerPort, iServerPort));
			objST.AddDbParameter(new DbParameter(ReturnAddress, DBTYPE.NVarChar, 512, strReturnAddress));
			objST.AddDbParameter(new DbParameter(ConnectionTimeOut, iConnectionTimeOut));
			objST.AddDbParameter(new DbParameter(ServerInternal, iServerInternal));
            objST.AddDbParameter(new DbParameter(IsNeedSmtpAuthentication, isNeedSmtpAuthentication));
            objST.AddDbParameter(new DbParameter(SenderName, DBTYPE.NVarChar, 256, strSenderName));
            objST.AddDbParameter(new DbParameter(MaxFailTimes, iMaxFailTimes));
            objST.AddDbParameter(new DbParameter(IsUseSSL, isUseSSL));
			m_objDbProvider.Update(objST);
		}

		/// <summary>
		/// Same as the overload above, but it also writes UserName and Password, replacing the
		/// stored credentials with the given values.
		/// </summary>
		public void Update(int iSmtpServerId, string strSmtpServerName, int iServerPort, string strReturnAddress, string strUserName, string strPassword, int iConnectionTimeOut, int iServerInternal, bool isNeedSmtpAuthentication, string strSenderName, int iMaxFailTimes, bool isUseSSL)
		{
			UpdateStatement objST = new UpdateStatement();
			objST.SetTableName(GetTableName());
			objST.SetCondition(SmtpServerId + " = " + iSmtpServerId);
			objST.AddDbParameter(new DbParameter(SmtpServerId, iSmtpServerId));
			objST.AddDbParameter(new DbParameter(SmtpServerName, DBTYPE.NVarChar, 256, strSmtpServerName));
			objST.AddDbParameter(new DbParameter(ServerPort, iServerPort));
			objST.AddDbParameter(new DbParameter(ReturnAddress, DBTYPE.NVarChar, 512, strReturnAddress));
			objST.AddDbParameter(new DbParameter(UserName, DBTYPE.NVarChar, 256, strUserName));
			objST.AddDbParameter(new DbParameter(Password, DBTYPE.NVarChar, 256, strPassword));
			objST.AddDbParameter(new DbParameter(ConnectionTimeOut, iConnectionTimeOut));
			objST.AddDbParameter(new DbParameter(ServerInternal, iServerInternal));
            objST.AddDbParameter(new DbParameter(IsNeedSmtpAuthentication, isNeedSmtpAuthentication));
            objST.AddDbParameter(new DbParameter(SenderName, DBTYPE.NVarChar, 256, strSenderName));
            objST.AddDbParameter(new DbParameter(MaxFailTimes, iMaxFailTimes));
            objST.AddDbParameter(new DbParameter(IsUseSSL, isUseSSL));
			m_objDbProvider.Update(objST);
		}
		#endregion
		#region"私有方法"

		private static string GetTableName()
		{
			return "ITA_SmtpServer";
		}

		private SqlStatement GetSelectStatement()
		{
			// Each column is qualified by the table and aliased to its bare name. For example, the
			// ServerPort line yields "ITA_SmtpServer.ServerPort AS ServerPort,", which callers can
			// read back with the ServerPort field.
			StringBuilder objSB = new StringBuilder("SELECT ");
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), SmtpServerId);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), SmtpServerName);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), ServerPort);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), ReturnAddress);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), UserName);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), Password);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), ConnectionTimeOut);
			objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), ServerInternal);
            objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsNeedSmtpAuthentication);
            objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), SenderName);
            objSB.AppendFormat("{0}.{1} AS {1},", GetTableName(), IsUseSSL);
            // MaxFailTimes comes last, after IsUseSSL, and has no trailing comma. A column added
            // after it has to move the comma for the SELECT list to stay valid.
            objSB.AppendFormat("{0}.{1} AS {1}", GetTableName(), MaxFailTimes);
			objSB.AppendFormat(" FROM {0}", GetTableName());
			SqlStatement objST = new SqlStatement(objSB);
			return objST;
		}

		#endregion
	}
}
