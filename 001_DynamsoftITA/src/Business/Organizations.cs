/*
 * Loads the organizations the data layer selects as needing an email and turns each row into an
 * Organization that shares the same DbProvider. A null result table fails the assertion. Any
 * exception is logged and rethrown, so the caller gets either the complete array or an exception,
 * never a partial list.
 */
using System;
using System.Reflection;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Aug 12, 2005
	/// 
	/// ¿¿Organizations¿¿¿¿¿¿
	/// </summary>
	public class Organizations
	{
		#region Members
		
		
		private DbProvider m_objDbProvider;
		

		#endregion

		/// <summary>
		/// Aug 12, 2005
		/// 
		/// ¿¿Organizations¿
		/// </summary>
		/// <param name="objDbProvider"></param>
		public Organizations(DbProvider objDbProvider)
		{
			m_objDbProvider=objDbProvider;
		}
		
		/// <summary>
		/// Aug 12, 2005
		/// 
		/// ¿¿¿¿¿¿¿¿OrganizationArray¿¿
		/// </summary>
		/// <returns></returns>
		public OrganizationArray GetOrganizationsNeedSendEmail()
		{
			OrganizationArray objOrganizationArray=new OrganizationArray();
			try
			{
				OrganizationAccess objOrganizationAccess =new OrganizationAccess(m_objDbProvider);
				DataResultTable drtOrganization=objOrganizationAccess.SelectOrganizationNeedSendEmail();
				
				AssertHelper.AssertNotNull(drtOrganization,"DataResultTable drtOrganization cannot be null.");  

				Organization objOrganization;
				// Each field is read by the column-name constants on OrganizationAccess; an empty
				// table gives an empty array rather than null.
				foreach(DataResultRow drr in drtOrganization.GetRows())
				{
					objOrganization=new Organization(
						drr.GetInt64(OrganizationAccess.OrganizationId),
						drr.GetString(OrganizationAccess.Email),
						drr.GetString(OrganizationAccess.CompanyName),
						drr.GetBoolean(OrganizationAccess.IsActive),
						drr.GetBoolean(OrganizationAccess.IsDBDelete),
						drr.GetDateTime(OrganizationAccess.LastAttemptedLoginTime),
						drr.GetString(OrganizationAccess.DBServerIP),
						m_objDbProvider);
					objOrganizationArray.Add(objOrganization);
				}
			}
			catch(Exception e)
			{
				objOrganizationArray=null;
				LogHelper.Write(MethodBase.GetCurrentMethod(),e.Message);
				throw e;
			}
			return objOrganizationArray;
		}
	}
}
