/*
 * Reads licence details from a serial number through one native library call in the constructor,
 * and the getters then read the results. Each int or long array is an output slot that the native
 * code fills at element 0. The expiration value stays in native form until GetExpireDate asks the
 * library for its year, month and day. A rejected serial number, or a system error during the
 * call, is reported as an ITAException.
 */
using System;
using System.Runtime.InteropServices; //for dll
using System.Security;
using Framework = Dynamsoft.ITA.Framework;
using System.Text;
using Web = System.Web;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for LicenseHelper.
	/// </summary>
	public class LicenseHelper
	{

		/// <summary>
		/// Fills element 0 of each output array. The constructor treats a false return as an
		/// invalid serial number.
		/// </summary>
		[DllImport("LicenseAuthenticate.dll", EntryPoint = "GetSerialNumberInfo", CallingConvention = CallingConvention.Cdecl)]		
		static extern bool GetSerialNumberInfo(
				[MarshalAs(UnmanagedType.LPArray)]byte[]serialNumber, 			// input 			
				[MarshalAs(UnmanagedType.LPArray)]int[]userID, 					// output 			
				[MarshalAs(UnmanagedType.LPArray)]int[]productEdition, 			// output 			
				[MarshalAs(UnmanagedType.LPArray)]int[]licenseType, 				// output 			
				[MarshalAs(UnmanagedType.LPArray)]int[]licenseCount, 			// output 			
				[MarshalAs(UnmanagedType.LPArray)]int[]licenseOpenable, 			// output 			
				[MarshalAs(UnmanagedType.LPArray)]int[]starterPack, 				// output 			
				[MarshalAs(UnmanagedType.LPArray)]long[]expirationDate            // output           
			);

		[DllImport("LicenseAuthenticate.dll", EntryPoint = "GetExpirationYear", CallingConvention = CallingConvention.Cdecl)]
		static extern int GetExpireYear( [MarshalAs(UnmanagedType.LPArray)]long[]expirationDate);
		[DllImport("LicenseAuthenticate.dll", EntryPoint = "GetExpirationMonth", CallingConvention = CallingConvention.Cdecl)]
		static extern int GetExpireMonth([MarshalAs(UnmanagedType.LPArray)]long[]expirationDate);
		[DllImport("LicenseAuthenticate.dll", EntryPoint = "GetExpirationDay", CallingConvention = CallingConvention.Cdecl)]
		static extern int GetExpireDay([MarshalAs(UnmanagedType.LPArray)]long[]expirationDate);

		[DllImport("LicenseAuthenticate.dll", EntryPoint = "IsSerialNumberValid", CallingConvention = CallingConvention.Cdecl)]		
		public static extern bool IsSerialNumberValid([MarshalAs(UnmanagedType.LPArray)]byte[]serialNumber);

		[DllImport("LicenseAuthenticate.dll", EntryPoint = "GetSoftwareEdition", CallingConvention = CallingConvention.Cdecl)]
		static extern int GetSoftwareEdition();
		
		/// <summary>
		/// The constructor replaces this with the serial's encoded bytes, so the 128-byte size only
		/// holds until then.
		/// </summary>
		public byte[] m_byteSerialNumber = new byte[128];
		/// <summary>
		/// These are one-element arrays so that the marshalled pointer gives the native code a
		/// place to write; element 0 holds the result.
		/// </summary>
		public int[] m_iCompanyId = new int[1];
		public int[] m_iProductEdition = new int[1];
		public int[] m_iLicenseType = new int[1];
		public int[] m_iLicenseCount = new int[1];
		public int[] m_iLicenseOpenable = new int[1];
		public int[] m_iStarterPack= new int[1];
		public long[] m_dateExpireDate= new long[1];

		//Constructor
		public LicenseHelper( string strSerialNumber)
		{
			try
			{
				// Encoding.Unicode gives UTF-16 bytes, two per character, with no terminator
				// added. A null string throws ArgumentNullException, which the catch below reports
				// as a check failure.
				m_byteSerialNumber = System.Text.Encoding.Unicode.GetBytes(strSerialNumber);
				bool bValidSerialNumber = GetSerialNumberInfo(m_byteSerialNumber, 
					m_iCompanyId, 
					m_iProductEdition, 
					m_iLicenseType, 
					m_iLicenseCount, 
					m_iLicenseOpenable, 
					m_iStarterPack, 
					m_dateExpireDate);
				if( bValidSerialNumber == false )
					throw new Framework.ITAException( Framework.EnumITAException.enumSerialNumberInvalid );
			}
			catch( SystemException objException )
			{
				// Errors such as a missing native library (DllNotFoundException) are system
				// exceptions, and they are rethrown as ITAException with the original message.
				throw new Framework.ITAException( objException.Message, Framework.EnumITAException.enumSerialNumberCheckFail );
			}

		}
		
		public int GetCompanyId()
		{
			return m_iCompanyId[0];
		}
		
		public Framework.EnumLicense GetLicenseType()
		{		
			// The raw int is cast directly, so a number with no named enum member comes through as
			// that number.
			return (Framework.EnumLicense)m_iLicenseType[0];
		}

		public int GetStarterPack()
		{		
			return m_iStarterPack[0];
		}


		public int GetCount()
		{
			return m_iLicenseCount[0];
		}


		public long GetExpireDate()
		{
	
			int iYear = GetExpireYear(m_dateExpireDate);
			int iMonth = GetExpireMonth(m_dateExpireDate);
			int iDay = GetExpireDay(m_dateExpireDate);
			// The parts are not zero-padded, giving a yyyy-M-d string. DateTime.Parse reads it
			// under the current culture and throws FormatException when the parts form no valid
			// date.
			string strDatetime = iYear.ToString() + "-" + iMonth.ToString() + "-" + iDay.ToString();
			DateTime dateExpireDate = DateTime.Parse(strDatetime);
			// Returns ticks (100-nanosecond units) for midnight of that day.
			return dateExpireDate.Ticks;
		}
		
	}

}
