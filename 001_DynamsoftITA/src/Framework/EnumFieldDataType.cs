namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumFieldDataType.
	/// </summary>
	public enum EnumFieldDataType
	{
		/// <summary>
		/// Numbered from 1 with no gaps, up to enumUser at 8.
		/// </summary>
		enumString = 1,
		enumInteger = 2,
		enumDecimal = 3,
		enumDateTime = 4,
		enumDate = 5,
		enumHTML = 6,
		enumPlainText = 7,
		enumUser = 8
	}
}
