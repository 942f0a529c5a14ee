namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumDateTime.
	/// </summary>
	public enum EnumDateTime
	{
		/// <summary>
		/// Numbered from 1; enumCustomDay needs a separately given date.
		/// </summary>
		enumToday = 1,
		enumYesterday = 2,
		enumBeforeOneWeek = 3,
		enumBeforeOneMonth = 4,
		enumCustomDay = 5
	}
}
