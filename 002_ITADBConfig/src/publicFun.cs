/*
 * Serves as the entry point and shared helper set for a SQL Server database setup tool run during
 * install, uninstall or manual configuration. Main either parses a ";;"-separated command line and
 * hands the request to ITADBConfig, reporting the numeric result through the native SaveResult
 * export, or, with no arguments, opens the interactive configuration form. The helpers build
 * connection strings, open connections, create and drop databases, map a Windows or SQL login into
 * a database as db_owner, and choose the web server worker account that folder rights go to.
 * Static fields act as shared state: getLoginUser and readInstallConfig fill LoginUser,
 * loginPassword and the config values, and SetLoginUser and writeInstallConfig read them. Progress
 * text reaches the user through setLogInfo and the text box held in showinfoobj.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;

namespace ITADBConfig
{
	[Microsoft.VisualBasic.CompilerServices.StandardModule]
	internal sealed class publicFun
	{
		/// <summary>
		/// Native export that grants the given account access to a folder; GrantPermissions treats
		/// any positive return value as failure.
		/// </summary>
		[DllImport("CheckEnvironment.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetDirAccess([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string user);

		/// <summary>
		/// Native export that receives the outcome of a command-line run as text: the ITADBConfig
		/// return value, or "0" on a bad command line or an exception.
		/// </summary>
		[DllImport("CheckEnvironment.dll", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
		public static extern long SaveResult([MarshalAs(UnmanagedType.LPWStr)] string value);

		public const string cancelInstallLofInfo = "Canceling Dynamsoft Issue Tracking Anywhere Installation!";

		public const string cancelUninstallLofInfo = "Canceling Dynamsoft Issue Tracking Anywhere Uninstall!";

		public const string cancelInfo = "Are you sure you want to cancel?";

		public const string ITA = "Dynamsoft Issue Tracking Anywhere";

		/// <summary>
		/// Full connection string as read from the DbConfigure file by readInstallConfig; its other
		/// fields are cut out of this text.
		/// </summary>
		public static string dbConnection;

		public static string webhostName;

		public static string WebVirtualDir;

		/// <summary>
		/// Holds the raw Trusted_Connection value ("yes" or "no") cut from dbConnection, not an
		/// authenticationType value.
		/// </summary>
		public static string authentication;

		public static authenticationType dbAuthectication;

		/// <summary>
		/// Log target for setLogInfo; while it is null, log lines are dropped and not buffered.
		/// </summary>
		public static System.Windows.Forms.TextBox showinfoobj;

		private const long ERROR_SUCCESS = 0L;

		private const long SE_FILE_OBJECT = 1L;

		private const long DACL_SECURITY_INFORMATION = 4L;

		private const long SET_ACCESS = 2L;

		private const int SYNCHRONIZE = 1048576;

		private const int READ_CONTROL = 131072;

		private const int WRITE_DAC = 262144;

		private const int WRITE_OWNER = 524288;

		private const int STANDARD_RIGHTS_READ = 131072;

		private const int STANDARD_RIGHTS_WRITE = 131072;

		private const int DELETE = 65536;

		private const int GENERIC_ALL = 268435456;

		private const int GENERIC_EXECUTE = 536870912;

		private const int CONTAINER_INHERIT_ACE = 2;

		private const int OBJECT_INHERIT_ACE = 1;

		[DllImport("Advapi32.dll", EntryPoint = "BuildExplicitAccessWithNameA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern void BuildExplicitAccessWithName(object ea, [MarshalAs(UnmanagedType.VBByRefStr)] ref string TrusteeName, long AccessPermissions, int AccessMode, long Inheritance);

		[DllImport("Advapi32.dll", EntryPoint = "SetEntriesInAclA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern long SetEntriesInAcl(long CountofExplicitEntries, object ea, long OldAcl, long NewAcl);

		[DllImport("Advapi32.dll", EntryPoint = "GetNamedSecurityInfoA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern long GetNamedSecurityInfo([MarshalAs(UnmanagedType.VBByRefStr)] ref string ObjName, long SE_OBJECT_TYPE, long SecInfo, long pSid, long pSidGroup, long pDacl, long pSacl, long pSecurityDescriptor);

		[DllImport("Advapi32.dll", EntryPoint = "SetNamedSecurityInfoA", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern long SetNamedSecurityInfo([MarshalAs(UnmanagedType.VBByRefStr)] ref string ObjName, long SE_OBJECT, long SecInfo, long pSid, long pSidGroup, long pDacl, long pSacl);

		[DllImport("kernel32", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
		private static extern long LocalFree(long hMem);
				
		/// <summary>
		/// Login name shared across calls: getLoginUser sets it for Windows authentication,
		/// readInstallConfig sets it for SQL authentication, and SetLoginUser and
		/// writeInstallConfig read it.
		/// </summary>
		public static string LoginUser = "";

		/// <summary>
		/// Password paired with LoginUser; only meaningful for SQL authentication, where it goes
		/// into sp_addlogin, sp_password and the saved connection string.
		/// </summary>
		public static string loginPassword = "";

		public static string DatabaseServer = "";

		public static string DatabaseName = "";

		/// <summary>
		/// Accumulated log text; setLogInfo rewrites the whole text box from it each time, so it
		/// keeps growing for the life of the process.
		/// </summary>
		public static string strLogInfoString = "";

		/// <summary>
		/// Chooses between integrated Windows security (Trusted_Connection=yes) and a SQL login
		/// with user ID and password.
		/// </summary>
		public enum authenticationType
		{
			window = 0,
			sql = 1
		}

		private struct EXPLICIT_ACCESS
		{
			public long grfAccessPermissions;

			public long grfAccessMode;

			public long grfInheritance;

			public publicFun.TRUSTEE pTRUSTEE;
		}

		private struct TRUSTEE
		{
			public long pMultipleTrustee;

			public long MultipleTrusteeOperation;

			public long TrusteeForm;

			public long TrusteeType;

			public string ptstrName;
		}

		public struct website
		{
			public string name;

			public string comment;
		}

		[STAThread]
		public static void Main()
		{
			string s;
			IntPtr hwnd;
			string str;
			string result = null;
			try
			{
				// The whole command line arrives as one string, so fields are split by the ";;"
				// separator and not by spaces.
				s = Interaction.Command();
				string Install_Uninstall = "";
				str = "";
				IntPtr zero = new IntPtr(0);
				hwnd = zero;
				string database = "";
				string winname = "";
				string user = "";
				string password = "";
				if (!s.Equals(""))
				{
					string[] strArray = Strings.Split(s, ";;");
					// UBound of 5 or more means indexes 0 to 5 exist, i.e. at least six fields:
					// action;;window handle;;database;;second name;;user;;password. Extra fields
					// are ignored.
					if ((Information.UBound(strArray, 1) >= 5))
					{
						Install_Uninstall = strArray[0];
						str = strArray[1];
						database = strArray[2];
						winname = strArray[3];
						user = strArray[4];
						password = strArray[5];

						// The handle field is optional in effect: a non-numeric value leaves hwnd
						// as IntPtr.Zero, so no owner window is passed on.
						if (Information.IsNumeric(str))
						{
							zero = new IntPtr(Conversions.ToInteger(str));
							hwnd = zero;
						}

						// Matching is exact and case-sensitive; an action other than "install" or
						// "uninstall" leaves result null, and that null is what gets passed to
						// SaveResult.
						if (Install_Uninstall.Equals("install"))
						{										
                            ITADBConfig objITADBConfig = new ITADBConfig();
							long retv = objITADBConfig.ITAInstall(hwnd, database, winname, user, password);
							result = Convert.ToString(retv);
						}
						else if (Install_Uninstall.Equals("uninstall"))
						{
							ITADBConfig objITADBConfig = new ITADBConfig();
							long retv = objITADBConfig.ITAUnInstall(hwnd, database, winname, user, password);
							result = Convert.ToString(retv);
						}

						publicFun.SaveResult(result);
					}
					else
					{
						// Fewer than six fields: the caller still gets a "0" result so it is not
						// left without an answer.
						MessageBox.Show("Error :calling ITADBConfig.exe failed.", ITA,  MessageBoxButtons.OK, MessageBoxIcon.Hand);
						publicFun.SaveResult("0");
						return;
					}
				}
				else
				{
					// No arguments means a manual run: the configuration form opens modally with
					// operation type 2 and is disposed once it closes.
					frmInputDbInfo frmInputDbInfo = new frmInputDbInfo();
					frmInputDbInfo.operatType = 2;
					frmInputDbInfo.Text = "Configure Database Connection";
					frmInputDbInfo.ShowInTaskbar = true;
					frmInputDbInfo.ShowDialog();
					frmInputDbInfo.Dispose();
				}
			}
			catch (Exception exception)
			{
				// Any exception in either path is shown and reported as "0" through SaveResult,
				// matching the bad-argument case.
				ProjectData.SetProjectError(exception);
				MessageBox.Show(exception.Message, ITA, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				publicFun.SaveResult("0");
				ProjectData.ClearProjectError();
			}
		}

        /// <summary>
        /// Appends one line to the shared log and mirrors the whole log into the text box. For
        /// example, after "A" then "B" the box holds "A\r\nB". The return value is always null.
        /// </summary>
        public static object setLogInfo(string strInfo)
        {
            if ((showinfoobj != null))
            {
                // The first line is stored as is, so the log never starts with a blank line.
                if (!(String.CompareOrdinal(strLogInfoString, "") == 0))
                {
                    strLogInfoString = (strLogInfoString + ("\r\n" + strInfo));
                }
                else
                {
                    strLogInfoString = strInfo;
                }

                showinfoobj.Text = strLogInfoString;
                showinfoobj.Refresh();
                // Putting the caret at the end keeps the newest line in view.
                showinfoobj.SelectionStart = (strLogInfoString.Length);
            }
            object obj = null;
            return obj;
        }

        /// <summary>
        /// Opens a connection to the master database with the chosen authentication. The caller
        /// owns the open connection and must close it; on any failure the error is shown over HWND
        /// and null is returned.
        /// </summary>
        public static SqlConnection getSqlConnection(IWin32Window HWND, authenticationType authentication, string strServerName, string strUser, string strPwd)
        {
            try
            {
                string strConn;
                SqlConnection myConn;
                // No database argument is passed, so the connection string uses the "Master"
                // default.
                strConn = strCreateConnStirng(authentication, strServerName, strUser, strPwd);
                myConn = new SqlConnection(strConn);
                myConn.Open();

                if ((myConn.State != ConnectionState.Open))
                {
                    return null;
                }

                return myConn;
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                MessageBox.Show(HWND, exception1.Message, publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ProjectData.ClearProjectError();
            }

            return null;
        }

        /// <summary>
        /// Creates a database, optionally with a collation. The name is trimmed and every "]" is
        /// doubled so it stays inside one bracketed identifier, e.g. " a]b " becomes [a]]b].
        /// Returns false after showing the error.
        /// </summary>
        public static bool blnCreateDb(IWin32Window HWND, SqlConnection conn, string strDatabaseName, string strCollectionName)
        {
            try
            {
                string strSql;
                // A null collation is treated like an empty one, so no COLLATE clause is added.
                if (strCollectionName == null)
                {
                    strCollectionName = "";
                }

                strSql = ("CREATE Database [" + strDatabaseName.Trim().Replace("]", "]]") + "]");

                if (!strCollectionName.Equals(""))
                {
                    // The collation name is appended as given, with no brackets or quoting.
                    strSql = (strSql + (" COLLATE " + strCollectionName));
                }

                SqlCommand mySqlCommmand = new SqlCommand(strSql, conn);
                mySqlCommmand.ExecuteNonQuery();
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                MessageBox.Show(HWND, exception1.Message, ITA, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ProjectData.ClearProjectError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops a database using the same bracket quoting as blnCreateDb. Returns 1 on success, 2
        /// when the user chooses Retry, and 0 for Abort or Ignore, so callers can loop while the
        /// result is 2.
        /// </summary>
        public static int blnDeleteDb(IWin32Window HWND, SqlConnection conn, string strDatabase)
        {            
            try
            {
                string strSql;
                strSql = ("drop Database [" + strDatabase.Trim().Replace("]", "]]") + "]");
                SqlCommand mySqlCommmand = new SqlCommand(strSql, conn);
                mySqlCommmand.ExecuteNonQuery();
                return 1;
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                if ((MessageBox.Show(HWND, exception1.Message, ITA, MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Hand) == DialogResult.Retry))
                {
                    ProjectData.ClearProjectError();
                    return 2;
                }
                
                ProjectData.ClearProjectError();
            }

            return 0;                       
        }

        /// <summary>
        /// Builds an OLE-style connection string in a fixed order: Data Source, Database,
        /// Trusted_Connection, then User ID and Password for SQL logins. For example, SQL auth with
        /// server "srv", user "sa" and password "p" gives Data
        /// Source=srv;Database=Master;Trusted_Connection=no;User ID="sa";Password="p";.
        /// readInstallConfig parses by this exact layout.
        /// </summary>
        public static string strCreateConnStirng(authenticationType authentication, string strServerName, string strUser, string strPwd, string Database = "Master")
        {
            string str;
            str = "";
            str = "Data Source=";
            // A blank server name yields an empty string and not a partial connection string, so
            // opening a connection with it fails.
            if (strServerName.Trim().Equals(""))
            {
                return "";
            }

            str = (str + strServerName.Trim() + ";");
            str = (str + ("Database=" + Database + ";"));
            if (authentication == authenticationType.window)
            {
                str += ("Trusted_Connection=yes;");
            }
            else
            {
                str += ("Trusted_Connection=no;");
                // User and password are wrapped in double quotes so a ";" or "=" inside them does
                // not break the key/value list.
                str = (str + ("User ID=" + publicFun.EncodeString(strUser) + ";"));
                str = (str + ("Password=" + publicFun.EncodeString(strPwd) + ";"));
            }

            return str;
        }

        /// <summary>
        /// Doubles every double quote and wraps the result in quotes, e.g. ab"c becomes "ab""c".
        /// </summary>
        private static string EncodeString(string str)
        {
            str = str.Replace("\"", "\"\"");
            str = "\"" + str + "\"";
            return str;
        }

        /// <summary>
        /// Reverses only the quote doubling; the surrounding quotes must already be stripped, which
        /// readInstallConfig does with its Substring offsets.
        /// </summary>
        private static string DecodeString(string str)
        {
            str = str.Replace("\"\"", "\"");
            return str;
        }

        /// <summary>
        /// Checks that the server's major version is at least 8 by reading the ProductVersion row
        /// of xp_msver. Any error, including a missing row or an unparseable version, is written to
        /// the console and counts as false.
        /// </summary>
        public static bool CheckSQLRequirements(Form hwnd, SqlConnection Conn)
        {
            int SQLServerNo = -1;
            try
            {
                string sql;
                SqlCommand cmd = null;
                int SQLServerVersionNo;
                SqlDataReader dr = null;
                
                sql = string.Format("{0}", "USE master");
                cmd = new SqlCommand(sql, Conn);
                // The reader must be closed before the next command runs on the same connection.
                dr = cmd.ExecuteReader();
                dr.Close();
                
                sql = "EXEC xp_msver ProductVersion";
                cmd = new SqlCommand(sql, Conn);
                dr = cmd.ExecuteReader();
                dr.Read();
                // Column index 3 of the xp_msver row holds the version as text, e.g. "8.00.2039".
                string version = dr.GetString(3);
                dr.Close();

                // Takes the digits before the first dot, so "8.00.2039" gives 8 and "10.50.1600.1"
                // gives 10.
                SQLServerVersionNo = Int32.Parse(version.Substring(0, version.IndexOf(".")));

                if ((SQLServerVersionNo < 8))
                {                    
                    MessageBox.Show(hwnd, "SQL Server 2000 or above is required.", publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }

                return true;
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                Console.WriteLine("Check SQL Server Requirements failed: {0}", exception1.Message);
                ProjectData.ClearProjectError();
                return false;
            }
        }
        /// <summary>
        /// Encrypts text with RC2 and returns Base64. The key is the 16-byte MD5 hash of the key
        /// string's UTF-16 bytes; the IV is the IV string's raw UTF-16 bytes, two per character, so
        /// a 4-character IV string gives the 8 bytes of one RC2 block. Both strings must match
        /// those given to RC2Decrypt.
        /// </summary>
        public static String RC2Encrypt(String a_strText, String a_strKey, String a_strIV)
        {
            System.Security.Cryptography.RC2 DES = new System.Security.Cryptography.RC2CryptoServiceProvider();
            
            byte[] key;
            byte[] IV;

            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            key = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(a_strKey));
            IV = System.Text.Encoding.Unicode.GetBytes(a_strIV);

            byte[] inputByteArray; //holds our text
            // Plain text is encoded as UTF-16, which RC2Decrypt decodes with the same encoding.
            inputByteArray = System.Text.Encoding.Unicode.GetBytes(a_strText);

            System.IO.MemoryStream memstream = new System.IO.MemoryStream();
            // Key or IV problems raised by CreateEncryptor happen before the try block and reach
            // the caller.
            System.Security.Cryptography.CryptoStream cryptStream = new System.Security.Cryptography.CryptoStream(memstream, DES.CreateEncryptor(key, IV), System.Security.Cryptography.CryptoStreamMode.Write);
            
            String strRetVal = "";
            try
            {
                cryptStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block; without it the output would be cut
                // short.
                cryptStream.FlushFinalBlock();
                //return text as string

                byte[] cryptByteArray;
                cryptByteArray = memstream.ToArray();

                strRetVal = System.Convert.ToBase64String(cryptByteArray);

                // An exception during writing leaves strRetVal empty, so failure shows up as "".
                return strRetVal;
            }
            catch (System.Exception exc)
            {
            }
            finally
            {
                //Close our streams
                memstream.Close();
                cryptStream.Close();
            }
            return strRetVal;
        }
        /// <summary>
        /// Inverse of RC2Encrypt: same key hashing and IV bytes, Base64 input, UTF-16 output. A
        /// wrong key or IV usually fails at the padding check in FlushFinalBlock and returns "".
        /// </summary>
        public static String RC2Decrypt(String a_strText, String a_strKey, String a_strIV)
        {
            System.Security.Cryptography.RC2 DES;
            
            byte[] key;
            byte[] IV;
            
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            key = md5.ComputeHash(System.Text.Encoding.Unicode.GetBytes(a_strKey));
            IV = System.Text.Encoding.Unicode.GetBytes(a_strIV);

            byte[] inputByteArray = new byte[a_strText.Length + 1];
            DES = new System.Security.Cryptography.RC2CryptoServiceProvider();
            
            // Invalid Base64 throws here, outside the try block, so the caller sees that
            // exception.
            inputByteArray = System.Convert.FromBase64String(a_strText);

            System.IO.MemoryStream memstream = new System.IO.MemoryStream();
            System.Security.Cryptography.CryptoStream cryptStream = new System.Security.Cryptography.CryptoStream(memstream, DES.CreateDecryptor(key, IV), System.Security.Cryptography.CryptoStreamMode.Write);

            String strRetVal = "";
            try
            {
                cryptStream.Write(inputByteArray, 0, inputByteArray.Length);
                cryptStream.FlushFinalBlock();

                System.Text.Encoding encode = System.Text.Encoding.Unicode;
                strRetVal = encode.GetString(memstream.ToArray());

                return strRetVal;
            }
            catch (System.Exception exc)
            {
            }
            finally
            {
                memstream.Close();
                cryptStream.Close();
            }
            return strRetVal;
        }

        /// <summary>
        /// Decides which login will be mapped into the database. For Windows authentication it sets
        /// LoginUser directly. For SQL authentication with operateType 0 it shows the login dialog
        /// and returns false if that dialog is cancelled. Any other operateType keeps the current
        /// LoginUser and loginPassword.
        /// </summary>
        public static bool getLoginUser(Form Hwnd, authenticationType type, int operateType, string dbName, SqlConnection conn)
        {
            if ((type == authenticationType.window))
            {
                string user = null;
                // When the domain name equals the machine name the process is running under a
                // local account, so the local web server worker account is used.
                if ((String.CompareOrdinal(Environment.UserDomainName, Environment.MachineName) == 0))
                {
                    GetIISProcessUser(false, ref user);
                }
                else
                {
                    // In a domain the computer's own machine account is used, e.g. domain CORP and
                    // machine WEB01 give "CORP\WEB01$".
                    user = string.Format("{0}\\{1}$", Environment.UserDomainName, Environment.MachineName);
                }

                LoginUser = user;
            }
            else
            {
                if ((operateType == 0))
                {
                    frmInputDbLoginInfo frm = new frmInputDbLoginInfo();
                    frm.conn = conn;
                    frm.dbName = dbName;

                    if (frm.ShowDialog(Hwnd) == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Makes LoginUser a db_owner of dbname, creating the server login if needed. Returns 1 on
        /// success, 0 when the login dialog is cancelled or the user declines to retry, and 2 when
        /// the user asks to retry, so callers can loop on 2.
        /// </summary>
        public static int SetLoginUser(Form Hwnd, SqlConnection conn, authenticationType type, string dbname, int operateType)
        {
            int nRetVal;
            bool blnAdded;
            blnAdded = false;
            try
            {
                if (!getLoginUser(Hwnd, type, operateType, dbname, conn))
                {
                    nRetVal = 0;
                    return nRetVal;
                }

                SqlCommand cmd1 = new SqlCommand("USE MASTER", conn);
                cmd1.ExecuteNonQuery();
                // Quotes are doubled twice because the name sits in a literal inside the N'...'
                // statement given to sp_executesql. For example, O'Brien becomes O''''Brien here,
                // O''Brien in the inner statement, and the literal O'Brien there.
                string sql = "EXEC SP_executeSql N'sp_helplogins ''" + (LoginUser.Replace("'", "''''") + ("'''" + ""));
                SqlDataAdapter data_adapter = new SqlDataAdapter();
                DataSet dt = new DataSet();

                data_adapter.SelectCommand = new SqlCommand(sql, conn);

                data_adapter.Fill(dt);

                // No row from the first result set means the login does not exist yet: Windows
                // accounts are granted server access, SQL logins are created with loginPassword.
                if ((dt.Tables[0].Rows.Count == 0))
                {
                    if ((type == authenticationType.window))
                    {
                        cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_grantlogin ''" + (LoginUser.Replace("'", "''''") + ("'''" + "")), conn);
                    }
                    else
                    {
                        cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_addlogin ''" + (LoginUser.Replace("'", "''''") + ("'',''" + (loginPassword.Replace("'", "''''") + ("'''" + "")))), conn);
                    }

                    cmd1.ExecuteNonQuery();
                }
                else if ((dt.Tables[0].Rows.Count > 0))
                {
                    blnAdded = true;
                }

                // The following role and access calls act on the current database, so the
                // connection switches to dbname first.
                cmd1 = new SqlCommand("use [" + (dbname.Replace("]", "]]") + ("]" + "")), conn);
                cmd1.ExecuteNonQuery();

                // Removing role membership and access before granting them resets any existing
                // mapping. Each step has its own try so a step that fails, for example because the
                // user is not yet a member, does not stop the rest.
                try
                {
                    cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_droprolemember ''db_owner'',''" + (LoginUser.Replace("'", "''''") + ("'''" + "")), conn);
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception exception1)
                {
                    ProjectData.SetProjectError(exception1);
                    ProjectData.ClearProjectError();
                }

                try
                {
                    cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_revokedbaccess  ''" + (LoginUser.Replace("'", "''''") + ("'''" + "")), conn);
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception exception2)
                {
                    ProjectData.SetProjectError(exception2);
                    ProjectData.ClearProjectError();
                }

                try
                {
                    // The database user is created with the same name as the login.
                    cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_grantdbaccess  ''" + (LoginUser.Replace("'", "''''") + ("'',''" + (LoginUser.Replace("'", "''''") + ("'''" + "")))), conn);
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception exception3)
                {
                    ProjectData.SetProjectError(exception3);
                    ProjectData.ClearProjectError();
                }

                try
                {
                    cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_addrolemember ''db_owner'',''" + (LoginUser.Replace("'", "''''") + ("'''" + "")), conn);
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception exception4)
                {
                    ProjectData.SetProjectError(exception4);
                    ProjectData.ClearProjectError();
                }

                // For a login that already existed, a SQL login gets its password reset to
                // loginPassword; passing NULL as the old password avoids needing the current one.
                if (blnAdded)
                {
                    cmd1 = new SqlCommand("USE MASTER", conn);
                    cmd1.ExecuteNonQuery();

                    if ((type == authenticationType.sql))
                    {
                        cmd1 = new SqlCommand("EXEC SP_executeSql N'sp_password  NULL ,''" + (loginPassword.Replace("'", "''''") + ("'',''" + (LoginUser.Replace("'", "''''") + ("'''" + "")))), conn);
                        cmd1.ExecuteNonQuery();
                    }
                }

                nRetVal = 1;
                return nRetVal;
            }
            catch (Exception exception5)
            {
                ProjectData.SetProjectError(exception5);
                // Yes maps to 2 (retry) and No to 0; these are the only two buttons offered.
                int answer = (int)MessageBox.Show(exception5.Message + "\r\nDo you want to try again?", ITA, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (answer == (int)DialogResult.Yes)
                {
                    nRetVal = 2;
                    ProjectData.ClearProjectError();
                    return nRetVal;
                }
                else if (answer == (int)DialogResult.No)
                {
                    nRetVal = 0;
                    ProjectData.ClearProjectError();
                    return nRetVal;
                }

                ProjectData.ClearProjectError();
            }

            return 0;
        }

        /// <summary>
        /// Picks the account the web server runs its worker process under, based on the W3SVC
        /// MajorVersion registry value: 6 or higher gives NETWORK SERVICE, lower gives
        /// MACHINE\ASPNET. Returns false without touching user when the key cannot be read.
        /// Blncheck true suppresses the success log line.
        /// </summary>
        public static bool GetIISProcessUser(bool Blncheck, ref String user)
        {
            //IIS 5.0 has a local account with restricted rights to run the ASP.NET worker process: <ComputerName>\ASPNET
            String trustee_name_dotnet = string.Format("{0}\\{1}", Environment.MachineName, @"ASPNET");
            //IIS 6.0 runs using the network service local account: NT Authority\Network Service
            String trustee_name_60 = ("NT AUTHORITY\\" + "NETWORK SERVICE");
            RegistryKey service_key = null;

            String ComputerName = Environment.MachineName;

            int iMajorVersion = 5;

            try
            {
                
                // Opening the remote base key with the local machine's own name reads this
                // machine's HKEY_LOCAL_MACHINE hive.
                RegistryKey remote_Key = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, ComputerName);
                service_key = remote_Key.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\W3SVC\\Parameters");
                // A missing W3SVC parameters key is turned into an exception so it takes the same
                // logging and false-return path as any other registry failure.
                if (service_key == null)
                {
                    throw (new Exception("Failed ... IIS cannot be found. The Dynamsoft Issue Tracking Anywhere installation will be canceled."));
                }

                iMajorVersion = Conversions.ToInteger(service_key.GetValue("MajorVersion"));

                if (!Blncheck)
                {
                    setLogInfo("Checking for IIS Version ... Succeed.");
                }
 
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                Console.Out.Flush();
                setLogInfo("Failed ... IIS not found.");
                setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
                ProjectData.ClearProjectError();
                return false;
            }
            finally
            {
                // The subkey is closed on both the success and the failure path.
                if ((service_key != null))
                {
                    service_key.Close();
                }
            }

            if ((iMajorVersion >= 6))
            {
                user = trustee_name_60;
            }
            else
            {
                user = trustee_name_dotnet;
            }

            if ((String.Compare(user, "") == 0) | (user == null))
            {
                user = trustee_name_dotnet;
            }

            return true;
        }

        /// <summary>
        /// Asks before granting USER access to PATH. Answering No returns true, so declining is not
        /// treated as an error; only a positive SetDirAccess result or an exception returns false.
        /// </summary>
        public static bool GrantPermissions(Form HWND, string USER, string PATH)
        {
            string str = string.Format("In order to run Dynamsoft Issue Tracking Anywhere properly, {0} needs read/write permssion to {1}.{2}Set these permissions now?", USER, PATH, "\n\n");
            DialogResult Response = DialogResult.None;
            Response = MessageBox.Show(HWND, str, ITA, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

            if (Response == DialogResult.Yes)
            {
                //set the directory access
                try
                {
                    // Collapses doubled backslashes and drops one trailing backslash, e.g.
                    // "C:\\web\\" becomes "C:\web", before handing the path to the native call.
                    PATH = Strings.Replace(PATH, "\\\\", "\\");
                    if (String.CompareOrdinal(Strings.Right(PATH, 1), "\\") == 0)
                    {
                        PATH = Strings.Left(PATH, (PATH.Length - 1));
                    }

                    int dwRes = SetDirAccess(PATH, USER);

                    // A positive native result returns false with no log line, unlike the
                    // exception path, which logs the failure and the message.
                    if (dwRes > 0)
                    {
                        return false;
                    }

                    setLogInfo("Granting permissions on local folders ... Succeed.");
                }
                catch (Exception exception1)
                {
                    ProjectData.SetProjectError(exception1);
                    setLogInfo("Granting permissions on local folders ... Failed.");
                    setLogInfo("The Dynamsoft Issue Tracking Anywhere installation will be canceled.");
                    setLogInfo("    " + exception1.Message);
                    ProjectData.ClearProjectError();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads the DbConfigure XML from the application folder into the shared fields. Returns
        /// true only if every element was found and parsed; a missing file shows a message, a read
        /// error returns false silently, and a parse error shows its message.
        /// </summary>
        public static bool readInstallConfig()
        {
            string strContent = "";
            StreamReader myStreamReader = null;
            bool blnChanged = false;
            XmlDocument docConfig = new XmlDocument();
                        
            blnChanged = false;
                        
            try
            {
                string strFileName = Application.StartupPath + ("\\" + "DbConfigure");

                if (System.IO.File.Exists(strFileName))
                {
                    // The file is read as UTF-16, the encoding writeInstallConfig uses when saving
                    // it.
                    myStreamReader = new StreamReader(strFileName, Encoding.Unicode);
                    strContent = myStreamReader.ReadToEnd();
                }
                else
                {
                    MessageBox.Show("The DbConfigure file can not be found.:" + strFileName, publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            catch (Exception exception1)
            {
                ProjectData.SetProjectError(exception1);
                strContent = "";
                blnChanged = false;
                ProjectData.ClearProjectError();
            }
            finally
            {
                if ((myStreamReader != null))
                {
                    myStreamReader.Close();
                }
            }

            // Empty content, whether from an empty file or a read error, skips parsing and returns
            // false.
            if (!(String.CompareOrdinal(strContent, "") == 0))
            {
                try
                {
                    docConfig.LoadXml(strContent);

                    XmlElement eleDbConfig;
                    XmlElement elements;

                    eleDbConfig = (XmlElement)docConfig.GetElementsByTagName("dbConfig").Item(0);

                    elements = (XmlElement)eleDbConfig.GetElementsByTagName("DatabaseServer").Item(0);
                    DatabaseServer = elements.GetAttributeNode("value").Value;

                    elements = (XmlElement)eleDbConfig.GetElementsByTagName("dbConnectionString").Item(0);

                    string strConnection = elements.GetAttributeNode("value").Value;
                    dbConnection = strConnection;

                    // Adding 9 skips "Database=" (8 letters plus "="). For "Data
                    // Source=srv;Database=itadb;Trusted_Connection=no;..." the value up to the
                    // next ";" is "itadb".
                    strConnection = strConnection.Substring(dbConnection.IndexOf("Database") + 9);
                    DatabaseName = (strConnection.Substring(0, strConnection.IndexOf(";")));

                    // Adding 19 skips "Trusted_Connection=" (18 letters plus "="), leaving "yes"
                    // or "no".
                    strConnection = dbConnection.Substring(dbConnection.IndexOf("Trusted_Connection") + 19);
                    authentication = (strConnection.Substring(0, strConnection.IndexOf(";")));

                    if ((String.CompareOrdinal(authentication.Trim(), "no") == 0))
                    {
                        // Adding 8 skips "User ID=", leaving "\"sa\";Password=...". Password
                        // starts at index 5, so Substring(1, 5 - 3) takes the 2 characters between
                        // the quotes: sa.
                        strConnection = dbConnection.Substring(dbConnection.IndexOf("User ID") + 8);
                        LoginUser = (strConnection.Substring(1, strConnection.IndexOf("Password") - 3));
                        LoginUser = DecodeString(LoginUser);

                        // Adding 9 skips "Password=". With "\"p;w\";" (length 6), Substring(1, 6 -
                        // 3) takes "p;w" inside the quotes. This relies on Password being the last
                        // key, as strCreateConnStirng writes it.
                        strConnection = dbConnection.Substring(dbConnection.IndexOf("Password") + 9);
                        loginPassword = (strConnection.Substring(1, strConnection.Length - 3));
                        loginPassword = DecodeString(loginPassword);
                    }

                    // A missing element makes Item(0) null, so the next access throws and the
                    // whole read reports failure.
                    elements = (XmlElement)eleDbConfig.GetElementsByTagName("WebsiteName").Item(0);
                    webhostName = elements.GetAttributeNode("value").Value;

                    elements = (XmlElement)eleDbConfig.GetElementsByTagName("WebVirtualDirName").Item(0);
                    WebVirtualDir = elements.GetAttributeNode("value").Value;

                    blnChanged = true;
                }
                catch (Exception exception1)
                {
                    ProjectData.SetProjectError(exception1);
                    MessageBox.Show(exception1.Message, publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    blnChanged = false;
                    ProjectData.ClearProjectError();
                }
            }

            return blnChanged;
        }

        /// <summary>
        /// Writes the DbConfigure XML into installPath and returns 1 on success or 0 after showing
        /// the error. The connection string is built from the shared LoginUser and loginPassword,
        /// so those must already be set for SQL authentication. Any existing file is overwritten.
        /// </summary>
        public static int writeInstallConfig(authenticationType authentication, string strServerName, string strDatabase, string websiteName, string webVirtualDir, string installPath, int type)
        {
            StreamWriter myStreamWriter = null;
            int nRetVal;
            string strFile;            
            XmlDocument xmlDoc = new XmlDocument();

            try
            {
                // The declared encoding matches the UTF-16 writer used below, so the saved file
                // describes itself correctly.
                xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"Unicode\"?><dbConfigs><dbConfig/></dbConfigs>");

                XmlElement root = (XmlElement)xmlDoc.GetElementsByTagName("dbConfig").Item(0);

                XmlElement nodeElement;
                nodeElement = xmlDoc.CreateElement("dbType");

                XmlAttribute node;
                node = xmlDoc.CreateAttribute("value");
                nodeElement.Attributes.Append(node);
                node.Value = "SQL Server";
                root.AppendChild(nodeElement);

                nodeElement = xmlDoc.CreateElement("dbConnectionString");
                node = xmlDoc.CreateAttribute("value");
                nodeElement.Attributes.Append(node);
                node.Value = strCreateConnStirng(authentication, strServerName.Trim(), LoginUser, loginPassword, strDatabase.Trim());
                root.AppendChild(nodeElement);

                nodeElement = xmlDoc.CreateElement("DatabaseServer");
                node = xmlDoc.CreateAttribute("value");
                nodeElement.Attributes.Append(node);
                // The server name is stored untrimmed here, while the copy inside the connection
                // string is trimmed.
                node.Value = strServerName;
                root.AppendChild(nodeElement);

                nodeElement = xmlDoc.CreateElement("WebsiteName");
                node = xmlDoc.CreateAttribute("value");
                nodeElement.Attributes.Append(node);
                node.Value = websiteName;
                root.AppendChild(nodeElement);

                nodeElement = xmlDoc.CreateElement("WebVirtualDirName");
                node = xmlDoc.CreateAttribute("value");
                nodeElement.Attributes.Append(node);
                node.Value = webVirtualDir;
                root.AppendChild(nodeElement);

                nodeElement = xmlDoc.CreateElement("InstallPath");
                node = xmlDoc.CreateAttribute("value");
                nodeElement.Attributes.Append(node);
                // readInstallConfig looks in Application.StartupPath, so the file written here is
                // read back only when installPath names that folder.
                node.Value = installPath;
                root.AppendChild(nodeElement);

                string xmlString = xmlDoc.OuterXml;

                // The path gets single backslashes and exactly one trailing backslash, so the file
                // name can be appended directly.
                strFile = Strings.Replace(installPath, "\\\\", "\\");
                if ((String.CompareOrdinal(Strings.Right(strFile, 1), "\\") != 0))
                {
                    strFile = (strFile + "\\");
                }

                if (!System.IO.Directory.Exists(strFile))
                {
                    System.IO.Directory.CreateDirectory(strFile);
                }

                // The writer is closed in the finally block, which also flushes the text to disk.
                myStreamWriter = new StreamWriter(strFile + "DbConfigure", false, Encoding.Unicode);
                myStreamWriter.Write(xmlString);

                nRetVal = 1;
                return nRetVal;
            }
            catch (Exception exception1)
            {                
                ProjectData.SetProjectError(exception1);

                MessageBox.Show(exception1.Message, publicFun.ITA, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                nRetVal = 0;
                ProjectData.ClearProjectError();
                
            }
            finally
            {
                if ((myStreamWriter != null))
                {
                    myStreamWriter.Close();
                }
            }

            return nRetVal;
        }

        /// <summary>
        /// Returns the DNS host name, which can differ from the Environment.MachineName used
        /// elsewhere in this class.
        /// </summary>
        public static string GetComputerName()
        {
            return System.Net.Dns.GetHostName();
        }
    }
}
