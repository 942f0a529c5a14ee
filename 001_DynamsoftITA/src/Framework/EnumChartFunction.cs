namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumChartFunction.
	/// </summary>
	public enum EnumChartFunction
	{
		/// <summary>
		/// Numbered from 1, so 0 is not a valid function.
		/// </summary>
		enumCount = 1,
		enumMinimum = 2,
		enumMaximum = 3
	}
}
