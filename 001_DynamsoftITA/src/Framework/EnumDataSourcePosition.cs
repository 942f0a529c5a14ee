namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// The codes used in ChartInfo.ColumnIndexToProperty: 1 is the Y aggregate (the series value),
	/// 3 the X field (one picture per value), 5 the first legend field and 7 the second, as
	/// ChartQuery and ChartController read them.
	/// </summary>
	public enum EnumDataSourcePosition
	{
		Series = 1,
		Picture = 3,
		Legends_fieldId1 = 5,
		Legends_fieldId2 = 7
	}
}
