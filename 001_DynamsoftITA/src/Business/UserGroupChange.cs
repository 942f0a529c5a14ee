/*
 * Records that a user or group change happened. Inside one transaction it inserts a change row
 * with a false flag and the current time when the table is empty, then asks the data layer to
 * update the change data. The in-memory flag and date are set only after the commit, so a failure
 * leaves them unchanged.
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// UserGroupChange ¿¿¿¿¿¿¿¿¿¿¿
	/// </summary>
	public class UserGroupChange
	{
		#region Members

		private bool m_isChanged;
		public  bool GetIsChanged(){return m_isChanged;}
		
		private DateTime m_dtChangeDate;
		public  DateTime GetChangeDate(){return m_dtChangeDate;}

		private DbProvider m_objDbProvide;
		public  DbProvider GetDbProvide(){return m_objDbProvide;}

		#endregion

		/// <summary>
		/// August 21, 2005
		/// 
		/// ¿¿¿¿¿¿¿¿¿¿UserGroupChange ¿
		/// </summary>
		public UserGroupChange(DbProvider objDbProvide)
		{
			m_objDbProvide=objDbProvide;
		}

		/// <summary>
		/// August 21, 2005
		/// 
		/// ¿¿¿¿¿¿¿¿¿¿
		/// </summary>
		public void SetUserGroupChange()
		{
			try
			{
				m_objDbProvide.BeginTransaction();
				UserGroupChangeAccess objUserGroupChangeAccess=new UserGroupChangeAccess(m_objDbProvide);

				DataResultTable drt=objUserGroupChangeAccess.SelectUserGroupChange();
				DateTime dtLastTime=DateTimeHelper.GetSystemNow();
				// An empty table means there is nothing to update yet, so a row is inserted first;
				// the update then runs in both cases.
				if(drt.GetRows().Count==0)
				{
					dtLastTime=DateTimeHelper.GetSystemNow();
					objUserGroupChangeAccess.Insert(false,dtLastTime);
				}
				
				objUserGroupChangeAccess.UpdateUserGroupChange();
				m_objDbProvide.CommitTransaction();

				// Reached only after a successful commit; on any exception these fields keep their
				// previous values.
				m_isChanged=true;
				m_dtChangeDate=dtLastTime;

			}
			catch(ITAException x)
			{
				m_objDbProvide.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),x.Message);
				throw x;				
			}
			catch(Exception ex)
			{
				m_objDbProvide.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),ex.Message);
				throw ex;
			}
		}
	}
}
