/*
 * Holds the outgoing mail server settings, stored as a single database row. The constructor loads
 * that row, or falls back to built-in defaults when none exists. SetSmtpServerInfo trims and
 * validates new values, converts the interval label to its number, updates the existing row or
 * inserts the first one, and commits; only then does it copy the values into the fields the
 * getters return. The interval is kept both as a label and as a number; the two
 * ChangeServerInternal overloads convert between them and accept only Never, 1, 5, 10 and 30. The
 * IsValid methods report failure by throwing ITAException with a specific code rather than by
 * returning a value.
 */
using System;

using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// SmtpServer class.
	/// </summary>
	public class SmtpServer
	{
		private string  m_strSmtpServerName;
		private int     m_iServerPort;
		private string  m_strReturnAddress;
		private string  m_strUserName;
		private string  m_strPassword;
		private int 	m_iConnectionTimeOut;
		private string  m_strServerInternal;
		/// <summary>
		/// Numeric form of m_strServerInternal (0, 1, 5, 10 or 30); the constructor and the setter
		/// assign both together.
		/// </summary>
		private int 	m_iServerInternal;
		private bool   m_isNeedSmtpAuthentication;
		private string  m_strSenderName;
		private int     m_iMaxFailTimes;
        private bool    m_isUseSSL;

		private DbProvider m_objDbProvider;

		/// <summary>
		/// Gets Smtp Server name.
		/// </summary>
		/// <returns>Smtp Server name.</returns>
		public string GetSmtpServerName()
		{
			return m_strSmtpServerName;
		}	

		/// <summary>
		/// Gets Server port.
		/// </summary>
		/// <returns>Server port.</returns>
		public int GetServerPort()
		{
			return m_iServerPort;
		}	

		/// <summary>
		/// Gets Return address.
		/// </summary>
		/// <returns>Return address.</returns>
		public string GetReturnAddress()
		{
			return m_strReturnAddress;
		}		

		/// <summary>
		/// Gets User name.
		/// </summary>
		/// <returns>User name.</returns>
		public string GetUserName()
		{
			return m_strUserName;
		}	

		/// <summary>
		/// Gets Password.
		/// </summary>
		/// <returns>Password.</returns>
		public string GetPassword()
		{
			return m_strPassword;
		}

		/// <summary>
		/// Gets Connection timeout.
		/// </summary>
		/// <returns>Connection timeout.</returns>		
		public int GetConnectionTimeOut()
		{
			return m_iConnectionTimeOut;
		}

		/// <summary>
		/// Gets Server Internal.
		/// </summary>
		/// <returns>Server Internal.</returns>		
		public string GetServerInternal()
		{
			return m_strServerInternal;
		}

		public int GetIServerInternal()      
		{
			return m_iServerInternal;
		}
			
		public bool GetIsNeedSmtpAuthentication()      
		{
			return m_isNeedSmtpAuthentication;
		}		
        		
		public string GetSenderName()      
		{
			return m_strSenderName;
		}

		public int GetMaxFailTimes()      
		{
			return m_iMaxFailTimes;
		}

		public bool GetUseSSL()
		{
			return m_isUseSSL;
		}


		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="objDbProvider"> DataBase Provider.</param>
		public SmtpServer( DbProvider objDbProvider )
		{
			try
			{
                AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				
				m_objDbProvider = objDbProvider;

				int iServerInternal;

				//  if there's a record, get it; if there's none, use default values.
				DataResultTable dtResultTable = null;
				SmtpServerAccess objSmtpServerAccess = new SmtpServerAccess( m_objDbProvider );
				dtResultTable = objSmtpServerAccess.Select();
                AssertHelper.Assert(dtResultTable.GetRows().Count < 2, "General Configuration should be unique.");

				// With no stored row, defaults apply: port 25, a timeout of 30, every minute, a
				// fail limit of 5 and SSL off. Return address, user name, password and sender name
				// stay null, and authentication stays false.
				if ( null == dtResultTable || dtResultTable.GetRows().Count <= 0 )
				{
					m_strSmtpServerName = "smtp.servername.com";
					m_iServerPort = 25;
					m_iConnectionTimeOut = 30;
					m_strServerInternal = "Every Minute";
					m_iServerInternal = 1;
					m_iMaxFailTimes = 5;
					m_isUseSSL = false;
				}
				else
				{
					DataResultRow drGeneralConfiguration = dtResultTable.GetRow( 0 );
					m_strSmtpServerName = drGeneralConfiguration.GetString( SmtpServerAccess.SmtpServerName );
					m_iServerPort = drGeneralConfiguration.GetInt32( SmtpServerAccess.ServerPort );
					m_strReturnAddress = drGeneralConfiguration.GetString( SmtpServerAccess.ReturnAddress );
					m_strUserName = drGeneralConfiguration.GetString( SmtpServerAccess.UserName );
					m_strPassword = drGeneralConfiguration.GetString( SmtpServerAccess.Password );
					m_iConnectionTimeOut = drGeneralConfiguration.GetInt32( SmtpServerAccess.ConnectionTimeOut );
					iServerInternal = drGeneralConfiguration.GetInt32( SmtpServerAccess.ServerInternal );
					m_isNeedSmtpAuthentication = drGeneralConfiguration.GetBoolean( SmtpServerAccess.IsNeedSmtpAuthentication );
					m_strSenderName = drGeneralConfiguration.GetString( SmtpServerAccess.SenderName );
					m_iMaxFailTimes = drGeneralConfiguration.GetInt32( SmtpServerAccess.MaxFailTimes );
					// The stored number is turned into its label, so a value other than 0, 1, 5,
					// 10 or 30 makes the constructor throw enumSmtpServerValidFail, which is
					// logged and rethrown below.
					m_strServerInternal = ChangeServerInternal( iServerInternal );
					m_iServerInternal = iServerInternal;
                    m_isUseSSL = drGeneralConfiguration.GetBoolean(SmtpServerAccess.IsUseSSL);
				}				
			}
			catch( ITAException ex )
			{				
				LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
				throw ex;
			}
			catch( SystemException ex )
			{					
				// The constructor only logs and rethrows, so a failed load produces no instance.
				LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
				throw ex;
			}
		}

		/// <summary>
		/// Sets Smtp server info.
		/// </summary> 
		/// <param name="strSmtpServerName">Smtp Server Name.</param>
		/// <param name="iServerPort">Server Port.</param>
		/// <param name="strReturnAddress">Return Address.</param>
		/// <param name="strUserName">User Name.</param>
		/// <param name="strPassword">Password.</param>
		/// <param name="iConnectionTimeOut">Connection timeout.</param>
		/// <param name="strServerInternal">Server Internal</param>
		public void SetSmtpServerInfo( string strSmtpServerName, int iServerPort, string strReturnAddress, string strUserName, string strPassword, int iConnectionTimeOut, string strServerInternal, bool isNeedSmtpAuthentication, string strSenderName, int iMaxFailTimes) 
		{
			// Saves with isUseSSL false, so calling this overload turns SSL off both in the stored
			// row and in this object.
			SetSmtpServerInfo(strSmtpServerName, iServerPort, strReturnAddress, strUserName, strPassword, iConnectionTimeOut, strServerInternal, isNeedSmtpAuthentication, strSenderName, iMaxFailTimes, false);
		}

		public void SetSmtpServerInfo( string strSmtpServerName, int iServerPort, string strReturnAddress, string strUserName, string strPassword, int iConnectionTimeOut, string strServerInternal, bool isNeedSmtpAuthentication, string strSenderName, int iMaxFailTimes, bool isUseSSL)
		{
			DataResultTable dtSmtpServer = null;

			try
			{
				// The transaction opens first, so validation and conversion errors roll back just
				// like database errors.
				m_objDbProvider.BeginTransaction();

				// Trimming runs before validation, so whitespace-only input counts as empty; the
				// password is not trimmed. A null argument throws here and is rolled back by the
				// SystemException handler.
				strSmtpServerName = strSmtpServerName.Trim();
				strUserName = strUserName.Trim();
				strReturnAddress = strReturnAddress.Trim();
				strServerInternal = strServerInternal.Trim();
				strSenderName = strSenderName.Trim();

				// Without authentication the credentials are cleared, so they are stored empty and
				// skipped by validation.
				if (!isNeedSmtpAuthentication)
				{
					strUserName = String.Empty;
					strPassword = String.Empty;

				}
				ValidateFields(strSmtpServerName, iServerPort, strReturnAddress, strUserName, strPassword, iConnectionTimeOut, strServerInternal, isNeedSmtpAuthentication, strSenderName, iMaxFailTimes);		
			
				// The label is validated here rather than in ValidateFields: any text other than
				// the five labels throws enumSmtpServerInternalFormatError.
				int iServerInternal = ChangeServerInternal( strServerInternal );
				SmtpServerAccess objSmtpServer = new SmtpServerAccess( m_objDbProvider );

				//  if record exists,edit it, if it is not exist,insert one record.
                dtSmtpServer = objSmtpServer.Select();
                AssertHelper.Assert(dtSmtpServer.GetRows().Count < 2, "Smtp Server Id should be unique!");

				// The row count chooses between insert and update, and the update targets the
				// existing row's id, so one configuration row is kept.
				if ( null == dtSmtpServer || dtSmtpServer.GetRows().Count <= 0 )
				{
					objSmtpServer.Insert( strSmtpServerName, 
						iServerPort, 
						strReturnAddress, 
						strUserName, 
						strPassword, 
						iConnectionTimeOut, 
						iServerInternal,
						isNeedSmtpAuthentication,
						strSenderName,
                        iMaxFailTimes,
						isUseSSL);
				}
				else
				{
					DataResultRow drSmtpServer = dtSmtpServer.GetRow( 0 );
					int iSmtpServerID = drSmtpServer.GetInt32( SmtpServerAccess.SmtpServerId );

					objSmtpServer.Update( iSmtpServerID, 
						strSmtpServerName, 
						iServerPort, 
						strReturnAddress, 
						strUserName, 
						strPassword, 
						iConnectionTimeOut, 
						iServerInternal,
						isNeedSmtpAuthentication,
						strSenderName,
						iMaxFailTimes,
						isUseSSL);
				}

				// The fields are written only after the commit, so a failed save leaves this
				// object holding the previous settings.
				m_objDbProvider.CommitTransaction();
				
				//  after success, write the instance.
				m_strSmtpServerName = strSmtpServerName;
				m_iServerPort = iServerPort;
				m_strReturnAddress = strReturnAddress;
				m_strUserName = strUserName;
				m_strPassword = strPassword;
				m_iConnectionTimeOut = iConnectionTimeOut;
				m_strServerInternal = strServerInternal;
				m_iServerInternal = iServerInternal;
				m_isNeedSmtpAuthentication = isNeedSmtpAuthentication;
				m_strSenderName = strSenderName;
                m_iMaxFailTimes = iMaxFailTimes;
				m_isUseSSL = isUseSSL;
			}
			catch( ITAException ex )
			{	
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
				throw ex;
			}
				
			catch( SystemException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write( System.Reflection.MethodBase.GetCurrentMethod(), ex.Message );
				throw ex;
			}	
		
		}

		/// <summary>
		/// Changes Server Internal type from string to int
		/// </summary>
		/// <param name="strServerInternal">Server Internal</param>
		private int ChangeServerInternal( string strServerInternal)
		{
			int iServerInternal;

			// The match is exact and case-sensitive on the trimmed label; for example, "Every 5
			// Minutes" gives 5, while "every 5 minutes" throws.
			switch( strServerInternal )
			{
				case "Never":
					iServerInternal = 0;
					break;
				case "Every Minute":
					iServerInternal = 1;
					break;
				case "Every 5 Minutes":
					iServerInternal = 5;
					break;
				case "Every 10 Minutes":
					iServerInternal = 10;
					break;
				case "Every 30 Minutes":
					iServerInternal = 30;
					break;
				default:
					throw new ITAException(EnumITAException.enumSmtpServerInternalFormatError);
			}
			return iServerInternal;
		}
		/// <summary>
		/// Changes Server Internal type from int to string
		/// </summary>
		/// <param name="iServerInternal">Server Internal</param>
		private string ChangeServerInternal( int iServerInternal)
		{
			// Unknown numbers throw enumSmtpServerValidFail, a different code from the one used by
			// the label-to-number direction.
			string strServerInternal = "Never";

			switch( iServerInternal )
			{
				case 0:
					strServerInternal = "Never";
					break;
				case 1:
					strServerInternal = "Every Minute";
					break;
				case 5:
					strServerInternal = "Every 5 Minutes";
					break;
				case 10:
					strServerInternal = "Every 10 Minutes";
					break;
				case 30:
					strServerInternal = "Every 30 Minutes";
					break;
				default:
					throw new ITAException(EnumITAException.enumSmtpServerValidFail);
			}
			return strServerInternal;
		}

		/// <summary>
		/// Validates Smtp Server Information
		/// </summary> 
		/// <param name="strSmtpServerName">Smtp Server Name</param>
		/// <param name="iServerPort">Server Port</param>
		/// <param name="strReturnAddress">Return Address</param>
		/// <param name="strUserName">User Name</param>
		/// <param name="strPassword">Password</param>
		/// <param name="iConnectionTimeOut">Connection timeout</param>
		/// <param name="strServerInternal">Server Internal</param>
		public void ValidateFields(
			string strSmtpServerName, 
			int iServerPort, 
			string strReturnAddress, 
			string strUserName, 
			string strPassword, 
			int iConnectionTimeOut,
			string strServerInternal,
			bool isNeedSmtpAuthentication,
			string strSenderName,
			int iMaxFailTimes)
		{
			// The checks run in this order and the first failure throws, so with several bad
			// fields only the earliest is reported: name, port, credentials when authentication is
			// on, return address, sender name, timeout, then fail limit.
			IsValidSmtpServerName(strSmtpServerName);
			IsValidServerPort(iServerPort);
			if (isNeedSmtpAuthentication)
			{
				IsValidUserName(strUserName);
				IsValidPassword(strPassword);
			}
			IsValidReturnAddress(strReturnAddress);
			IsValidSenderName(strSenderName);
			IsValidConnectionTimeOut(iConnectionTimeOut);
			IsValidMaxFailTimes(iMaxFailTimes);
		}

		/// <summary>
		/// Is Valid SmtpServerName.
		/// </summary>
		/// <param name="strSmtpServerName">Smtp Server Name.</param>
		public void IsValidSmtpServerName( string strSmtpServerName )
		{
			//  empty
			if ( strSmtpServerName == null || strSmtpServerName == "" )	
			{
				throw new ITAException( EnumITAException.enumSmtpServerNameEmpty );
			}
			//  too large
			if ( !Common.CheckLenIsNotLargerThan256( strSmtpServerName ) )
			{
				throw new ITAException( EnumITAException.enumSmtpServerLengthError );
			}
		}

		/// <summary>
		/// Is Valid Server Port. Range 1 to 65535.
		/// </summary>
		/// <param name="iServerPort">Server Port.</param>
		public void IsValidServerPort( int iServerPort )
		{
			// Example: 0 and 70000 both fail with enumSmtpServerPortValueError, while 25 and 65535
			// pass.
			if ( iServerPort <= 0 )	
			{
				throw new ITAException( EnumITAException.enumSmtpServerPortValueError );
			}
			if ( iServerPort > 65535 )	
			{
				throw new ITAException( EnumITAException.enumSmtpServerPortValueError );
			}
		}

		/// <summary>
		/// Is Valid Return Address.
		/// </summary>
		/// <param name="strReturnAddress">Return Address.</param>
		public void IsValidReturnAddress( string strReturnAddress )
		{
			//  empty is allowed
			if ( strReturnAddress != "" && strReturnAddress != null )
			{
				//  too large is invalid	
				if ( !Common.CheckLenIsNotLargerThan256( strReturnAddress ) )
				{
					// Length is checked before format, so an overlong address reports the length
					// error even if it is also malformed.
					throw new ITAException( EnumITAException.enumSmtpReturnAddressLengthError );
				}

				//  invalid email is invalid
				if ( !Common.IsValidEmail( strReturnAddress ) )
				{
					throw new ITAException( EnumITAException.enumSmtpReturnAddressFormatError );
				}
			}
		}

		/// <summary>
		/// Called only when authentication is required; null or empty throws enumSmtpUserNameEmpty,
		/// and then the shared length check applies.
		/// </summary>
		public void IsValidUserName( string strUserName )
		{
			//  empty 
			if ( strUserName == null || strUserName == "" )	
			{
				throw new ITAException( EnumITAException.enumSmtpUserNameEmpty );
			}
			//  too large 
			if ( !Common.CheckLenIsNotLargerThan256( strUserName ) )
			{
				throw new ITAException( EnumITAException.enumSmtpUserNameLengthError );
			}	
		}

		/// <summary>
		/// Same rules as the user name but with the password codes; the value arrives untrimmed, so
		/// a password made only of spaces passes the empty test.
		/// </summary>
		public void IsValidPassword( string strPassword )
		{
			//  empty is invalid
			if ( strPassword == null || strPassword == "" )	
			{
				throw new ITAException( EnumITAException.enumSmtpPasswordEmpty );
			}

			//  too large is invalid
			if ( !Common.CheckLenIsNotLargerThan256( strPassword ) )
			{
				throw new ITAException( EnumITAException.enumSmtpPasswordLengthError );
			}
		}

		/// <summary>
		/// The default of 30, used when no row is stored, satisfies this check.
		/// </summary>
		public void IsValidConnectionTimeOut( int iConnectionTimeOut )
		{
			//  zero or negative
			if ( iConnectionTimeOut < 1 )	
			{
				throw new ITAException( EnumITAException.enumSmtpConnectionTimeOutFormatError );
			}
		}

		/// <summary>
		/// Unlike the other required text fields, the sender name has no empty check, so an empty
		/// name passes.
		/// </summary>
		public void IsValidSenderName( string strSenderName )
		{
			//  too large
			if ( !Common.CheckLenIsNotLargerThan256( strSenderName ) )
			{
				throw new ITAException( EnumITAException.enumSmtpSenderNameLengthError );
			}
		}

		/// <summary>
		/// Must be at least 1; the default used when no row is stored is 5.
		/// </summary>
		public void IsValidMaxFailTimes( int iMaxFailTimes )
		{
			//  zero or negative
			if ( iMaxFailTimes < 1 )	
			{
				throw new ITAException( EnumITAException.enumSmtpMaxFailTimesNumberError );
			}
		}
	}
}
