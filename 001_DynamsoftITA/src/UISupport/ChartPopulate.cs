/*
 * Turns chart data into grid models that show the figures behind a schedule, trend, aging or time
 * chart. Each public Get*Grid method builds a ChartQuery on the shared DbProvider, lets it fill
 * the ChartInfo with rows, builds a header list from the ChartInfo's ColumnIndexToProperty codes,
 * and attaches the rows to a GridInfo. The schedule grid takes every row on one unpaged page. The
 * other three turn a 1-based page number into a GridInfo page, record a parsed sort column, and
 * cut out that page's rows with their LoadValues variant. Header names for field columns come from
 * Field objects built on the same provider.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for ChartPopulate.
	/// </summary>
	public class ChartPopulate
	{
		/// <summary>
		/// Connection shared by every ChartQuery and every Field lookup this class creates; it is
		/// exposed unchanged through GetDbProvider.
		/// </summary>
		private DbProvider m_objDbProvider = null;
		/// <summary>
		/// Sort expression taken from the two-argument constructor, or an empty string when the
		/// one-argument constructor is used.
		/// </summary>
		private string m_strSortExpression = null;

		/// <summary>
		/// Constructor with Database Connection.
		/// </summary>
		public ChartPopulate(DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
			// Starts as an empty string rather than null, so an object built this way never holds
			// a null sort expression.
			m_strSortExpression = string.Empty;
		}

		/// <summary>
		/// Constructor with Database Connection and Sort Expression.
		/// </summary>
		public ChartPopulate(DbProvider objDbProvider,String strSortExpression)
		{
			m_objDbProvider = objDbProvider;
			m_strSortExpression = strSortExpression;
		}

		/// <summary>
		/// Return the Database Connection Instance.
		/// </summary>
		public DbProvider GetDbProvider()
		{
			return m_objDbProvider;
		}

		/// <summary>
		/// Get the Chart Grid Information for Schedule Chart
		/// </summary>
		/// <returns>GridInfo object containt Chart's Grid information</returns>
		public GridInfo GetChartGrid(ChartInfo objChartInfo)
		{
			// A new query object is built on each call; it shares only the stored provider, so no
			// query state carries over between calls.
			ChartQuery objQuery = new ChartQuery(m_objDbProvider);

			// Only this local parameter is reassigned to the ChartInfo the query returns; the
			// caller's own variable still refers to the object it passed in.
			objChartInfo = objQuery.GetChartData(objChartInfo);
			
			// Page index 0 with a page size of Int32.MaxValue puts every row on a single page.
			GridInfo objGridInfo = new GridInfo(0,Int32.MaxValue);			//Add for getting a valid objGridInfo object
			ArrayList objHeaderList = GetChartHeader(objChartInfo);			//Initial objHeaderList
			objGridInfo.SetHeaderList(objHeaderList);			
			// The query's DataSource is attached as is, with no page slicing, unlike the trend,
			// aging and time grids.
			objGridInfo.SetValueList(objChartInfo.DataSource);

			// With all rows on one page, the paging and record-count part of the footer is hidden.
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(false);

			return objGridInfo;
		}

		/// <summary>
		/// Get Chart Grid Header Information
		/// </summary>
		/// <returns>ArrayList contain the Grid Header Information</returns>
		private ArrayList GetChartHeader(ChartInfo objChartInfo)
		{

			ArrayList objHeaderList = new ArrayList();
			GridHeader objGridHeader = null;
			Field objField = null;
			int[] columnIndexToProperty = objChartInfo.ColumnIndexToProperty;
			// Width for field columns depends on how many codes the array holds: two or fewer
			// (including none) give 450, exactly three give 225, and four or more give 150. For
			// example, [3,5,1] gives each field column 225, while the value column stays at a
			// fixed 100.
			int colnWidth = 450;
			if (columnIndexToProperty.Length == 3)
			{
				colnWidth = 225;
			}
			else if (   columnIndexToProperty.Length >= 4  )
			{
				colnWidth = 150;
			}
			for (int index = 0; index < columnIndexToProperty.Length; index++)
			{
				// The header's column index is the position in the code array, so a column keeps
				// its data position even when an earlier code adds no header.
				int iColumnIndex = index;
				
				// Code 1 is the value column. Its caption follows the Y-axis function, and a
				// function other than count, maximum or minimum adds no header for that position.
				if (columnIndexToProperty[index] == 1) {
					if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumCount)
					{
						objGridHeader = new GridHeader(iColumnIndex,"Count",EnumDisplayFormat.enumPlainText);
						objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
						objGridHeader.SetIsVisible(true);
						objGridHeader.SetColumnAlign("left");
						objHeaderList.Add(objGridHeader);
					}
					else
					{
						if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMaximum)
						{
							objGridHeader = new GridHeader(iColumnIndex,"Maximum",EnumDisplayFormat.enumPlainText);
							objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
							objGridHeader.SetIsVisible(true);
							objGridHeader.SetColumnAlign("left");
							objHeaderList.Add(objGridHeader);
						}
						else
						{
							if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMinimum)
							{
								objGridHeader = new GridHeader(iColumnIndex,"Minimum",EnumDisplayFormat.enumPlainText);
								objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
								objGridHeader.SetIsVisible(true);
								objGridHeader.SetColumnAlign("left");
								objHeaderList.Add(objGridHeader);
							}
						}
					}
				}

				else if (  columnIndexToProperty[index] == 3 )	//X--
				{
                    // A field id of 0 means no field is set, so no header is added and the list
                    // ends up shorter than the code array. A non-zero id is loaded through a Field
                    // on the shared provider to get its caption.
                    if (objChartInfo.HorizontalAxisX_FieldId != 0) {
                        objField = new Field(objChartInfo.HorizontalAxisX_FieldId, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
				}
                else if (columnIndexToProperty[index] == 5)	{
                    // Code 5 takes its caption from the first legend field, with the same rule
                    // that an id of 0 adds nothing.
                    if (objChartInfo.Legends_fieldId1 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId1, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }				
                else if (columnIndexToProperty[index] == 7) {
                    // Code 7 takes its caption from the second legend field. Codes other than 1,
                    // 3, 5 and 7 add no header at all.
                    if (objChartInfo.Legends_fieldId2 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId2, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }
			}
			
			// Example: codes [3,1] with the count function give (0, X field name, width 450) and
			// (1, "Count", width 100).
			return objHeaderList;
		}

		/// <summary>
		/// Get the Chart Grid Information for Trend Chart
		/// </summary>
		/// <returns>GridInfo object containt Chart's Grid information</returns>
		public GridInfo GetTrendChartGrid(int displayPageIndex,int pageSize, string strSortInfo, ChartInfo objChartInfo)
		{
			// Fills the ChartInfo through the trend query and then shares the paging and sort
			// handling used by the aging and time grids.
			ChartQuery objQuery = new ChartQuery(m_objDbProvider);

			objChartInfo = objQuery.GetTrendChartData(objChartInfo);
			GridInfo objGridInfo = null;
			// A page size of 0 means no paging: all rows go on page 0. Otherwise the 1-based
			// display page becomes a 0-based index, so display page 3 with size 20 gives
			// GridInfo(2, 20).
			if (pageSize != 0)
			{
				objGridInfo = new GridInfo((displayPageIndex-1),pageSize);					
			}
			else
			{
				objGridInfo = new GridInfo(0,Int32.MaxValue);		
			}

			//sort info
			int iCol = 0;
			// These defaults, column 0 ascending, stand for whatever DoSortForGrid does not assign
			// from strSortInfo.
			EnumSortType enumSortType = EnumSortType.enumAsc;
			PopulatePublic.DoSortForGrid(strSortInfo, ref iCol, ref enumSortType);
			// Only the column index is stored on the grid, as a string. The rows passed on by
			// LoadValues stay in the order the query returned them.
			objGridInfo.SetSortColumnIndex(iCol.ToString());

			ArrayList objHeaderList = GetTrendChartHeader(objChartInfo);			//Initial objHeaderList
			
			objGridInfo.SetHeaderList(objHeaderList);
			// Headers must be set before this call, because LoadValues reads the page index and
			// size from the footer of the same GridInfo and returns that object.
			objGridInfo = LoadValues(objGridInfo,iCol,enumSortType, objChartInfo);
			return objGridInfo;
		}

		/// <summary>
		/// Get Chart Grid Header Information
		/// </summary>
		/// <returns>ArrayList contain the Grid Header Information</returns>
		private ArrayList GetTrendChartHeader(ChartInfo objChartInfo)
		{
			ArrayList objHeaderList = new ArrayList();
			GridHeader objGridHeader = null;
			Field objField = null;
			int[] columnIndexToProperty = objChartInfo.ColumnIndexToProperty;
			// The thresholds are one lower than in GetChartHeader because a leading date column is
			// always added. Two codes make three columns at 225 each, and three or more codes give
			// 150.
			int colnWidth = 450;
			if (columnIndexToProperty.Length == 2)
			{
				colnWidth = 225;
			}
			else if (   columnIndexToProperty.Length >= 3  )
			{
				colnWidth = 150;
			}

			// The leading date column is fixed at index 0 and shares the field-column width.
			objGridHeader = new GridHeader(0,"Start Date",EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(colnWidth,EnumWidthType.enumAbosolute);
			objGridHeader.SetIsVisible(true);
			objGridHeader.SetColumnAlign("left");
			objHeaderList.Add(objGridHeader);

			for (int index = 0; index < columnIndexToProperty.Length; index++)
			{
				// Data columns are shifted right by one to make room for the date column at index
				// 0.
				int iColumnIndex = index + 1;
				
				// Code 1 follows the same caption rules as the schedule header: count, maximum or
				// minimum at a fixed width of 100, and no header for any other function.
				if (columnIndexToProperty[index] == 1)
				{
					if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumCount)
					{
						objGridHeader = new GridHeader(iColumnIndex,"Count",EnumDisplayFormat.enumPlainText);
						objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
						objGridHeader.SetIsVisible(true);
						objGridHeader.SetColumnAlign("left");
						objHeaderList.Add(objGridHeader);
					}
					else
					{
						if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMaximum)
						{
							objGridHeader = new GridHeader(iColumnIndex,"Maximum",EnumDisplayFormat.enumPlainText);
							objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
							objGridHeader.SetIsVisible(true);
							objGridHeader.SetColumnAlign("left");
							objHeaderList.Add(objGridHeader);
						}
						else
						{
							if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMinimum)
							{
								objGridHeader = new GridHeader(iColumnIndex,"Minimum",EnumDisplayFormat.enumPlainText);
								objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
								objGridHeader.SetIsVisible(true);
								objGridHeader.SetColumnAlign("left");
								objHeaderList.Add(objGridHeader);
							}
					  }
					}
				}
				
				else if (  columnIndexToProperty[index] == 3 )	//X--
				{
                    // A field id of 0 leaves this position without a header, though later
                    // positions still use index+1.
                    if (objChartInfo.HorizontalAxisX_FieldId != 0) {
                        objField = new Field(objChartInfo.HorizontalAxisX_FieldId, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
				}
				else if(columnIndexToProperty[index] == 5)	
				{
                    if (objChartInfo.Legends_fieldId1 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId1, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }
				
                else if(columnIndexToProperty[index] == 7)	
				{
                    if (objChartInfo.Legends_fieldId2 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId2, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }
				
			}
			
			// Example: codes [3,1] with the maximum function give "Start Date" at 0, the X field
			// at 1 and "Maximum" at 2, the first two at width 225.
			return objHeaderList;
		}

		/// <summary>
		/// Set the Data to the Grid.
		/// </summary>
		public GridInfo LoadValues(GridInfo objGridInfo, int iSortColumIndex,EnumSortType enumSortType, ChartInfo objChartInfo)
		{
			// Paging values are read back from the footer that the GridInfo constructor was given
			// by the caller.
			GridFooter objFooter = objGridInfo.GetFooter();
			int iPageIndex = objFooter.GetPageIndex();
			int iPageSize = objFooter.GetPageSize();

			// Inclusive row range of the current page. Page index 2 with size 20 gives rows 40 to
			// 59. With the unpaged setting (index 0, size Int32.MaxValue) the end is
			// Int32.MaxValue - 1, which covers any row count.
			int iBeginIndex = (iPageIndex) * iPageSize;
			int iEndIndex = iBeginIndex + iPageSize - 1;

			ArrayList objValueList = new ArrayList();
			int iCurrentCount = 0;
			IList objSourceValues = objChartInfo.DataSource;
			iCurrentCount = objSourceValues.Count; 
			// Copies only the rows inside the range and stops at the first row past the end. A
			// page index past the data leaves the list empty.
			for (int i=0; i<iCurrentCount; i++)
			{
				if (i >= iBeginIndex && i <= iEndIndex)
				{
					objValueList.Add(objSourceValues[i]);
				}
				else if (i>iEndIndex)
				{
					break;
				}
			}

			objGridInfo.SetValueList(objValueList);
			// The total is the full DataSource count, not the page count, so the footer shows all
			// available records. Example: 45 rows with size 20 on page index 2 gives 5 rows shown
			// and a total of 45.
			objGridInfo.GetFooter().SetTotalRecords(iCurrentCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}

		/// <summary>
		/// Get the Chart Grid Information for Aging Chart.
		/// </summary>
		public GridInfo GetAgingChartGrid(int displayPageIndex,int pageSize, string strSortInfo, ChartInfo objChartInfo)
		{
			// Same flow as the trend grid, but rows come from the aging query and headers from
			// GetAgingChartHeader.
			ChartQuery objQuery = new ChartQuery(m_objDbProvider);

			objChartInfo = objQuery.GetAgingChartData(objChartInfo);
			GridInfo objGridInfo = null;
			// Page size 0 puts all rows on page 0; otherwise display page n becomes page index
			// n-1.
			if (pageSize != 0)
			{
				objGridInfo = new GridInfo((displayPageIndex-1),pageSize);					
			}
			else
			{
				objGridInfo = new GridInfo(0,Int32.MaxValue);		
			}

			//sort info
			int iCol = 0;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			// Parses strSortInfo into column and direction; only the column index is then stored
			// on the grid.
			PopulatePublic.DoSortForGrid(strSortInfo, ref iCol, ref enumSortType);
			objGridInfo.SetSortColumnIndex(iCol.ToString());

			ArrayList objHeaderList = GetAgingChartHeader(objChartInfo);			//Initial objHeaderList
			
			objGridInfo.SetHeaderList(objHeaderList);
			// Headers are set first, then LoadValues_Aging cuts the current page out of the
			// query's rows.
			objGridInfo = LoadValues_Aging(objGridInfo,iCol,enumSortType, objChartInfo);
			return objGridInfo;
		}

		/// <summary>
		/// Get Chart Grid Header Information
		/// </summary>
		/// <returns>ArrayList contain the Grid Header Information</returns>
		private ArrayList GetAgingChartHeader(ChartInfo objChartInfo)
		{
			ArrayList objHeaderList = new ArrayList();
			GridHeader objGridHeader = null;
			Field objField = null;
			int[] columnIndexToProperty = objChartInfo.ColumnIndexToProperty;
			// The date column and the field columns get separate widths. Two or fewer codes give
			// 200 and 450, exactly two give 225 and 225, and three or more give 220 and 115.
			int colnWidth = 450;
			int firstWidth = 200;
			if (columnIndexToProperty.Length == 2)
			{
				colnWidth = 225;
				firstWidth = 225;
			}
			else if (   columnIndexToProperty.Length >= 3  )
			{
				colnWidth = 115;
				firstWidth = 220;
			}

			// The leading date column sits at index 0, so the data columns below start at index 1.
			objGridHeader = new GridHeader(0,"Date",EnumDisplayFormat.enumPlainText);
			objGridHeader.SetWidth(firstWidth,EnumWidthType.enumAbosolute);
			objGridHeader.SetIsVisible(true);
			objGridHeader.SetColumnAlign("left");
			objHeaderList.Add(objGridHeader);

			for (int index = 0; index < columnIndexToProperty.Length; index++)
			{
				int iColumnIndex = index + 1;
				
				// Code 1 gets a "Count", "Maximum" or "Minimum" caption at width 100, or no header
				// for any other function.
				if (columnIndexToProperty[index] == 1)
				{
					if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumCount)
					{
						objGridHeader = new GridHeader(iColumnIndex,"Count",EnumDisplayFormat.enumPlainText);
						objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
						objGridHeader.SetIsVisible(true);
						objGridHeader.SetColumnAlign("left");
						objHeaderList.Add(objGridHeader);
					}
					else
					{
						if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMaximum)
						{
							objGridHeader = new GridHeader(iColumnIndex,"Maximum",EnumDisplayFormat.enumPlainText);
							objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
							objGridHeader.SetIsVisible(true);
							objGridHeader.SetColumnAlign("left");
							objHeaderList.Add(objGridHeader);
						}
						else
						{
							if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMinimum)
							{
								objGridHeader = new GridHeader(iColumnIndex,"Minimum",EnumDisplayFormat.enumPlainText);
								objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
								objGridHeader.SetIsVisible(true);
								objGridHeader.SetColumnAlign("left");
								objHeaderList.Add(objGridHeader);
							}
					  }
					}
				}
				
				else if (  columnIndexToProperty[index] == 3 )	//X--
				{
                    // Field columns need a non-zero id; their caption is the name loaded through a
                    // Field on the shared provider.
                    if (objChartInfo.HorizontalAxisX_FieldId != 0) {
                        objField = new Field(objChartInfo.HorizontalAxisX_FieldId, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
				}
				else if(columnIndexToProperty[index] == 5)	
				{
                    if (objChartInfo.Legends_fieldId1 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId1, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }
				
                else if(columnIndexToProperty[index] == 7)	
				{
                    if (objChartInfo.Legends_fieldId2 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId2, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }
				
			}
			
			// Example: codes [3,5,1] with the minimum function give "Date" at 220, two field
			// columns at 115 each, and "Minimum" at 100.
			return objHeaderList;
		}

		/// <summary>
		/// Set the Data to the Aging Chart Grid.
		/// </summary>
		public GridInfo LoadValues_Aging(GridInfo objGridInfo, int iSortColumIndex,EnumSortType enumSortType, ChartInfo objChartInfo)
		{
			// Uses the same inclusive page-range slicing as LoadValues, reading the page index and
			// size from the grid's footer.
			GridFooter objFooter = objGridInfo.GetFooter();
			int iPageIndex = objFooter.GetPageIndex();
			int iPageSize = objFooter.GetPageSize();

			// Page index 1 with size 10 gives rows 10 to 19.
			int iBeginIndex = (iPageIndex) * iPageSize;
			int iEndIndex = iBeginIndex + iPageSize - 1;

			ArrayList objValueList = new ArrayList();
			int iCurrentCount = 0;
			IList objSourceValues = objChartInfo.DataSource;
			iCurrentCount = objSourceValues.Count; 
			// Stops scanning as soon as a row lies past the page end, so later rows are never
			// read.
			for (int i=0; i<iCurrentCount; i++)
			{
				if (i >= iBeginIndex && i <= iEndIndex)
				{
					objValueList.Add(objSourceValues[i]);
				}
				else if (i>iEndIndex)
				{
					break;
				}
			}

			objGridInfo.SetValueList(objValueList);
			// Records the full row count, so the footer can show the total number of records
			// behind the current page.
			objGridInfo.GetFooter().SetTotalRecords(iCurrentCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}
		
		/// <summary>
		/// Get Gridinfo for time chart.
		/// </summary>
		public GridInfo GetTimeChartGrid(int displayPageIndex,int pageSize, string strSortInfo, ChartInfo objChartInfo)
		{
			// Same flow as the trend grid, with rows from the time query and headers that end in
			// an average-time column.
			ChartQuery objQuery = new ChartQuery(m_objDbProvider);

			objChartInfo = objQuery.GetTimeChartData(objChartInfo);
			GridInfo objGridInfo = null;
			// Page size 0 disables paging; otherwise the 1-based display page becomes a 0-based
			// page index.
			if (pageSize != 0)
			{
				objGridInfo = new GridInfo((displayPageIndex-1),pageSize);					
			}
			else
			{
				objGridInfo = new GridInfo(0,Int32.MaxValue);		
			}

			//sort info
			int iCol = 0;
			EnumSortType enumSortType = EnumSortType.enumAsc;
			// The parsed sort column is stored on the grid; LoadValues_Time keeps the query's row
			// order.
			PopulatePublic.DoSortForGrid(strSortInfo, ref iCol, ref enumSortType);
			objGridInfo.SetSortColumnIndex(iCol.ToString());

			ArrayList objHeaderList = GetTimeChartHeader(objChartInfo);			//Initial objHeaderList
			
			objGridInfo.SetHeaderList(objHeaderList);
			// Headers go in first, then this page's rows are sliced from the DataSource.
			objGridInfo = LoadValues_Time(objGridInfo,iCol,enumSortType, objChartInfo);
			return objGridInfo;
		}

		/// <summary>
		/// Get the Header info for Time Chart Grid.
		/// </summary>
		private ArrayList GetTimeChartHeader(ChartInfo objChartInfo)
		{
			ArrayList objHeaderList = new ArrayList();
			GridHeader objGridHeader = null;
			Field objField = null;
			int[] columnIndexToProperty = objChartInfo.ColumnIndexToProperty;
			// There is no leading date column here, but an average column is always added at the
			// end, hence thresholds of 2 and 3. Two codes make three columns at 225, and three or
			// more codes give 150.
			int colnWidth = 450;
			if (columnIndexToProperty.Length == 2)
			{
				colnWidth = 225;
			}
			else if (   columnIndexToProperty.Length >= 3  )
			{
				colnWidth = 150;
			}
			for (int index = 0; index < columnIndexToProperty.Length; index++)
			{
				// Columns keep their position in the code array, with no shift, because the extra
				// column here comes last.
				int iColumnIndex = index;					

				// For the count function the caption reads "Issue Count" instead of "Count";
				// maximum and minimum match the other headers.
				if (columnIndexToProperty[index] == 1)
				{
					if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumCount)
					{
						objGridHeader = new GridHeader(iColumnIndex,"Issue Count",EnumDisplayFormat.enumPlainText);
						objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
						objGridHeader.SetIsVisible(true);
						objGridHeader.SetColumnAlign("left");
						objHeaderList.Add(objGridHeader);
					}
					else
					{
						if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMaximum)
						{
							objGridHeader = new GridHeader(iColumnIndex,"Maximum",EnumDisplayFormat.enumPlainText);
							objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
							objGridHeader.SetIsVisible(true);
							objGridHeader.SetColumnAlign("left");
							objHeaderList.Add(objGridHeader);
						}
						else
						{
							if (objChartInfo.VerticalAxisY_Function == EnumChartFunction.enumMinimum)
							{
								objGridHeader = new GridHeader(iColumnIndex,"Minimum",EnumDisplayFormat.enumPlainText);
								objGridHeader.SetWidth(100,EnumWidthType.enumAbosolute);
								objGridHeader.SetIsVisible(true);
								objGridHeader.SetColumnAlign("left");
								objHeaderList.Add(objGridHeader);
							}
					  }
					}
				}
				
				else if (  columnIndexToProperty[index] == 3 )	//X--
				{
                    // Field columns are added only for non-zero ids, each named through a Field
                    // lookup on the shared provider.
                    if (objChartInfo.HorizontalAxisX_FieldId != 0) {
                        objField = new Field(objChartInfo.HorizontalAxisX_FieldId, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
				}
				else if(columnIndexToProperty[index] == 5)
				{
                    if (objChartInfo.Legends_fieldId1 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId1, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }
				
                else if(columnIndexToProperty[index] == 7)
				{
                    if (objChartInfo.Legends_fieldId2 != 0) {
                        objField = new Field(objChartInfo.Legends_fieldId2, m_objDbProvider);
                        objGridHeader = new GridHeader(iColumnIndex, objField.GetFieldName(), EnumDisplayFormat.enumPlainText);
                        objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
                        objGridHeader.SetIsVisible(true);
                        objGridHeader.SetColumnAlign("left");
                        objHeaderList.Add(objGridHeader);
                    }
                }				
			}

			// The average column always takes index Length, one past the last code, whatever codes
			// were skipped. A day interval labels it in days, and any other interval labels it in
			// hours.
			if (objChartInfo.Interval == EnumInterval.enumDay)
			{
				objGridHeader = new GridHeader(columnIndexToProperty.Length,"Average Time(day(s))",EnumDisplayFormat.enumPlainText);
				objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
					objGridHeader.SetIsVisible(true);
					objGridHeader.SetColumnAlign("left");
					objHeaderList.Add(objGridHeader);
			}
			else
			{
				objGridHeader = new GridHeader(columnIndexToProperty.Length,"Average Time(hour(s))",EnumDisplayFormat.enumPlainText);
				objGridHeader.SetWidth(colnWidth, EnumWidthType.enumAbosolute);
					objGridHeader.SetIsVisible(true);
					objGridHeader.SetColumnAlign("left");
					objHeaderList.Add(objGridHeader);
			}
			// Example: codes [3,1] with the count function and a day interval give the X field at
			// 0 (width 225), "Issue Count" at 1 and "Average Time(day(s))" at 2 (width 225).
			return objHeaderList;
		}

		/// <summary>
		/// Set the data to the Time Chart Grid.
		/// </summary>
		public GridInfo LoadValues_Time(GridInfo objGridInfo, int iSortColumIndex,EnumSortType enumSortType, ChartInfo objChartInfo)
		{
			// Uses the same inclusive slicing as the other LoadValues methods, with the page index
			// and size taken from the grid's footer.
			GridFooter objFooter = objGridInfo.GetFooter();
			int iPageIndex = objFooter.GetPageIndex();
			int iPageSize = objFooter.GetPageSize();

			// Page index 0 with size 25 gives rows 0 to 24.
			int iBeginIndex = (iPageIndex) * iPageSize;
			int iEndIndex = iBeginIndex + iPageSize - 1;

			ArrayList objValueList = new ArrayList();
			int iCurrentCount = 0;
			IList objSourceValues = objChartInfo.DataSource;
			iCurrentCount = objSourceValues.Count; 
			// Rows inside the range are copied in source order, and the loop breaks once past the
			// end.
			for (int i=0; i<iCurrentCount; i++)
			{
				if (i >= iBeginIndex && i <= iEndIndex)
				{
					objValueList.Add(objSourceValues[i]);
				}
				else if (i>iEndIndex)
				{
					break;
				}
			}

			objGridInfo.SetValueList(objValueList);
			// The footer gets the full row count, and the paging display is turned on even when
			// all rows fit on one page.
			objGridInfo.GetFooter().SetTotalRecords(iCurrentCount);
			objGridInfo.GetFooter().SetIsPageAndRecordsVisible(true);

			return objGridInfo;
		}
	};
}
