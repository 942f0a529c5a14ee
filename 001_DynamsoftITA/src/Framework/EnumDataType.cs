namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumDataType.
	/// </summary>
	public enum EnumDataType
	{
		/// <summary>
		/// Numbered from 1, so 0 is not a valid data type.
		/// </summary>
		enumInt = 1,
        enumString = 2,
		enumLong = 3,
		enumFloat = 4,
		enumDouble = 5
	}
}
