/*
 * Reads the single stored SMTP configuration row and exposes its values through getters, falling
 * back to built-in values when no row exists. The send interval is stored as a minute count and is
 * also turned into its display label here.
 */
using System;
using System.Data ;
using System.Reflection;

using Dynamsoft.ITA.DataAccess ;
using Dynamsoft.ITA.Framework ;

namespace Dynamsoft.ITA.Business
{
	public class SmtpServerHosted
	{
		//instance fields
		private String m_strSmtpServerName ;
		private int m_iServerPort ;
		private String m_strReturnAddress ;
		private String m_strUserName ;
		private String m_strPassword;
		private int m_iConnectionTimeOut ;
		private String m_strServerInternal ;
		private int m_iServerInternal ;
        private int m_iAuthenticationType;  
        private String m_strSenderName;
		private int m_iMaxFailTimes;
		private DbProvider m_objDbProvider ;

		//properties
		public String GetSmtpServerName()
		{
			return m_strSmtpServerName ;
		}

		public int GetServerPort()
		{
			return m_iServerPort ;
		}

		public String GetReturnAddress()
		{
			return m_strReturnAddress ;
		}

		public String GetUserName()
		{
			return m_strUserName ;
		}

		public String GetPassword()
		{
			return m_strPassword;
		}

		public int GetConnectionTimeOut()
		{
			return m_iConnectionTimeOut ;
		}

		public String GetServerInternal()
		{
			return m_strServerInternal ;
		}

		public int GetIServerInternal()
		{
			return m_iServerInternal ;
		}

        public int GetSmtpAuthenticationType()
        {
            return m_iAuthenticationType;
        }

        public String GetSenderName()
        {
            return m_strSenderName;
        }

		public int GetMaxFailTimes()
		{
			return m_iMaxFailTimes ;
		}

		/// <summary>
		/// The assertion allows at most one configuration row. With no row, the server name
		/// literal, port 25, connection timeout 30, interval 1 ("Every Minute") and max fail times
		/// 5 are used. Return address, user name, password, sender name and authentication type
		/// then keep their field defaults of null or 0.
		/// </summary>
		public SmtpServerHosted(DbProvider objDbProvider)
		{
			try 
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				
				m_objDbProvider = objDbProvider ;
				
				//get the smtpServer configuration from database
				int iServerInternal;
				SmtpServerHostedAccess objSmtpServerHostedAccess = new SmtpServerHostedAccess(m_objDbProvider);
				DataResultTable objSmtpServerTable = null ;
				objSmtpServerTable = objSmtpServerHostedAccess.Select();
				AssertHelper.Assert(objSmtpServerTable.GetRows().Count<2, "General Configuration should be unique.");
				if (objSmtpServerTable == null || objSmtpServerTable.GetRows().Count <= 0)
				{
					m_strSmtpServerName = "smtp.servername.com";
					m_iServerPort = 25;
					m_iConnectionTimeOut = 30 ;
					m_strServerInternal = "Every Minute";
					m_iServerInternal = 1;
					m_iMaxFailTimes = 5;
				}
				else 
				{
					DataResultRow objSmtpServerRow = objSmtpServerTable.GetRow(0);

					m_strSmtpServerName = objSmtpServerRow.GetString(SmtpServerHostedAccess.SmtpServerName);
					m_iServerPort = objSmtpServerRow.GetInt32(SmtpServerHostedAccess.ServerPort);
					m_strReturnAddress = objSmtpServerRow.GetString(SmtpServerHostedAccess.ReturnAddress);
					m_strUserName = objSmtpServerRow.GetString(SmtpServerHostedAccess.UserName);
					m_strPassword = objSmtpServerRow.GetString(SmtpServerHostedAccess.Password);
					m_iConnectionTimeOut = objSmtpServerRow.GetInt32(SmtpServerHostedAccess.ConnectionTimeOut);
					iServerInternal = objSmtpServerRow.GetInt32(SmtpServerHostedAccess.ServerInternal);
					m_iAuthenticationType = objSmtpServerRow.GetInt32(SmtpServerHostedAccess.AuthenticationType);
					m_strSenderName = objSmtpServerRow.GetString(SmtpServerHostedAccess.SenderName);
					m_iMaxFailTimes = objSmtpServerRow.GetInt32(SmtpServerHostedAccess.MaxFailTimes);
					// The label is derived from the stored count before the count is kept. A
					// stored count other than 0, 1, 5, 10 or 30 throws, so the constructor fails
					// instead of keeping an unknown interval.
					m_strServerInternal = ChangeServerInternal(iServerInternal);
					m_iServerInternal = iServerInternal;
				}
			}
			catch (ITAException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
			catch(SystemException ex)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), ex.Message);
				throw ex;
			}
		}



		private int ChangeServerInternal(String strServerInternal)
		{
			int iServerInternal = 1 ;

			switch (strServerInternal) 
			{
				case "Never":
					iServerInternal = 0 ;
					break ;
				case "Every Minute":
					iServerInternal = 1 ;
					break ;
				case "Every 5 Minutes":
					iServerInternal = 5 ;
					break ;
				case "Every 10 Minutes":
					iServerInternal = 10 ;
					break ;
				case "Every 30 Minutes":
					iServerInternal = 30 ;
					break ;
				default :
					throw new ITAException(EnumITAException.enumSmtpServerInternalFormatError) ;
			}
			return iServerInternal ;
		}

		/// <summary>
		/// Maps a minute count to its label. 0 gives "Never", 1 gives "Every Minute", and 5, 10 and
		/// 30 give "Every N Minutes", e.g. 10 gives "Every 10 Minutes". Any other number throws
		/// enumSmtpServerValidFail.
		/// </summary>
		private String ChangeServerInternal(int iServerInternal)
		{
			String strServerInternal = "Never" ;

			switch (iServerInternal) 
			{
				case 0 :
					strServerInternal = "Never" ;
					break ;
				case 1 :
					strServerInternal = "Every Minute";
					break;
				case 5 :
					strServerInternal = "Every 5 Minutes";
					break;
				case 10 :
					strServerInternal = "Every 10 Minutes";
					break;
				case 30 :
					strServerInternal = "Every 30 Minutes";
					break;
				default :
					throw new ITAException(EnumITAException.enumSmtpServerValidFail) ;
			}
			return strServerInternal ;
		}
	}
}
