namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumDisplayType.
	/// </summary>
	public enum EnumDisplayType
	{
		/// <summary>
		/// Numbered from 1, so 0 is not a valid display type.
		/// </summary>
		enumBar = 1,
		enumStackedBar = 2,
		enumArea = 3,
		enumLine = 4,
		enumPie = 5
	}
}
