/*
 * Represents one license record: a license id and a serial number, either loaded from the database
 * by id or passed in directly. Type, count, company id, starter-pack flag and expiry are never
 * stored; each call builds a new LicenseHelper from the serial number and reads the value from it.
 * GetCount uses both the type and IsExpired, so an expired trial counts as zero. Delete removes
 * the record by id inside its own transaction on the shared DbProvider.
 */
using System;
using System.Reflection;
using System.Data;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	public class License
	{
		private int m_iLicenseId;
		private string m_strSerialNumber;
		private DbProvider m_objDbProvider;

		/// <summary>
		/// ONLY for internal use.
		/// </summary>
		public License( int iLicenseId, string strSerialNumber, DbProvider objDbProvider )
		{
			m_objDbProvider = objDbProvider;
			m_iLicenseId = iLicenseId;
			m_strSerialNumber = strSerialNumber;
		}

		/// <summary>
		/// Column 0 of the row becomes the id and column 1 the serial number. A missing row raises
		/// enumSerialNumberNotExist, which is logged and rethrown the same way as a
		/// SystemException.
		/// </summary>
		public License( int iLicenseId, DbProvider objDbProvider )
		{
			try
			{
				m_objDbProvider = objDbProvider;

				LicenseAccess objLicenseAccess = new LicenseAccess(m_objDbProvider);
				DataRow dr = objLicenseAccess.SelectById(iLicenseId);
				if(dr != null)
				{
					m_iLicenseId = Convert.ToInt32(dr[0].ToString());
					m_strSerialNumber = dr[1].ToString();
				}
				else
				{
					throw new ITAException(EnumITAException.enumSerialNumberNotExist);
				}
			}
			catch (ITAException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
			catch (SystemException e)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

		public int GetLicenseId() { return m_iLicenseId; }
		public string GetSerialNumber() { return m_strSerialNumber; }
		public int GetCompanyId()
		{
			LicenseHelper licenseHelper = new LicenseHelper(m_strSerialNumber);
			return licenseHelper.GetCompanyId();
		}
		public EnumLicense GetLicenseType()
		{
			LicenseHelper licenseHelper = new LicenseHelper(m_strSerialNumber);
			return licenseHelper.GetLicenseType();

		}

		public int GetCount()
		{
			LicenseHelper licenseHelper = new LicenseHelper(m_strSerialNumber);
			Licenses objLicenses = new Licenses(m_objDbProvider);

			// Each GetLicenseType call here decodes the serial number again. Named, customer,
			// maintenance and floating licenses return the decoded count, a trial returns it only
			// while unexpired, and any other type returns 0.
			if( GetLicenseType() == EnumLicense.enumNamedUser 
				|| GetLicenseType() == EnumLicense.enumCustomerUser 
				|| GetLicenseType() == EnumLicense.enumMaintenance
				|| GetLicenseType() == EnumLicense.enumFloatingUser)
			{
				return licenseHelper.GetCount();
			}
			else if(GetLicenseType() == EnumLicense.enumTrial)
			{
				if(IsExpired())
				{
					return 0;
				}
				else
				{
					return licenseHelper.GetCount();
				}
			}
			// invalid serial number
			else
			{
				return 0;
			}
		}

		public bool IsExpired()
		{
			LicenseHelper licenseHelper = new LicenseHelper(m_strSerialNumber);
			// The comparison is strict and is made against midnight today. An expiry value equal
			// to DateTime.Today.Ticks is therefore not yet expired, while one from yesterday is.
			return (licenseHelper.GetExpireDate()<DateTime.Today.Ticks);
		}

		public bool IsStarterNamedUser()
		{		
			LicenseHelper licenseHelper = new LicenseHelper(m_strSerialNumber);

			// this license is StarterNamedUser
			if(licenseHelper.GetStarterPack() != 0)
				return true;
			else
				return false;
		}

		public DateTime GetExpireDate()
		{
			LicenseHelper licenseHelper = new LicenseHelper(m_strSerialNumber);
			// Uses the same tick value that IsExpired compares.
			return new System.DateTime(licenseHelper.GetExpireDate());
		}

		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		public void Delete()
		{
			try
			{
				// On either failure path the transaction is rolled back before logging. An
				// ITAException is wrapped with the serial number, while a SystemException is
				// rethrown unchanged.
				m_objDbProvider.BeginTransaction(IsolationLevel.ReadCommitted);
				LicenseAccess objLicenseAccess = new LicenseAccess(m_objDbProvider);
				objLicenseAccess.Delete(m_iLicenseId);
				m_objDbProvider.CommitTransaction();
			}
			catch (ITAException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw new ITAException("serial number \"" + m_strSerialNumber + "\"", e);
			}
			catch (SystemException e)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(), e.Message);
				throw e;
			}
		}

	}
}
