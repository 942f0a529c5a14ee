/*
 * Creates a one-time code for a user. Sixteen bytes from the platform's cryptographic random
 * generator become a 32-character hex string. That string is inserted with the user id and the
 * current system time inside a transaction on the shared DbProvider, then returned.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// April 13, 2005
	/// 
	/// ¿¿Authentications¿¿¿¿¿¿
	/// </summary>
	public class Authentications
	{
		#region Members
		
		
		/// <summary>
		/// Supplied by the caller; Add begins, commits or rolls back its transaction on this
		/// provider.
		/// </summary>
		private DbProvider m_objDbProvider;
		

		#endregion

		#region Accessors

		#endregion

		/// <summary>
		/// April 13, 2005
		/// 
		/// ¿¿¿¿¿¿
		/// </summary>
		/// <param name="objDbProvider"></param>
		public Authentications(DbProvider objDbProvider)
		{
			m_objDbProvider=objDbProvider;
		}

		/// <summary>
		/// Dec 22, 2005
		/// 
		/// ¿¿Authentication¿¿¿¿¿¿
		/// </summary>
		public string  Add(int iUserID)
		{
		    string strCode="";

			try
			{
				m_objDbProvider.BeginTransaction();

				DateTime dtSystemNow=DateTimeHelper.GetSystemNow();
				byte[] arrRandom=new byte[16];
				using(RandomNumberGenerator objRandom=RandomNumberGenerator.Create())
				{
					objRandom.GetBytes(arrRandom);
				}
				// BitConverter gives pairs like 0A-1F-...; removing the dashes leaves 32 uppercase
				// hex characters for the 16 bytes.
				strCode=BitConverter.ToString(arrRandom).Replace("-","");
				AuthenticationAccess objAuthenticationAccess=new AuthenticationAccess(m_objDbProvider);
				objAuthenticationAccess.Insert(iUserID,strCode,dtSystemNow);
				m_objDbProvider.CommitTransaction();
			}
			catch(ITAException ie)
			{
				// Rolled back so a failed insert leaves no row; the exception is logged and
				// rethrown.
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ie.Message);
				throw ie;
			}
			catch(SystemException se)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),se.Message);
				throw se;
			}

			return strCode;
		}
	}
}
