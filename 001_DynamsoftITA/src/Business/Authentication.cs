/*
 * Loads one authentication code record by its code string and keeps its id, user id and creation
 * time. The constructor throws an ITAException, after logging it, when no row matches or the code
 * is older than 72 hours. Delete then removes that record by its stored id inside a transaction on
 * the same DbProvider that was passed to the constructor.
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;


namespace Dynamsoft.ITA.Business
{
	public class Authentication
	{
		private DbProvider m_objDbProvider;
		private int m_iCodeID;
		private int m_iUserID;
		private string m_strCode;
		private DateTime m_dtCreateTime;
	    public DateTime GetCreateTime()
		{
			return m_dtCreateTime;
		}
		public int GetUserID()
		{
			return m_iUserID;
		}
		public Authentication(string strCode,DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
			try
			{
				AuthenticationAccess accessProject = new AuthenticationAccess(objDbProvider);
				DataResultTable authenticationTable = accessProject.SelectCodeContent(strCode);
				// An empty result means the code is unknown; if several rows match, only the first
				// is used.
				if (authenticationTable.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumAuthenticationNotExist);
				}
				DataResultRow row = authenticationTable.GetRow(0);
				m_iCodeID = row.GetInt32(AuthenticationAccess.CodeID);
				m_iUserID = row.GetInt32(AuthenticationAccess.UserID);
				m_strCode = row.GetString(AuthenticationAccess.Code);
				m_dtCreateTime = row.GetDateTime(AuthenticationAccess.CreateTime);
				TimeSpan expireTime = new TimeSpan(72,0,0);
				// Ages are compared in ticks against DateTimeHelper's clock with a strict
				// greater-than: a code created 73 hours earlier is rejected, while one exactly 72
				// hours old still passes.
				if(DateTimeHelper.GetSystemNow().Ticks - m_dtCreateTime.Ticks > expireTime.Ticks)
				{
					throw new ITAException(EnumITAException.enumAuthenticationExpired);
				}
			}
			catch( ITAException ex )
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),ex.Message);
				throw ex;
			}
			catch (System.SystemException ex)
			{
				LogHelper.Write(MethodInfo.GetCurrentMethod(),ex.Message);
				throw ex;
			}
		}
		public void Delete()
		{
			try
			{
				// The caller's provider is reused, so the transaction begins and ends on that
				// connection; either exception type rolls it back before rethrowing.
				m_objDbProvider.BeginTransaction();
				AuthenticationAccess accessProject = new AuthenticationAccess(m_objDbProvider);
				accessProject.Delete(m_iCodeID);
				m_objDbProvider.CommitTransaction();
			}
			catch( ITAException ex )
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(),ex.Message);
				throw ex;
			}
			catch (System.SystemException ex)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodInfo.GetCurrentMethod(),ex.Message);
				throw ex;
			}
		}
	}
}
