namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumChartType.
	/// </summary>
	public enum EnumChartType
	{
		/// <summary>
		/// Numbered from 1, so 0 is not a valid chart type.
		/// </summary>
		enumDistribution = 1,
		enumTrend = 2,
		enumAging = 3,
		enumTime = 4,
	}
}
