namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumChartLegendAlignment.
	/// </summary>
	public enum EnumChartLegendAlignment
	{
		/// <summary>
		/// Numbered from 1; enumNone hides the legend.
		/// </summary>
		enumNone = 1,
		enumBottom = 2,
		enumTop = 3,
		enumLeft = 4,
		enumRight = 5,
	}
}
