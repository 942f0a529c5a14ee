namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumAllowedValueFrom.
	/// </summary>
	public enum EnumAllowedValueFrom
	{
		/// <summary>
		/// From "AllowedValue" table.
		/// </summary>
		enumAllowedValue = 41,

		/// <summary>
		/// From "User" table
		/// </summary>
		enumAllowedValueUser = 42
	}
}
