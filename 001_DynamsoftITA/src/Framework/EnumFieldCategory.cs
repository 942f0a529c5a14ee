namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumFieldCategory.
	/// </summary>
	public enum EnumFieldCategory
	{
		/// <summary>
		/// Numbered from 1, so 0 is not a valid category.
		/// </summary>
		enumSystem = 1,
		enumCommon = 2,
		enumUserDefined = 3
	}
}
