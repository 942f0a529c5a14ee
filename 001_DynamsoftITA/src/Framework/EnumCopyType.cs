namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumCopyType.
	/// </summary>
	public enum EnumCopyType
	{
		/// <summary>
		/// From "default value" table
		/// </summary>
		enumStringValue = 61,

		/// <summary>
		/// From "User" table
		/// </summary>
		enumUserId = 62,

		/// <summary>
		/// From "Group" table.
		/// </summary>
		enumGroupId = 63,
	
		/// <summary>
		/// From another field
		/// </summary>
		enumFromField = 64,

		/// <summary>
		/// Generate from clock.
		/// </summary>
		enumClock = 65,

		/// <summary>
		/// the user currently loged in
		/// </summary>
		enumCurrentUser = 66
	}
}
