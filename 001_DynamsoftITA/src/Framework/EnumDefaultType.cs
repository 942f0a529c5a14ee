namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumDefaultType.
	/// </summary>
	public enum EnumDefaultType
	{
		/// <summary>
		/// From "default value" table
		/// </summary>
		enumStringValue = 51,

		/// <summary>
		/// From "User" table
		/// </summary>
		enumUserId = 52,

		/// <summary>
		/// From "Group" table.
		/// </summary>
		enumGroupId = 53,
	
		/// <summary>
		/// Generate from clock.
		/// </summary>
		enumClock = 54,

		/// <summary>
		/// the user currently loged in
		/// </summary>
		enumCurrentUser = 55
	}
}
