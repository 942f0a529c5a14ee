/*
 * Keeps an in-memory copy of the single general configuration row and writes changes to it back
 * through GeneralConfigurationAccess. The constructor reads the table, requires exactly one row,
 * copies its columns into fields, and turns the stored decimal time zone offset into a "GMT+hh:mm"
 * label. Each setter opens a transaction on the shared DbProvider, validates its input, re-reads
 * the row for its id, updates it and commits. Only after the commit does it refresh the cached
 * fields; on failure it rolls back, logs and rethrows. The two ChangeTimeZone overloads convert
 * between offsets and labels over the same list of zones.
 */
using System;
using System.Text;
using System.Data;
using System.Reflection;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// An instance is a snapshot taken at construction; the getters never re-query, so rows changed
	/// elsewhere are seen only by a new instance or after one of this instance's setters runs.
	/// </summary>
	public class GeneralConfiguration
	{
		#region 成员变量定义
		int m_iAttachmentMaxSize = 0;
		bool m_isTimeZoneSameAsMachine = false;
		/// <summary>
		/// Holds the label form such as "GMT+08:00", not the numeric offset the table stores.
		/// </summary>
		string m_strTimeZone = String.Empty;
		string m_strDateFormat = String.Empty;
		string m_strTimeFormat = String.Empty;
		string m_strDBVersion = String.Empty;
		string m_strITADBTag = String.Empty;
		/// <summary>
		/// The Ext1 column also serves as the timeout: GetTimeout returns this field and the
		/// five-argument setter writes it.
		/// </summary>
		string m_strExt1 = String.Empty;
		string m_strExt2 = String.Empty;
		string m_strExt3 = String.Empty;
		string m_strExt4 = String.Empty;
		bool m_IsFirstLogin = false;
		int m_iPlanType;
		int m_iUserCount;
		int m_iFreePlanIssueCountLimit;
		/// <summary>
		/// Every setter begins, commits or rolls back its transaction on this one provider, so it
		/// must not already be inside another transaction when a setter runs.
		/// </summary>
		DbProvider m_objDbProvider = null;
		#endregion
	
		#region 访问方法定义

		public int GetAttachmentMaxSize()
		{
			return m_iAttachmentMaxSize;
		}

		public bool GetIsTimeZoneSameAsMachine()
		{
			return m_isTimeZoneSameAsMachine;
		}

		public string GetTimeZone()
		{
			return m_strTimeZone;
		}

		public string GetDateFormat()
		{
			return m_strDateFormat;
		}

		public string GetTimeFormat()
		{
			return m_strTimeFormat;
		}

		public string GetDBVersion()
		{
			return m_strDBVersion;
		}

		public string GetVeriIssueDBTag()
		{
			return m_strITADBTag;
		}

		public string GetExt1()
		{
			return m_strExt1;
		}

		public string GetExt2()
		{
			return m_strExt2;
		}

		public string GetExt3()
		{
			return m_strExt3;
		}
		
		public string GetExt4()
		{
			return m_strExt4;
		}

		public bool GetIsFirstLogin()
		{
			return m_IsFirstLogin;
		}

		public int GetPlanType()
		{
			return m_iPlanType;
		}

		public int GetUserCount()
		{
			return m_iUserCount;
		}

		/// <summary>
		/// Returns the same field as GetUserCount.
		/// </summary>
		public int GetInternalUserCount()
		{
			return m_iUserCount;
		}

		/// <summary>
		/// Returns the constant 0 and reads nothing from the row.
		/// </summary>
		public int GetCustomerCount()
		{
			return 0;
		}
		
		public int GetFreePlanIssueCountLimit()
		{
			return m_iFreePlanIssueCountLimit;
		}

		/// <summary>
		/// Returns the raw Ext1 string. The 1 to 2880 range check runs only when the value is set
		/// through the five-argument setter and is non-empty.
		/// </summary>
		public string GetTimeout()
		{
			return m_strExt1;
		}
		#endregion

		#region 构造函数

		public GeneralConfiguration(DbProvider objDbProvider)
		{
			try
			{
				AssertHelper.Assert(objDbProvider != null, "DbProvider cannot be null.");
				m_objDbProvider = objDbProvider;

				DataResultTable drtGeneralConfiguration = null;
				decimal decTimeZone ;
				
				GeneralConfigurationAccess generalConfigurationAccess = new GeneralConfigurationAccess(m_objDbProvider);
				drtGeneralConfiguration = generalConfigurationAccess.Select();
				// A null result and an empty table are both reported as enumSystemOptionsNotExist,
				// so construction fails when the row is missing.
				if (drtGeneralConfiguration == null || drtGeneralConfiguration.GetRows().Count <= 0)
				{
					throw new ITAException(EnumITAException.enumSystemOptionsNotExist);
				}
				// Two or more rows fail this assertion instead of silently using the first one.
				AssertHelper.Assert(drtGeneralConfiguration.GetRows().Count < 2, "General Configuration should be unique.");

				DataResultRow drGeneralConfiguration = drtGeneralConfiguration.GetRow(0);

				m_iAttachmentMaxSize = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.AttachmentMaxSize);
				m_isTimeZoneSameAsMachine = drGeneralConfiguration.GetBoolean(GeneralConfigurationAccess.IsTimeZoneSameAsMachine);
				m_strDateFormat = drGeneralConfiguration.GetString(GeneralConfigurationAccess.DateFormat);
				m_strTimeFormat = drGeneralConfiguration.GetString(GeneralConfigurationAccess.TimeFormat);
				m_strDBVersion = drGeneralConfiguration.GetString(GeneralConfigurationAccess.DBVersion);
				m_strITADBTag = drGeneralConfiguration.GetString(GeneralConfigurationAccess.ITADBTag);
				m_IsFirstLogin = drGeneralConfiguration.GetBoolean(GeneralConfigurationAccess.IsFirstLogin);
				m_iPlanType = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.PlanType);
				m_iUserCount = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.UserCount);
				m_iFreePlanIssueCountLimit = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.FreePlanIssueCountLimit);
				m_strExt1 = drGeneralConfiguration.GetString(GeneralConfigurationAccess.Ext1);
				m_strExt2 = drGeneralConfiguration.GetString(GeneralConfigurationAccess.Ext2);
				m_strExt3 = drGeneralConfiguration.GetString(GeneralConfigurationAccess.Ext3);
				m_strExt4 = drGeneralConfiguration.GetString(GeneralConfigurationAccess.Ext4);

				// The offset is stored as a decimal; for example 5.5 becomes "GMT+05:30". An
				// offset not in ChangeTimeZone's list throws enumTimeZoneNotExist and aborts
				// construction.
				decTimeZone = drGeneralConfiguration.GetDecimal(GeneralConfigurationAccess.TimeZone);
				// ChangeTimeZone(decimal) already writes m_strTimeZone itself; the assignment here
				// stores the same label.
				m_strTimeZone = ChangeTimeZone(decTimeZone);

			}
			catch (ITAException exception)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
			catch (SystemException exception)
			{
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
		}
		#endregion
	
		#region Public Method
		
		/// <summary>
		/// Updates attachment size, time zone and formats. The time zone is given as a label, and
		/// each string is trimmed before use.
		/// </summary>
		public void SetGeneralConfigurationInfo(
			int iAttachmentMaxSize,
			string strTimeZone,
			string strDateFormat,
			string strTimeFormat
			)
		{
			DataResultTable drtGeneralConfiguration = null;
			
			try
			{
				strTimeZone = strTimeZone.Trim();
				strDateFormat = strDateFormat.Trim();
				strTimeFormat = strTimeFormat.Trim();

				// The transaction starts before validation, so a rejected label or size reaches
				// the catch blocks and is rolled back like a failed write.
				m_objDbProvider.BeginTransaction();

				// Besides converting, this validates the label: for example "GMT-03:30" gives
				// -3.5, while an unknown or differently cased label throws enumTimeZoneNotExist.
				decimal decTimeZone = ChangeTimeZone(strTimeZone);
				IsValidAttachmentMaxSize(iAttachmentMaxSize);

				GeneralConfigurationAccess generalConfigurationAccess = new GeneralConfigurationAccess(m_objDbProvider);
				
				drtGeneralConfiguration = generalConfigurationAccess.Select();
				
				AssertHelper.AssertNotNull(drtGeneralConfiguration, "DataResultTable drtGeneralConfiguration");
				AssertHelper.Assert(drtGeneralConfiguration.GetRows().Count < 2, 
					"General Configuration should be unique.");

				if (drtGeneralConfiguration.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumSystemOptionsNotExist);
				}
				
				DataResultRow drGeneralConfiguration = drtGeneralConfiguration.GetRow(0);

				// The flag is read from the database row, not taken from the cache, and the cached
				// field is refreshed from it.
				m_isTimeZoneSameAsMachine = drGeneralConfiguration.GetBoolean(GeneralConfigurationAccess.IsTimeZoneSameAsMachine);
				int iGeneralConfigurationId = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.GeneralConfigurationId);

				// When true, the four-argument Update is used, so the time zone column keeps its
				// stored value. The cached label is still set to strTimeZone after the commit.
				if (m_isTimeZoneSameAsMachine == true)
				{
					generalConfigurationAccess.Update(
						iGeneralConfigurationId, 
						iAttachmentMaxSize, 
						strDateFormat, 
						strTimeFormat);
				}
				else
				{
					generalConfigurationAccess.Update(
						iGeneralConfigurationId, 
						iAttachmentMaxSize, 
						decTimeZone, 
						strDateFormat, 
						strTimeFormat);
				}

				// The commit comes before the field assignments, so the cache changes only when
				// the write has succeeded.
				m_objDbProvider.CommitTransaction();

				m_iAttachmentMaxSize = iAttachmentMaxSize;
				m_strTimeZone = strTimeZone;
				m_strDateFormat = strDateFormat;
				m_strTimeFormat = strTimeFormat;

			}
			catch (ITAException exception)
			{
				// Any ITAException, including validation failures raised above, undoes the
				// transaction before it is logged and rethrown.
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
			catch (SystemException exception)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
		}

		/// <summary>
		/// Same as the four-argument overload, and it also stores strTimeout in the Ext1 column
		/// inside the same transaction.
		/// </summary>
		public void SetGeneralConfigurationInfo(
			int iAttachmentMaxSize,
			string strTimeZone,
			string strDateFormat,
			string strTimeFormat,
			string strTimeout
			)
		{
			DataResultTable drtGeneralConfiguration = null;
			
			try
			{
				strTimeZone = strTimeZone.Trim();
				strDateFormat = strDateFormat.Trim();
				strTimeFormat = strTimeFormat.Trim();

				m_objDbProvider.BeginTransaction();

				decimal decTimeZone = ChangeTimeZone(strTimeZone);
				IsValidAttachmentMaxSize(iAttachmentMaxSize);
				// Null or empty timeouts skip validation but are still passed to UpdateTimeout and
				// cached in m_strExt1 below.
				if(strTimeout != null && strTimeout != "")
				{
					IsValidTimeout(strTimeout);
				}
				GeneralConfigurationAccess generalConfigurationAccess = new GeneralConfigurationAccess(m_objDbProvider);
				
				drtGeneralConfiguration = generalConfigurationAccess.Select();
				
				AssertHelper.AssertNotNull(drtGeneralConfiguration, "DataResultTable drtGeneralConfiguration");
				AssertHelper.Assert(drtGeneralConfiguration.GetRows().Count < 2, 
					"General Configuration should be unique.");

				if (drtGeneralConfiguration.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumSystemOptionsNotExist);
				}
				
				DataResultRow drGeneralConfiguration = drtGeneralConfiguration.GetRow(0);

				m_isTimeZoneSameAsMachine = drGeneralConfiguration.GetBoolean(GeneralConfigurationAccess.IsTimeZoneSameAsMachine);
				int iGeneralConfigurationId = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.GeneralConfigurationId);

				if (m_isTimeZoneSameAsMachine == true)
				{
					generalConfigurationAccess.Update(
						iGeneralConfigurationId, 
						iAttachmentMaxSize, 
						strDateFormat, 
						strTimeFormat);
				}
				else
				{
					generalConfigurationAccess.Update(
						iGeneralConfigurationId, 
						iAttachmentMaxSize, 
						decTimeZone, 
						strDateFormat, 
						strTimeFormat);
				}
				// Runs after the main update and before the commit, so both writes commit or roll
				// back together.
				generalConfigurationAccess.UpdateTimeout(iGeneralConfigurationId,strTimeout);

				m_objDbProvider.CommitTransaction();

				m_iAttachmentMaxSize = iAttachmentMaxSize;
				m_strTimeZone = strTimeZone;
				m_strDateFormat = strDateFormat;
				m_strTimeFormat = strTimeFormat;
				m_strExt1 = strTimeout;
			}
			catch (ITAException exception)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
			catch (SystemException exception)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
		}

		/// <summary>
		/// Changes only the first-login flag; it does no validation and leaves the other columns
		/// and cached fields untouched.
		/// </summary>
		public void SetGeneralConfigurationInfo(
			bool isFirstLogin			
			)
		{
			DataResultTable drtGeneralConfiguration = null;
			
			try
			{
				m_objDbProvider.BeginTransaction();

				GeneralConfigurationAccess generalConfigurationAccess = new GeneralConfigurationAccess(m_objDbProvider);
				
				drtGeneralConfiguration = generalConfigurationAccess.Select();
				
				AssertHelper.AssertNotNull(drtGeneralConfiguration, "DataResultTable drtGeneralConfiguration");
				AssertHelper.Assert(drtGeneralConfiguration.GetRows().Count < 2, 
					"General Configuration should be unique.");

				if (drtGeneralConfiguration.GetRows().Count == 0)
				{
					throw new ITAException(EnumITAException.enumSystemOptionsNotExist);
				}
				
				DataResultRow drGeneralConfiguration = drtGeneralConfiguration.GetRow(0);

				int iGeneralConfigurationId = drGeneralConfiguration.GetInt32(GeneralConfigurationAccess.GeneralConfigurationId);

				generalConfigurationAccess.Update(
					iGeneralConfigurationId, 
					isFirstLogin);

				m_objDbProvider.CommitTransaction();

				// Set after the commit, so a failed update leaves the cached flag at its earlier
				// value.
				m_IsFirstLogin = isFirstLogin;

			}
			catch (ITAException exception)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
			catch (SystemException exception)
			{
				m_objDbProvider.RollbackTransaction();
				LogHelper.Write(MethodBase.GetCurrentMethod(),exception.Message);
				throw exception;
			}
		}
		#endregion
	
		#region Private Methods

		/// <summary>
		/// Matches the offset exactly after converting it to double. The listed fractions (3.5,
		/// 4.5, 5.5, 5.75, 6.5, 9.5, -3.5) are exact in binary, so equality works for them. Besides
		/// returning the label it writes m_strTimeZone. An unmatched value throws before that field
		/// changes.
		/// </summary>
		private string ChangeTimeZone(decimal decTimeZone)
		{
			
			double iTimeZone = Convert.ToDouble(decTimeZone);

			if (iTimeZone == -12)
			{
				m_strTimeZone = "GMT-12:00";
			}
			else if (iTimeZone == -11)
			{
				m_strTimeZone = "GMT-11:00";
			}
			else if (iTimeZone == -10)
			{
				m_strTimeZone = "GMT-10:00";
			}
			else if (iTimeZone == -9)
			{
				m_strTimeZone = "GMT-09:00";
			}
			else if (iTimeZone == -8)
			{
				m_strTimeZone = "GMT-08:00";
			}
			else if (iTimeZone == -7)
			{
				m_strTimeZone = "GMT-07:00";
			}
			else if (iTimeZone == -6)
			{
				m_strTimeZone = "GMT-06:00";
			}
			else if (iTimeZone == -5)
			{
				m_strTimeZone = "GMT-05:00";
			}
			else if (iTimeZone == -4)
			{
				m_strTimeZone = "GMT-04:00";
			}
			else if (iTimeZone == -3.5)
			{
				m_strTimeZone = "GMT-03:30";
			}
			else if (iTimeZone == -3)
			{
				m_strTimeZone = "GMT-03:00";
			}
			else if (iTimeZone == -2)
			{
				m_strTimeZone = "GMT-02:00";
			}
			else if (iTimeZone == -1)
			{
				m_strTimeZone = "GMT-01:00";
			}
			else if (iTimeZone == 0)
			{
				// Zero maps to the bare label "GMT" with no suffix. The reverse conversion accepts
				// only that exact text, so "GMT+00:00" is rejected.
				m_strTimeZone = "GMT";
			}
			else if (iTimeZone == 1)
			{
				m_strTimeZone = "GMT+01:00";
			}
			else if (iTimeZone == 2)
			{
				m_strTimeZone = "GMT+02:00";
			}
			else if (iTimeZone == 3)
			{
				m_strTimeZone = "GMT+03:00";
			}
			else if (iTimeZone == 3.5)
			{
				m_strTimeZone = "GMT+03:30";
			}
			else if (iTimeZone == 4)
			{
				m_strTimeZone = "GMT+04:00";
			}
			else if (iTimeZone == 4.5)
			{
				m_strTimeZone = "GMT+04:30";
			}
			else if (iTimeZone == 5)
			{
				m_strTimeZone = "GMT+05:00";
			}
			else if (iTimeZone == 5.5)
			{
				m_strTimeZone = "GMT+05:30";
			}
			else if (iTimeZone == 5.75)
			{
				m_strTimeZone = "GMT+05:45";
			}
			else if (iTimeZone == 6)
			{
				m_strTimeZone = "GMT+06:00";
			}
			else if (iTimeZone == 6.5)
			{
				m_strTimeZone = "GMT+06:30";
			}
			else if (iTimeZone == 7)
			{
				m_strTimeZone = "GMT+07:00";
			}
			else if (iTimeZone == 8)
			{
				m_strTimeZone = "GMT+08:00";
			}
			else if (iTimeZone == 9)
			{
				m_strTimeZone = "GMT+09:00";
			}
			else if (iTimeZone == 9.5)
			{
				m_strTimeZone = "GMT+09:30";
			}
			else if (iTimeZone == 10)
			{
				m_strTimeZone = "GMT+10:00";
			}
			else if (iTimeZone == 11)
			{
				m_strTimeZone = "GMT+11:00";
			}
			else if (iTimeZone == 12)
			{
				m_strTimeZone = "GMT+12:00";
			}
			else if (iTimeZone == 13)
			{
				m_strTimeZone = "GMT+13:00";
			}
			else
			{
				throw new ITAException( EnumITAException.enumTimeZoneNotExist);
			}

			return m_strTimeZone;
		}

		/// <summary>
		/// The inverse of the decimal overload over the same labels. Matching is exact and
		/// case-sensitive, so callers trim first. For example "GMT+05:45" returns 5.75.
		/// </summary>
		public decimal ChangeTimeZone(string strTimeZone)
		{
			double dbTimeZone ;

			switch (strTimeZone)
			{
				case "GMT-12:00" :
					dbTimeZone = -12;
					break;
				case "GMT-11:00" :
					dbTimeZone = -11;
					break;
				case "GMT-10:00" :
					dbTimeZone = -10;
					break;
				case "GMT-09:00" :
					dbTimeZone = -9;
					break;
				case "GMT-08:00" :
					dbTimeZone = -8;
					break;
				case "GMT-07:00" :
					dbTimeZone = -7;
					break;
				case "GMT-06:00" :
					dbTimeZone = -6;
					break;			
				case "GMT-05:00" :
					dbTimeZone = -5;
					break;
				case "GMT-04:00" :
					dbTimeZone = -4;
					break;
				case "GMT-03:30" :
					dbTimeZone = -3.5;
					break;
				case "GMT-03:00" :
					dbTimeZone = -3;
					break;
				case "GMT-02:00" :
					dbTimeZone = -2;
					break;
				case "GMT-01:00" :
					dbTimeZone = -1;
					break;
				case "GMT" :
					dbTimeZone = 0;
					break;
				case "GMT+01:00" :
					dbTimeZone = 1;
					break;
				case "GMT+02:00" :
					dbTimeZone = 2;
					break;
				case "GMT+03:00" :
					dbTimeZone = 3;
					break;					
				case "GMT+03:30" :
					dbTimeZone = 3.5;
					break;
				case "GMT+04:00" :
					dbTimeZone = 4;
					break;
				case "GMT+04:30" :
					dbTimeZone = 4.5;
					break;
				case "GMT+05:00" :
					dbTimeZone = 5;
					break;
				case "GMT+05:30" :
					dbTimeZone = 5.5;
					break;
				case "GMT+05:45" :
					dbTimeZone = 5.75;
					break;
				case "GMT+06:00" :
					dbTimeZone = 6;
					break;
				case "GMT+06:30" :
					dbTimeZone = 6.5;
					break;
				case "GMT+07:00" :
					dbTimeZone = 7;
					break;
				case "GMT+08:00" :
					dbTimeZone = 8;
					break;				
				case "GMT+09:00" :
					dbTimeZone = 9;
					break;
				case "GMT+09:30" :
					dbTimeZone = 9.5;
					break;
				case "GMT+10:00" :
					dbTimeZone = 10;
					break;
				case "GMT+11:00" :
					dbTimeZone = 11;
					break;
				case "GMT+12:00" :
					dbTimeZone = 12;
					break;
				case "GMT+13:00" :
					dbTimeZone = 13;
					break;
				default:
					throw new ITAException(EnumITAException.enumTimeZoneNotExist);
			}

			// Every offset in the switch is exactly representable as a double, so the decimal
			// result equals the stored value, for example -3.5m.
			return Convert.ToDecimal(dbTimeZone);
			
		}

		/// <summary>
		/// Converts the cached label back to its offset. The constructor and setters cache only
		/// labels that have passed through a converter, so a match is expected.
		/// </summary>
		public decimal GetDecTimeZone()
		{
			return ChangeTimeZone(m_strTimeZone);
		}


		/// <summary>
		/// Accepts 0 and any positive value; a negative size throws
		/// enumSystemOptionsAttachmentInvalid. No unit is applied here.
		/// </summary>
		public void IsValidAttachmentMaxSize(int iAttachmentMaxSize)
		{
			if (iAttachmentMaxSize < 0)
			{
				throw new ITAException(EnumITAException.enumSystemOptionsAttachmentInvalid);
			}
			if (iAttachmentMaxSize > Int32.MaxValue)
			{
				throw new ITAException(EnumITAException.enumSystemOptionsAttachmentInvalid);
			}
		}

		public void IsValidTimeout(string strTimeout)
		{
			int TimeDivisor;
			try
			{
				// Non-numeric text or a number outside the Int32 range makes Convert throw. The
				// bare catch turns any such failure into enumTimeoutInvalid.
				TimeDivisor = Convert.ToInt32(strTimeout);
			}
			catch
			{
				throw new ITAException(EnumITAException.enumTimeoutInvalid);
			}
			// The accepted range is 1 to 2880 inclusive: "30" and "2880" pass, while "0", "-5" and
			// "2881" throw enumTimeoutInvalid.
			if (TimeDivisor <= 0)
			{
				throw new ITAException(EnumITAException.enumTimeoutInvalid);
			}
			if (TimeDivisor > 2880)
			{
				throw new ITAException(EnumITAException.enumTimeoutInvalid);
			}
		}
		#endregion
	}
}
