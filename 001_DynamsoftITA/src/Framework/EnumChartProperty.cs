/*
 * Numbers the settings a chart can hold: axis fields and functions, legends, titles, display
 * switches, project and state lists, and date ranges.
 */
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumChartProperty.
	/// </summary>
	public enum EnumChartProperty
	{
		enumVerticalAxisY_FieldId = 1,
		enumVerticalAxisY_Function = 2,
		enumHorizontalAxisX_FieldId = 3,
		enumHorizontalAxisX_SortType = 4,
		enumLegends_fieldId1 = 5,
		enumLegends_fieldId1_SortType = 6,
		enumLegends_fieldId2 = 7,
		enumLegends_fieldId2_SortType = 8,
		enumChartTitle = 9,
		enumChartFooter = 10,
		enumAxisLabelsX = 11,
		enumAxisLabelsY = 12,
		enumChartLegendAlignment = 13,
		enumChartDisplayType = 14,
		enumIsShowVerticalGrid = 15,
		enumIsShowHorizontalGrid = 16,
		enumIsInvert = 17,
		enumIs3D = 18,
		enumIsColor = 19,
		enumMultiChartIndex = 20,
		enumColumnindexToProperty = 21,
		enumChartType = 22,
		enumProjectId = 23,
		enumIssueTypeIdList = 24,
		enumStateIdList = 25,
		enumHowToCount = 26,
		enumInterval = 27,
		enumStartDate = 28,
		enumEndDate = 29,
		enumIntervalNum = 30,
		enumNumberOf = 31,
		enumIsCumulative = 32,
		/// <summary>
		/// Stays one above the highest property value, 33 after 32 entries numbered from 1, so a
		/// new property belongs before it with this value raised.
		/// </summary>
		__last = 33
	}
}
