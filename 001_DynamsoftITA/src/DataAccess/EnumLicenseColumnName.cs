namespace Dynamsoft.ITA.DataAccess
{
	/// <summary>
	/// Summary description for EnumLicenseColumnName.
	/// </summary>
	public enum EnumLicenseColumnName
	{
		/// <summary>
		/// Column positions; _Last equals the column count, here 2.
		/// </summary>
		LicenseId = 0,
		SerialNo = 1,

		_Last = 2
	}
}
