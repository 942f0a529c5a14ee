using System;
using System.Globalization;
namespace Dynamsoft.ITA.Framework
{
	public class DateTimeHelper
	{
		/// <summary>
		/// Stored times are GMT, so the system zone offset is 0 hours.
		/// </summary>
		private const double SYSTEMTIMEZONE = 0;	//sytem time zone 0. construct with GMT time zn.     

		private Decimal	m_decLocalTimeZone;

		private string m_strDateFormat = "d.M.yyyy";	

		private string m_strTimeFormat = "HH:mm:ss";

		#region Constructor

		public DateTimeHelper()
		{
			LoadData();
		}

		public DateTimeHelper(string strDateFormat, string strTimeFormat, decimal decLocalTimeZone)
		{
			m_strDateFormat = strDateFormat;
			m_strTimeFormat = strTimeFormat;
			m_decLocalTimeZone = decLocalTimeZone;
		}
		#endregion


		/// <summary>
		/// Reads formats and the zone offset from the first configuration row. A SystemException,
		/// such as a database failure, is swallowed, and the field defaults stay. ITAException is
		/// not a SystemException here, so it is left to propagate.
		/// </summary>
		private void LoadData()
		{
			DbProvider objDbProvider = null;
			try
			{
				objDbProvider = new DbProvider();
				SqlStatement objSqlStatement = new SqlStatement(
					string.Format("SELECT DateFormat,TimeFormat,TimeZone FROM ITA_GeneralConfiguration"));

				DataResultTable dataResultTable = objDbProvider.SelectTable(objSqlStatement);

				if(dataResultTable == null || dataResultTable.GetRows().Count <= 0)
				{
					throw new ITAException(EnumITAException.enumDateFormatNotExist);
				}
				DataResultRow row = dataResultTable.GetRow(0);
				m_strDateFormat = row.GetString("DateFormat");
				m_strTimeFormat = row.GetString("TimeFormat");
				m_decLocalTimeZone = row.GetDecimal("TimeZone");
			}
			catch(System.SystemException)
			{
			}
			finally
			{
				if(objDbProvider != null)
				{
					objDbProvider.CloseConnection();
				}
			}
		}
		

		/// <summary>
		/// Exact parse with invariant culture. The text must match m_strDateFormat, for example
		/// "5.3.2024" with "d.M.yyyy".
		/// </summary>
		public DateTime ParseDate(string strDateTime)
		{
			return DateTime.ParseExact(
				strDateTime, m_strDateFormat, DateTimeFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Joins the date and time formats with one space. The text must use that same layout.
		/// </summary>
		public DateTime ParseDateTime(string strDateTime)
		{
			string dateTimeFormat = m_strDateFormat + " " + m_strTimeFormat;
			return DateTime.ParseExact(
				strDateTime, dateTimeFormat, DateTimeFormatInfo.InvariantInfo);
		}


		public string ToDateString(DateTime dtDateTime)
		{
			return dtDateTime.ToString(m_strDateFormat, DateTimeFormatInfo.InvariantInfo);
		}
		
		public string ToDateTimeString(DateTime dtDateTime)
		{
			string dateTimeFormat = m_strDateFormat + " " + m_strTimeFormat;
			return dtDateTime.ToString(dateTimeFormat, DateTimeFormatInfo.InvariantInfo);
		}



		/*
		* @Description : convert the sysdatetime(GMT time zn) to server date time
		* @Param	: DateTime the GMT time zn
		* @Return : DateTime the server date time(GMT+ local timezone)
		*/
		public DateTime ToLocalDateTime(DateTime dtSysDateTime)
		{			
			// The offset may be fractional. Working in minutes means 5.5 becomes +330 minutes.
			double dblSysTimeZone = DateTimeHelper.SYSTEMTIMEZONE;
			double dMeLocalTimeZone = System.Convert.ToDouble(m_decLocalTimeZone);

			/*correction step, ex. deff is 8,  add 8 hours*/
			DateTime dtValue = dtSysDateTime.AddMinutes((dMeLocalTimeZone-dblSysTimeZone)*60);		

			return dtValue;
		}


		
		/*
		* @Description : convert the sysdatetime(GMT time zn) to the date time of the given time zone
		* @Param	: DateTime the GMT time zn
		* @Param	: double the local time zone
		* @Return	: DateTime the local date time
		* */
		public DateTime ToLocalDateTime(DateTime dtSysDateTime, double dblLocalTimeZone)
		{			
			double dblSysTimeZone = DateTimeHelper.SYSTEMTIMEZONE;
	
			/*correction step, ex. deff is 8,  add 8 hours*/
			DateTime dtValue = dtSysDateTime.AddMinutes((dblLocalTimeZone-dblSysTimeZone)*60);		

			return dtValue;
		}

		/*
		 * @Description : convert the dtLocalDateTime (ex.the timezone of web server) to GMT time
		 * @Param	: DateTime the local date time
		 * @Return	: DateTime the GMT date time
		 **/
		public DateTime ToSystemDateTime(DateTime dtLocalDateTime)
		{			
			// This is the inverse of ToLocalDateTime. With an offset of 8, 20:00 local becomes
			// 12:00 GMT.
			double dblSysTimeZone = DateTimeHelper.SYSTEMTIMEZONE;
			double dMeLocalTimeZone = System.Convert.ToDouble(m_decLocalTimeZone);
			
			/*correction step, ex. deff is -8*/
			DateTime dtValue = dtLocalDateTime.AddHours(dblSysTimeZone - dMeLocalTimeZone);		

			return dtValue;
		}

		/// <summary>
		/// There are two methods in System.TimeZone:
		/// 1. ToLocalTime(DateTime dt) will convert from UTC to local
		/// 2. ToUniversalTime(DateTime dt) will convert from local to UTC  
		/// since our db is SQL server, we use DateTime.Now to get local time,
		/// then use ToUniversalTime to convert it to utc time. Persist it to
		/// db; when we use it, we use ToLocalTime to convert it back to local
		/// time.
		/// </summary>
		/// <returns></returns>
		public static DateTime GetSystemNow()
		{
			TimeZone tz = TimeZone.CurrentTimeZone;
			DateTime dtSysTime = tz.ToUniversalTime(DateTime.Now);

			//sql server can save date time to 3.33 ms, but since it's rounded,
			//sometime it causes the record was updated by persisted to DB while updated time 
			//is later than that saved to DB
			//therefore we make the time less than time in DB.
			long millisecondLeave = dtSysTime.Ticks%10000000; 
			dtSysTime = dtSysTime.AddTicks(-millisecondLeave);
			return dtSysTime;
		}


		/*
		* @Description : return current(in web server), calling date. loss the insignificance date time information. ex.  
		* @Return : DateTime. In this method. The GMT+local offset time is returned combined with the current local offset system
		* */
		public DateTime GetSystemDateNow()
		{
			TimeZone tz = TimeZone.CurrentTimeZone;
			DateTime dtServerTime= tz.ToUniversalTime(DateTime.Now);

			/*rule out the millsecond representation, nano seconds*/
			
			double dblSysTimeZone = System.Convert.ToDouble(m_decLocalTimeZone);
			// Moves to the configured zone and takes midnight there. With offset 8, 2024-01-01
			// 20:00 GMT becomes 2024-01-02 00:00.
			DateTime dtDbTime = dtServerTime.AddMinutes((dblSysTimeZone-DateTimeHelper.SYSTEMTIMEZONE)*60).Date;	   // (8-0)*60			
			
			// Converts that local midnight back to GMT. With offset 8 the result is 2024-01-01
			// 16:00.
			DateTime dtSysTime = dtDbTime.AddMinutes((0-dblSysTimeZone)*60);
			
			//sql server can save date time to 3.33 ms, but since it's rounded,
			//sometime it causes the record was updated by persisted to DB while updated time 
			//is later than that saved to DB
			//therefore we make the time less than time in DB.
			long millisecondLeave = dtSysTime.Ticks%10000000; 
			dtSysTime = dtSysTime.AddTicks(-millisecondLeave);
			return dtSysTime;
		}


		/*
		* @Description : return current(in web server), calling date. loss the insignificance date time information. ex.  
		* @Return : DateTime. In this method. The GMT+local offset time is returned combined with the current local offset system
		* */
		public DateTime GetClientDateNow()
		{
			TimeZone tz = TimeZone.CurrentTimeZone;
			DateTime dtServerTime= tz.ToUniversalTime(DateTime.Now);

			/*rule out the millsecond representation, nano seconds*/
			
			double dblSysTimeZone = System.Convert.ToDouble(m_decLocalTimeZone);
			// Unlike GetSystemDateNow, this returns the local midnight itself, without converting
			// it back to GMT.
			DateTime dtDbTime = dtServerTime.AddMinutes((dblSysTimeZone-DateTimeHelper.SYSTEMTIMEZONE)*60).Date;	   // (8-0)*60			
			long millisecondLeave = dtDbTime.Ticks%10000000; 
			dtDbTime = dtDbTime.AddTicks(-millisecondLeave);
			return dtDbTime;
		}


		public static DateTime ToDate(long lTicks)
		{
			AssertHelper.Assert(lTicks >= DateTime.MinValue.Ticks && lTicks <= DateTime.MaxValue.Ticks, "Invalid DateTime ticks.");
			return new DateTime(lTicks);
		}

		public static TimeSpan ToTimeSpan(long lTicks)
		{
			AssertHelper.Assert(lTicks >= TimeSpan.MinValue.Ticks && lTicks <= TimeSpan.MaxValue.Ticks, "Invalid TimeSpan ticks.");
			return new TimeSpan(lTicks);
		}

	}
}
