/*
 * Builds the chart panes for a web page from one chart request, using the ZedGraph library. The
 * constructor runs the query that fits the chart type, sets the project title, then groups the
 * returned rows into m_arryChartDataSource. DrawGraphics is the public entry point. It clears the
 * master pane, and Draw picks the pane builders from ChartDisplayType. Each builder reads the
 * shared ChartInfo, locates columns through ColumnIndexToProperty (the codes 1, 3, 5 and 7 are
 * searched for) and turns the rows into series, x labels and colours.
 */
using System;
using System.Web;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using ZedGraph;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.UISupport;
using Dynamsoft.ITA.Business;
namespace Dynamsoft.ITA.Web
{
	public partial class ChartController
	{
		/// <summary>
		/// Holds the ChartInfo returned by the query, not the one passed in. Every pane builder
		/// reads its DataSource rows (string arrays), its column map and its display settings.
		/// </summary>
		private ChartInfo m_objChartInfo;
		/// <summary>
		/// Kept because CreateLinePane runs a second query on this provider to find the earliest
		/// creation time when no start date is set.
		/// </summary>
		private DbProvider m_objDbProvider;
		/// <summary>
		/// Set by AnalyseSource. In flat mode (column map of two entries or fewer) it refers to
		/// DataSource itself. Otherwise it is a list of groups, each an ArrayList of rows that
		/// share the value of the column mapped to 3.
		/// </summary>
		private IList m_arryChartDataSource = new ArrayList();

		/// <summary>
		/// The query replaces the request object, so every later step must use m_objChartInfo and
		/// not objChartInfo.
		/// </summary>
		public ChartController(ChartInfo objChartInfo, DbProvider objDbProvider)
		{
			m_objDbProvider = objDbProvider;
			//DataLayer 넣기
			ChartQuery objChartQuery = new ChartQuery(objDbProvider);
			// Trend and aging charts have their own queries, and every other type goes through
			// GetChartData. The chosen query decides which columns the rows carry.
			if(objChartInfo.ChartType == EnumChartType.enumTrend)
			
				m_objChartInfo = objChartQuery.GetTrendChartData(objChartInfo);
				
			else if(objChartInfo.ChartType == EnumChartType.enumAging)
				
				m_objChartInfo =  objChartQuery.GetAgingChartData(objChartInfo);
			
			else
			 m_objChartInfo = objChartQuery.GetChartData(objChartInfo);

			// Both calls read m_objChartInfo, so they must come after the query result is
			// assigned.
			GetTitle(m_objChartInfo);
			AnalyseSource();
		}
		
		/// <summary>
		/// Writes the title to m_objChartInfo rather than to the parameter. The constructor passes
		/// that same object, so the two are one here. With ProjectId 0 the title stays as the query
		/// left it.
		/// </summary>
		private void GetTitle(ChartInfo objChartInfo)
		{
			DbProvider dbProvider = null;
			try
			{
                // Uses its own provider, not m_objDbProvider, and closes it in the finally block
                // whether the project lookup succeeds or throws.
                dbProvider = new DbProvider();
				if(objChartInfo.ProjectId != 0)
				{
					Project objProject = new Project(objChartInfo.ProjectId, dbProvider);
					m_objChartInfo.ChartTitle = "Issue statistics chart of project \"" + objProject.GetName() + "\"";
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if(dbProvider != null)
				{
					dbProvider.CloseConnection();
				}
			}
		}
		
		#region 公共方法

		#region DrawGraphics	
		/// <summary>
		/// Clearing PaneList first means repeated calls redraw, instead of adding a second set of
		/// panes beside the first.
		/// </summary>
		public void DrawGraphics(Graphics g, MasterPane mPane)
		{
			//Clear
			mPane.PaneList.Clear();
			mPane.Title.Text = m_objChartInfo.ChartTitle;
			mPane.InnerPaneGap = 10;			
			Draw(m_arryChartDataSource, mPane, g);
			// Lays out every added pane in one row, so several pies from grouped data sit side by
			// side.
			mPane.SetLayout(g, PaneLayout.SingleRow);
			// Runs after the panes are added so the axis scales are worked out from the finished
			// curves.
			mPane.AxisChange(g);
		}

		#endregion

		#region Draw
		/// <summary>
		/// Adds panes according to ChartDisplayType. A display type that matches no branch adds
		/// nothing, and the master pane keeps only its title.
		/// </summary>
		private void Draw(IList sourceList, MasterPane mPane, Graphics g)
		{
			if(m_objChartInfo.ChartDisplayType == EnumDisplayType.enumBar)
			{
				GraphPane objGraphPane = CreateBarPane();
				mPane.Add(objGraphPane);
			}
			else if(m_objChartInfo.ChartDisplayType == EnumDisplayType.enumLine)
			{
				GraphPane objGraphPane = null;
				// Only aging and trend charts get a line pane. For any other type, no pane is added
				// to the master pane.
				if(m_objChartInfo.ChartType == EnumChartType.enumAging)
					
					objGraphPane = CreateAgingLinePane();
				else
					if(m_objChartInfo.ChartType == EnumChartType.enumTrend)
				
						objGraphPane = CreateLinePane();
				if(objGraphPane == null)
					return;
			
				mPane.Add(objGraphPane);
			}
			else if(m_objChartInfo.ChartDisplayType == EnumDisplayType.enumPie)
			{
				// With two mapped columns or fewer, all rows form one pie. Otherwise each group
				// from AnalyseSource becomes its own pie pane.
				if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
				{
					GraphPane objGraphPane = CreatePiePane(m_arryChartDataSource);
					mPane.Add(objGraphPane);
				}
				else
				{
					for(int i=0; i<m_arryChartDataSource.Count; i++)
					{
						IList objList = (IList)m_arryChartDataSource[i];
						GraphPane objGraphPane = CreatePiePane(objList);
						mPane.Add(objGraphPane);
					}
				}
			}
			else if(m_objChartInfo.ChartDisplayType == EnumDisplayType.enumStackedBar)
			{
				GraphPane objGraphPane = null;
				// A stacked bar needs a second legend field. Without one, the chart is drawn as
				// plain clustered bars.
				if(m_objChartInfo.Legends_fieldId1 != 0)
				{
					objGraphPane = CreateStackBarPane();
				}
				else
				{
					objGraphPane = CreateBarPane();
				}
				mPane.Add(objGraphPane);
			}
			else if(m_objChartInfo.ChartDisplayType == EnumDisplayType.enumArea)
			{
                GraphPane objGraphPane = CreateAreaPane();
				mPane.Add(objGraphPane);
			}
		}

		
		#endregion
		#endregion
		#region Create GraphPanel
		#region CreateAreaPane
		/// <summary>
		/// Area chart with one filled curve per distinct legend. The x categories are the distinct
		/// first-column values, and a legend with no row for a category gets 0 there.
		/// </summary>
		private GraphPane CreateAreaPane()
		{
			GraphPane analyticsGraphPane = new GraphPane();
			int sourceCount = 1;

			int legendIndex = 0;
			int legendIndex1 = 0;
			IList legends = new ArrayList();
			
			// The found position is shifted by one because rows in this pane carry the x value in
			// column 0. For a map {3, 1, 5}, legendIndex is 1, legendIndex1 is 3 and the value
			// index is 2. A missing code leaves the index at 0 and then 1.
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					legendIndex = i;
					break;
				}
			}
			legendIndex += 1;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 5)
				{
					legendIndex1 = i;
					break;
				}
			}
			legendIndex1 += 1;

			//计算条数
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string legendName = "";
				// An empty cell becomes "No Value". With a second legend field, the name is
				// "first;second", so each distinct pair becomes its own series.
				string legendValue = rowSource[legendIndex] == "" ? "No Value" : rowSource[legendIndex];
				legendName = legendValue;
				if(m_objChartInfo.Legends_fieldId1 != 0)
				{
					string legendValue1 = rowSource[legendIndex1] == "" ? "No Value" : rowSource[legendIndex1];
					legendName = legendValue + ";" +legendValue1;
				}
				// Legends keep the order in which they first appear in DataSource, and that order
				// also fixes the colour of each series.
				if(!legends.Contains(legendName))
				{
					legends.Add(legendName);
				}
			}
			sourceCount = legends.Count;
			analyticsGraphPane.XAxis.Title.Text = m_objChartInfo.AxisLabelsX;
			analyticsGraphPane.YAxis.Title.Text = m_objChartInfo.AxisLabelsY;
			Color[] colors = new Color[sourceCount];
			// FillColor has 25 fixed colours. A 26th or later legend gets Color.Empty.
			colors = FillColor(colors, sourceCount);

			#region Fill XData and YData
			IList xDatas = new ArrayList();
			// Collects the distinct x values in first-appearance order, from flat rows or from
			// every row of every group.
			if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
			{
                foreach(IList sources in m_arryChartDataSource)
				{
					string xData = (string)sources[0];
					// flag counts the entries that differ before a match. It reaches xDatas.Count
					// only when there is no match. For example, with xDatas {"A","B"}, "B" stops
					// at 1 and is skipped, while "C" reaches 2 and is added.
					int flag = 0;
					foreach(string data in xDatas)
					{
						if(data == xData)
						{
							break;
						}
						flag ++;
					}
					if(flag >= xDatas.Count)
					{
						xDatas.Add(xData);
					}
				}
			}
			else
			{
				
                foreach(IList sources in m_arryChartDataSource)
				{
					for(int i=0; i<sources.Count; i++)
					{
						string[] source = (string[])sources[i];
						string xData = source[0];
						int flag = 0;
						foreach(string data in xDatas)
						{
							if(data == xData)
							{
								break;
							}
							flag ++;
						}
						if(flag >= xDatas.Count)
						{
							xDatas.Add(xData);
						}
					}
				}
			}
			#endregion
			
			#region Create Curve
			int valueParrentIndex = 0;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
				{
					valueParrentIndex = i;
					break;
				}
			}
			valueParrentIndex +=1;
			
			// For each legend and each x value, the first row that matches both supplies the y
			// value. In flat mode only the single legend column is compared.
			for(int j=0; j<sourceCount; j++)
			{
				IList yDatas = new ArrayList();
				foreach(string xData in xDatas)
				{
					bool flag = false;
					for(int i=0; i<m_arryChartDataSource.Count; i++)
					{
						IList sources = (IList)m_arryChartDataSource[i];
						if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
						{
							if(xData == (string)sources[0])
							{
								string legendValue = (string)sources[legendIndex] == "" ? "No Value" : (string)sources[legendIndex];
								string legendName = legendValue;
								if(legendName == legends[j].ToString())
								{
									flag = true;
									yDatas.Add((string)sources[valueParrentIndex]);
									break;
								}
							}
						}
						else
						{
							for(int k=0; k<sources.Count; k++)
							{
								string[] source = (string[])sources[k];
								if(xData == source[0])
								{
									string legendValue = source[legendIndex] == "" ? "No Value" : source[legendIndex];
									string legendName = legendValue;
									if(m_objChartInfo.Legends_fieldId1 != 0)
									{
										string legendValue1 = source[legendIndex1] == "" ? "No Value" : source[legendIndex1];
										legendName = legendValue + ";" +legendValue1;
									}
									if(legendName == legends[j].ToString())
									{
										flag = true;
										yDatas.Add(source[valueParrentIndex]);
										break;
									}
								}
							}
						}
						
						// Stops at the first matching group, so a duplicate row further on is
						// ignored.
						if(flag)
						{
							break;
						}
					}
				
					// A missing combination plots as 0. Every curve therefore has exactly
					// xDatas.Count points and lines up with the labels.
					if(!flag)
					{
						yDatas.Add(0);
					}
				}
				// Points use the category index as x, and the text axis set below shows xDatas[i]
				// at that position.
				PointPairList pointList = new PointPairList();
				for(int i=0; i<yDatas.Count; i++)
				{
					double x = (double)i;
					pointList.Add(x, Convert.ToDouble(yDatas[i]));
				}
				LineItem curve = analyticsGraphPane.AddCurve(legends[j].ToString(),pointList, colors[j]);
				// Fills under the curve in its own colour. Later curves are drawn over earlier
				// ones where they overlap.
				curve.Line.Fill = new Fill(colors[j], colors[j], 45.0F);
			}
			// Gives the plot area a white to light-yellow gradient at 45 degrees, the same
			// background used by the other builders.
			analyticsGraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(255, 255, 166), 45.0f);
			
			string[] labels = new string[xDatas.Count];
            for(int i=0; i<xDatas.Count; i++)
			{
				labels[i] = xDatas[i].ToString();
			}
			// A text axis shows the labels array in order. Labels are rotated 90 degrees so that
			// long category names fit.
			analyticsGraphPane.XAxis.Type = AxisType.Text;
			analyticsGraphPane.XAxis.Scale.TextLabels = labels;
			analyticsGraphPane.XAxis.Scale.FontSpec.Angle = 90.0f;
            analyticsGraphPane.XAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.IsBold = true;
            analyticsGraphPane.XAxis.Scale.FontSpec.StringAlignment =  StringAlignment.Near;

			analyticsGraphPane.YAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.YAxis.Scale.FontSpec.IsBold = true;
            analyticsGraphPane.YAxis.MajorGrid.IsVisible = true;
			analyticsGraphPane.YAxis.MinorGrid.IsVisible = false;
			#endregion

			return analyticsGraphPane;
		}
		#endregion
		#region LineGraphPane 
		/// <summary>
		/// Returns the 1 January of every year from the start through dtEndDate. A start that is
		/// not already 1 January moves to 1 January of the next year, so a mid-March start skips
		/// its own year.
		/// </summary>
		private IList GetDateTimeWithYear(DateTime dtStartDate, DateTime dtEndDate)
		{
			IList objList = new ArrayList();
			if(!(dtStartDate.Day == 1 && dtStartDate.Month ==1))
			{
				dtStartDate = new DateTime(dtStartDate.Year +1 ,1 ,1);
			}
			long start = dtStartDate.Ticks;
			long end = dtEndDate.Ticks;
			long t = start;
			DateTime d = dtStartDate;
			// Compares whole ticks, so the end is inclusive. A 1 January equal to dtEndDate is
			// kept.
			while(t <= end)
			{
				objList.Add(d.Date);
				d = new DateTime(d.Year+1, 1, 1);
				t = d.Ticks;
			}
			return objList;
		}

		/// <summary>
		/// Returns the first day of every month from the start through dtEndDate. A start on any
		/// day other than the 1st moves to the 1st of the following month.
		/// </summary>
		private IList GetDateTimeWithMonth(DateTime dtStartDate, DateTime dtEndDate)
		{
			IList objList = new ArrayList();
			// A start already on the 1st keeps its month and its time of day. Only the added
			// entries are cut to .Date.
			if(dtStartDate.Day != 1)
			{
				dtStartDate = new DateTime(dtStartDate.Year, dtStartDate.Month,1);
				dtStartDate = dtStartDate.AddMonths(1);
			}
			long start = dtStartDate.Ticks;
			long end = dtEndDate.Ticks;
			long t = start;
			DateTime d = dtStartDate;
			while(t <= end)
			{
				objList.Add(d.Date);
				// Re-creating the date at day 1 drops any time of day before stepping one month
				// forward.
				d = new DateTime(d.Year, d.Month, 1);
				d = d.AddMonths(1);
				t = d.Ticks;
			}
			return objList;
		}

		/// <summary>
		/// Returns every Monday from the first Monday on or after the start, stepping seven days at
		/// a time through dtEndDate.
		/// </summary>
		private IList GetDateTimeWithWeek(DateTime dtStartDate, DateTime dtEndDate)
		{
			IList objList = new ArrayList();
			// Each offset moves the start to the next Monday. A Wednesday start gets 5 days and a
			// Sunday start gets 1. The default branch only covers names outside the seven days.
			switch(dtStartDate.DayOfWeek.ToString())
			{
				case "Monday":
					break;
				case "Tuesday":
					dtStartDate = dtStartDate.AddDays(6);
					break;
				case "Wednesday":
					dtStartDate = dtStartDate.AddDays(5);
					break;
				case "Thursday":
					dtStartDate = dtStartDate.AddDays(4);
					break;
				case "Friday":
					dtStartDate = dtStartDate.AddDays(3);
					break;
				case "Saturday":
					dtStartDate = dtStartDate.AddDays(2);
					break;
				case "Sunday":	
					dtStartDate = dtStartDate.AddDays(1);
					break;
				default:
					break;
			}
			long start = dtStartDate.Ticks;
			long end = dtEndDate.Ticks;
			long t = start;
			DateTime d = dtStartDate;
			// The start keeps its time of day here, so an end on a Monday is included only when
			// that Monday at the start's time is not past dtEndDate.
			while(t <= end)
			{
				objList.Add(d.Date);
				d = d.AddDays(7);
				t = d.Ticks;
			}
			return objList;
		}

		/// <summary>
		/// Returns every day from the start through dtEndDate. The whole-tick comparison keeps the
		/// end's day only if it falls on or after the start's time of day.
		/// </summary>
		private IList GetDateTimeWithDay(DateTime dtStartDate, DateTime dtEndDate)
		{
			IList objList = new ArrayList();
			long start = dtStartDate.Ticks;
			long end = dtEndDate.Ticks;
			long t = start;
			DateTime d = dtStartDate;
			while(t <= end)
			{
				objList.Add(d.Date);
				d = d.AddDays(1);
				t = d.Ticks;
			}
			return objList;
		}
		
		/// <summary>
		/// Trend line chart. It builds one curve per distinct legend over time buckets from the
		/// start date to EndDate, at the chosen interval. A bucket with no matching row plots as 0.
		/// </summary>
		private GraphPane CreateLinePane()
		{
			GraphPane analyticsGraphPane = new GraphPane();
			int sourceCount = 1;

			int legendIndex = 0;
			int legendIndex1 = 0;
			IList legends = new ArrayList();
			
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					legendIndex = i;
					break;
				}
			}
			legendIndex += 1;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 5)
				{
					legendIndex1 = i;
					break;
				}
			}
			legendIndex1 += 1;

			//计算条数
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string legendName = "";
				string legendValue = rowSource[legendIndex] == "" ? "No Value" : rowSource[legendIndex];
				legendName = legendValue;
				if(m_objChartInfo.Legends_fieldId1 != 0)
				{
					string legendValue1 = rowSource[legendIndex1] == "" ? "No Value" : rowSource[legendIndex1];
					legendName = legendValue + ";" +legendValue1;
				}
				if(!legends.Contains(legendName))
				{
					legends.Add(legendName);
				}
			}
			sourceCount = legends.Count;
			analyticsGraphPane.XAxis.Title.Text = m_objChartInfo.AxisLabelsX;
			analyticsGraphPane.YAxis.Title.Text = m_objChartInfo.AxisLabelsY;
			Color[] colors = new Color[sourceCount];
			colors = FillColor(colors, sourceCount);
			
			DateTimeHelper helper = new DateTimeHelper();
			DateTime startDate = helper.GetClientDateNow();
			// A StartDate on 1/1/0001 means no start was chosen. Any other value is used as it is.
			if(!(m_objChartInfo.StartDate.Year == 1 && m_objChartInfo.StartDate.Month == 1 && m_objChartInfo.StartDate.Day == 1))
			{
				startDate = m_objChartInfo.StartDate;
			}
			else
			{
				ChartQuery objChartQuery = new ChartQuery(m_objDbProvider);
				// Without a start date, the earliest creation time from a second query is
				// converted to local time and cut to its date, so the first bucket begins at
				// midnight.
				startDate = helper.ToLocalDateTime(objChartQuery.GetMinCreateTime(m_objChartInfo)).Date;
			}
   
			IList xSource = new ArrayList();
			
			EnumInterval interval = m_objChartInfo.Interval;
			
			// Picks the bucket generator. An interval outside these four leaves xSource empty, and
			// each curve then has no points.
			switch(interval)
			{
				case EnumInterval.enumDay:
					xSource = GetDateTimeWithDay(startDate,m_objChartInfo.EndDate);
					break;
				case EnumInterval.enumWeek:
					xSource = GetDateTimeWithWeek(startDate, m_objChartInfo.EndDate);
					break;
				case EnumInterval.enumMonth:
					xSource = GetDateTimeWithMonth(startDate, m_objChartInfo.EndDate);
					break;
				case EnumInterval.enumYear:
					xSource = GetDateTimeWithYear(startDate, m_objChartInfo.EndDate);	
					break;
				default:
					break;
			}

			#region Create Curve
			int valueParrentIndex = 0;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
				{
					valueParrentIndex = i;
					break;
				}
			}
			valueParrentIndex +=1;
			for(int j=0; j<sourceCount; j++)
			{
				IList yDatas = new ArrayList();
				foreach(DateTime xData in xSource)
				{
					bool flag = false;
					for(int i=0; i<m_arryChartDataSource.Count; i++)
					{
						IList sources = (IList)m_arryChartDataSource[i];
						if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
						{
							// The row's first column is parsed and compared with the bucket as a
							// DateTime. It matches only when the parsed value equals that midnight
							// bucket exactly.
							if(xData == helper.ParseDate(sources[0].ToString()))
							{
								string legendValue = (string)sources[legendIndex] == "" ? "No Value" : (string)sources[legendIndex];
								string legendName = legendValue;
								if(legendName == legends[j].ToString())
								{
									flag = true;
									yDatas.Add((string)sources[valueParrentIndex]);
									break;
								}
							}
						}
						else
						{
							for(int k =0; k<sources.Count; k++)
							{
								string[] source = (string[])sources[k];
								if(xData == helper.ParseDate(source[0].ToString()))
								{
									string legendValue = source[legendIndex] == "" ? "No Value" : source[legendIndex];
									string legendName = legendValue;
									
									if(m_objChartInfo.Legends_fieldId1 != 0)
									{
										string legendValue1 = source[legendIndex1] == "" ? "No Value" : source[legendIndex1];
										legendName = legendValue + ";" +legendValue1;
									}
									
									if(legendName == legends[j].ToString())
									{
										flag = true;
										yDatas.Add(source[valueParrentIndex]);
										break;
									}
								}
							}
						}
						if(flag)
						{
							break;
						}
					}
				
					if(!flag)
					{
						yDatas.Add(0);
					}
				}
				PointPairList pointList = new PointPairList();
				for(int i=0; i<yDatas.Count; i++)
				{
					double x = (double)i;
					pointList.Add(x, Convert.ToDouble(yDatas[i]));
				}
				analyticsGraphPane.AddCurve(legends[j].ToString(),pointList, colors[j]);
			}
			analyticsGraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(255, 255, 166), 45.0f);
			
			// Thins the axis labels to about ten. With 25 buckets, labelCount is 25/10+1 = 3, so
			// buckets 0, 3, 6 … 24 are labelled (9 labels) and the rest stay blank.
			int labelCount = xSource.Count/10 +1;
			string[] labels = new string[xSource.Count];
			for(int i=0; i<xSource.Count; i++)
			{
				if(i%labelCount == 0 )
				{
					labels[i] = helper.ToDateString(Convert.ToDateTime(xSource[i]).Date);
				}
				else
				{
					labels[i] = "";
				}
			}
			analyticsGraphPane.XAxis.Type = AxisType.Text;
			analyticsGraphPane.XAxis.Scale.TextLabels = labels;
			analyticsGraphPane.XAxis.Scale.FontSpec.Angle = 90.0f;
            analyticsGraphPane.XAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.IsBold = true;
            analyticsGraphPane.XAxis.Scale.FontSpec.StringAlignment =  StringAlignment.Near;

			analyticsGraphPane.YAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.YAxis.Scale.FontSpec.IsBold = true;
            analyticsGraphPane.YAxis.MajorGrid.IsVisible = true;
			analyticsGraphPane.YAxis.MinorGrid.IsVisible = false;
			#endregion

			return analyticsGraphPane;
		}

		/// <summary>
		/// Aging line chart. Its x categories come from the first column of the rows instead of
		/// from dates. Matching, zero-filling and label thinning work as in CreateLinePane.
		/// </summary>
		private GraphPane CreateAgingLinePane()
		{
			GraphPane analyticsGraphPane = new GraphPane();
			int sourceCount = 1;

			int legendIndex = 0;
			int legendIndex1 = 0;
			IList legends = new ArrayList();
			
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					legendIndex = i;
					break;
				}
			}
			legendIndex += 1;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 5)
				{
					legendIndex1 = i;
					break;
				}
			}
			legendIndex1 += 1;

			//计算条数
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string legendName = "";
				string legendValue = rowSource[legendIndex] == "" ? "No Value" : rowSource[legendIndex];
				legendName = legendValue;
				if(m_objChartInfo.Legends_fieldId1 != 0)
				{
					string legendValue1 = rowSource[legendIndex1] == "" ? "No Value" : rowSource[legendIndex1];
					legendName = legendValue + ";" +legendValue1;
				}
				if(!legends.Contains(legendName))
				{
					legends.Add(legendName);
				}
			}
			sourceCount = legends.Count;
			analyticsGraphPane.XAxis.Title.Text = m_objChartInfo.AxisLabelsX;
			analyticsGraphPane.YAxis.Title.Text = m_objChartInfo.AxisLabelsY;
			Color[] colors = new Color[sourceCount];
			colors = FillColor(colors, sourceCount);
			IList xSource = new ArrayList();
			// The category is the first-column text up to its first "(". For example, "Week1(5)"
			// becomes "Week1". Duplicates that remain after trimming collapse into one category.
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string legendName = "";
				string legendValue = rowSource[0] == "" ? "No Value" : rowSource[0];
				// Text is cut only when "(" comes after the first character. A value that starts
				// with "(" stays whole.
				if(legendValue.IndexOf("(") > 0)
				{
					legendName = legendValue.Substring(0, legendValue.IndexOf("("));
				}
				else
				{
					legendName = legendValue;
				}
					
				if(!xSource.Contains(legendName))
				{
					xSource.Add(legendName);
				}
			}
			

			#region Create Curve
			int valueParrentIndex = 0;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
				{
					valueParrentIndex = i;
					break;
				}
			}
			valueParrentIndex +=1;
			for(int j=0; j<sourceCount; j++)
			{
				IList yDatas = new ArrayList();
				foreach(string xData in xSource)
				{
					bool flag = false;
					for(int i=0; i<m_arryChartDataSource.Count; i++)
					{
						IList sources = (IList)m_arryChartDataSource[i];
						if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
						{
							// The row's x text is trimmed with the same rule so that it compares
							// equal to the categories built above.
							string axisX = sources[0].ToString();
							string axisXName = "";
							if(axisX.IndexOf("(") >0)
							{
								axisXName = axisX.Substring(0, axisX.IndexOf("("));
							}
							else
							{
								axisXName = axisX;
							}
							if(xData == axisXName)
							{
								string legendValue = (string)sources[legendIndex] == "" ? "No Value" : (string)sources[legendIndex];
								string legendName = legendValue;
								if(legendName == legends[j].ToString())
								{
									flag = true;
									yDatas.Add((string)sources[valueParrentIndex]);
									break;
								}
							}
						}
						else
						{
							for(int k =0; k<sources.Count; k++)
							{
								string[] source = (string[])sources[k];
								string axisX = source[0].ToString();
								string axisXName = "";
								if(axisX.IndexOf("(") >0)
								{
									axisXName = axisX.Substring(0, axisX.IndexOf("("));
								}
								else
								{
									axisXName = axisX;
								}
								if(xData == axisXName)
								{
									string legendValue = source[legendIndex] == "" ? "No Value" : source[legendIndex];
									string legendName = legendValue;
									
									if(m_objChartInfo.Legends_fieldId1 != 0)
									{
										string legendValue1 = source[legendIndex1] == "" ? "No Value" : source[legendIndex1];
										legendName = legendValue + ";" +legendValue1;
									}
									
									if(legendName == legends[j].ToString())
									{
										flag = true;
										yDatas.Add(source[valueParrentIndex]);
										break;
									}
								}
							}
						}
						if(flag)
						{
							break;
						}
					}
				
					if(!flag)
					{
						yDatas.Add(0);
					}
				}
				PointPairList pointList = new PointPairList();
				for(int i=0; i<yDatas.Count; i++)
				{
					double x = (double)i;
					pointList.Add(x, Convert.ToDouble(yDatas[i]));
				}
				analyticsGraphPane.AddCurve(legends[j].ToString(),pointList, colors[j]);
			}
			analyticsGraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(255, 255, 166), 45.0f);
			
			// Uses the same thinning as the trend chart: about ten labels shown, the others left
			// blank.
			int labelCount = xSource.Count/10 +1;
			string[] labels = new string[xSource.Count];
			for(int i=0; i<xSource.Count; i++)
			{
				if(i%labelCount == 0 )
				{
					labels[i] = xSource[i].ToString();
				}
				else
				{
					labels[i] = "";
				}
			}
			analyticsGraphPane.XAxis.Type = AxisType.Text;
			analyticsGraphPane.XAxis.Scale.TextLabels = labels;
			analyticsGraphPane.XAxis.Scale.FontSpec.Angle = 90.0f;
            analyticsGraphPane.XAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.IsBold = true;
			analyticsGraphPane.XAxis.Scale.FontSpec.StringAlignment =  StringAlignment.Near;

			analyticsGraphPane.YAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.YAxis.Scale.FontSpec.IsBold = true;
			analyticsGraphPane.YAxis.MajorGrid.IsVisible = true;
			analyticsGraphPane.YAxis.MinorGrid.IsVisible = false;
			#endregion

			return analyticsGraphPane;
		}
		#endregion
		#region CreateBarPane
		/// <summary>
		/// Clustered bar chart. Rows here are indexed directly by mapped position, with no +1 shift
		/// as in the line panes. The grouped data gives one x position per group and one bar series
		/// per distinct value of the column mapped to 5.
		/// </summary>
		private GraphPane CreateBarPane()
		{
			GraphPane analyticsGraphPane = new GraphPane();
			int sourceCount = 1;

			int legendIndex = 0;
			IList legendList = new ArrayList();

			int sourceRoll = m_objChartInfo.ColumnIndexToProperty.Length;
			
			// Flat data has no legend column, so a single unnamed series is used.
			if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
			{
				legendList.Add("");
			}
			else
			{
				for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
				{
					if(m_objChartInfo.ColumnIndexToProperty[i] == 5)
					{
						legendIndex = i;
						break;
					}
				}
		
				//计算条数
				for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
				{
					string[] rowSource = (string[])m_objChartInfo.DataSource[i];
					string legendName = "";
					string legendValue = rowSource[legendIndex] == "" ? "No Value" : rowSource[legendIndex];
					legendName = legendValue;
					if(!legendList.Contains(legendName))
					{
						legendList.Add(legendName);
					}
				}
			}
			// Series order, and so colour order, follows Legends_fieldId1_SortType rather than
			// first appearance.
			legendList = SortIList(legendList, m_objChartInfo.Legends_fieldId1_SortType);
			sourceCount = legendList.Count;
			analyticsGraphPane.XAxis.Title.Text = m_objChartInfo.AxisLabelsX;
			analyticsGraphPane.YAxis.Title.Text = m_objChartInfo.AxisLabelsY;
			Color[] colors = new Color[sourceCount];
			colors = FillColor(colors, sourceCount);

			if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
			{
				// Flat mode: y stays 0 unless both axis fields are set. Then each row's column
				// mapped to 1 gives its bar height, and the last such column wins if several are
				// mapped to 1.
				double[] yData = new double[m_arryChartDataSource.Count];

				if(m_objChartInfo.HorizontalAxisX_FieldId != 0 && m_objChartInfo.VerticalAxisY_FieldId != 0)
				{
					for(int i=0; i<sourceRoll; i++)
					{
						if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
						{
							for(int j=0; j<m_arryChartDataSource.Count; j++)
							{
								object[] rowSource = (object[])m_arryChartDataSource[j];
								yData[j] = Convert.ToDouble(rowSource[i]);
							}
						}
					}
				}
				PointPairList column = new PointPairList();
				for(int i=0; i<m_arryChartDataSource.Count; i++)
				{
					double x = (double)i;
					column.Add(x, yData[i]);
				}
				analyticsGraphPane.AddBar(legendList[0].ToString(), column, colors[0]);
			}
			else
			{
				// Grouped mode: for each series, each group adds one point. The value comes from
				// the first row in the group whose legend matches, or 0 when none does.
				int valueParrentIndex = 0;
				for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
				{
					if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
					{
						valueParrentIndex = i;
						break;
					}
				}
				for(int j=0; j<sourceCount; j++)
				{
					IList yDatas = new ArrayList();
					for(int i=0; i<m_arryChartDataSource.Count; i++)
					{
						IList sources = (IList)m_arryChartDataSource[i];
						bool flag = false;
						for(int k=0; k<sources.Count; k++)
						{
							string[] source = (string[])sources[k];
							string legendValue = source[legendIndex] == "" ? "No Value" : source[legendIndex];
							string legendName = legendValue;

							if(legendName == legendList[j].ToString())
							{
								flag = true;
								yDatas.Add(source[valueParrentIndex]);
								break;
							}
						}
						if(!flag)
						{
							yDatas.Add(0);
						}
					}
					PointPairList pointList = new PointPairList();
					for(int i=0; i<yDatas.Count; i++)
					{
						double x = (double)i;
						pointList.Add(x, Convert.ToDouble(yDatas[i]));
					}
					analyticsGraphPane.AddBar(legendList[j].ToString(), pointList,colors[j]);
				}
			}
			
			analyticsGraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(255, 255, 166), 45.0f);
			analyticsGraphPane.XAxis.Type = AxisType.Text;
			// The x labels are the distinct values of the column mapped to 3, in first-appearance
			// order. This is the same order in which AnalyseSource forms groups when equal values
			// are adjacent.
			int labelIndex = 0;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					labelIndex = i;
					break;
				}
			}
			IList labelList = new ArrayList();
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string rowValue = rowSource[labelIndex].ToString();
				if(rowValue == "")
				{
					rowValue = "No Value";
				}
				if(!labelList.Contains(rowValue))
				{
					labelList.Add(rowValue);
				}
			}
			string[] labels = new string[labelList.Count];
			for(int i=0; i<labelList.Count; i++)
			{
				labels[i] = labelList[i].ToString();
			}
			analyticsGraphPane.XAxis.Scale.TextLabels =  labels;
			analyticsGraphPane.XAxis.Scale.FontSpec.Angle = 90.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.IsBold = true;
			analyticsGraphPane.XAxis.Scale.FontSpec.StringAlignment =  StringAlignment.Near;
			analyticsGraphPane.YAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.YAxis.Scale.FontSpec.IsBold = true;
			// Adds value labels near the base of each bar, formatted as whole numbers with group
			// separators ("N0").
			CreateBarLabels(analyticsGraphPane,false,"N0");
			return analyticsGraphPane;
		}


		#region 
		/// <summary>
		/// Returns a new sorted list of the labels as strings and leaves the input unchanged. The
		/// two descending types sort high to low, and any other type sorts low to high.
		/// </summary>
		private IList SortIList(IList labels,EnumSortType enumSortType)
		{
			IList list = new ArrayList(); 
			string[] strAttr=new string[labels.Count]; 
			
			for(int i=0;i<labels.Count;i++) 
			{ 
				strAttr[i]=labels[i].ToString();
			} 
			
			string temp=""; 
			// Bubble sort with a full n passes over adjacent pairs. Its cost grows with the square
			// of the label count, which is fine for short legend lists.
			for(int i=0;i<labels.Count;i++) 
			{ 
				for(int j=0;j<labels.Count-1;j++) 
				{ 
					if(enumSortType==EnumSortType.enumDesc || enumSortType==EnumSortType.enumDescByNum) 
					{ 
						// The comparison ignores case and is textual even for enumDescByNum. For
						// example, ascending order puts "10" before "9".
						if(string.Compare(strAttr[j], strAttr[j+1],true) < 0) 
						{ 
							temp=strAttr[j]; 
							strAttr[j]=strAttr[j+1]; 
							strAttr[j+1]=temp; 
						} 
					} 
					else if(string.Compare(strAttr[j], strAttr[j+1],true) > 0) 
					{ 
						temp=strAttr[j]; 
						strAttr[j]=strAttr[j+1]; 
						strAttr[j+1]=temp; 
					}
				} 
			} 
			
			for(int i=0;i<strAttr.Length;i++) 
			{ 
				list.Add(strAttr[i]); 
			} 
			
			return list;
		}
		#endregion
        
		/// <summary>
		/// Stacked bar chart. X categories come from the column mapped to 3 and stacked series from
		/// the column mapped to 5. Bars are drawn overlaid with cumulative heights, and a total is
		/// written above each stack.
		/// </summary>
		private GraphPane CreateStackBarPane()
		{
			GraphPane analyticsGraphPane = new GraphPane();
			int sourceCount = 1;

			int legendIndex = 0;
			int legendIndex1 = 0;
			IList legendList = new ArrayList();
			IList legendList1 = new ArrayList();
			
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					legendIndex = i;
					break;
				}
			}
			
			// Categories keep first-appearance order, and xData becomes the axis text in that
			// order.
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string legendName = "";
				string legendValue = rowSource[legendIndex] == "" ? "No Value" : rowSource[legendIndex];
				legendName = legendValue;
				if(!legendList.Contains(legendName))
				{
					legendList.Add(legendName);
				}
			}
			
			string[] xData = new string[legendList.Count];
			for(int i=0; i<legendList.Count; i++)
			{
				xData[i] = legendList[i].ToString();
			}
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 5)
				{
					legendIndex1 = i;
					break;
				}
			}

			//计算条数
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				string[] rowSource = (string[])m_objChartInfo.DataSource[i];
				string legendName = "";
				// Each distinct value of the second legend column becomes one stacked series, with
				// colour by first appearance.
				string legendValue = rowSource[legendIndex1] == "" ? "No Value" : rowSource[legendIndex1];
				legendName = legendValue;
				if(!legendList1.Contains(legendName))
				{
					legendList1.Add(legendName);
				}
			}
			sourceCount = legendList1.Count;
			analyticsGraphPane.XAxis.Title.Text = m_objChartInfo.AxisLabelsX;
			analyticsGraphPane.YAxis.Title.Text = m_objChartInfo.AxisLabelsY;
			Color[] colors = new Color[sourceCount];
			colors = FillColor(colors, sourceCount);
			
			int valueParrentIndex = 0;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
				{
					valueParrentIndex = i;
					break;
				}
			}
			
			IList yDataList = new ArrayList();
			for(int j=0; j<sourceCount; j++)
			{
				double[] yDatas = new double[legendList.Count];

				for(int k=0; k<legendList.Count; k++)
				{
					int flag = 0;
					// Searches every group for the first row whose category and series both match.
					// The value column is used unshifted, as in CreateBarPane.
					foreach(IList sources in m_arryChartDataSource)
					{
						int i = 0;
						for(; i<sources.Count; i++)
						{
							string[] source = (string[])sources[i];
							string legendValue = source[legendIndex] == "" ? "No Value" : source[legendIndex];
							string legendValue1 = source[legendIndex1] == "" ? "No Value" : source[legendIndex1];
							if((string)legendList[k] == legendValue && (string)legendList1[j] == legendValue1)
							{
								
								yDatas[k] =  Convert.ToDouble(source[valueParrentIndex]);
								break;
							}
						}
						// The inner loop ended early only on a match, so the search over groups
						// stops there. Otherwise flag counts one more group without a match.
						if (i < sources.Count) break;
						flag ++;
					}
					// Every group was searched without a match. The entry is set to 0, which is
					// the array's default.
					if(flag >= m_arryChartDataSource.Count)
					{
						yDatas[k] = 0;
					}
				}

				// Turns each series into a running total. With series A {2, 3} and B {1, 4}, the
				// stored arrays are A {2, 3} and B {3, 7}, so B's visible band on top of A shows
				// its own 1 and 4.
				if(j > 0)
				{
					double[] y = (double[])yDataList[j-1];
					for(int q = 0; q < y.Length; q++)
					{
						yDatas[q] = yDatas[q] + y[q];
					}
				}
				yDataList.Add(yDatas);
                // A null x array lets ZedGraph place the bars at ordinal positions matching the
                // text labels.
                analyticsGraphPane.AddBar(legendList1[j].ToString(), null, yDatas, colors[j]);
			}
			analyticsGraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(255, 255, 166), 45.0f);
			analyticsGraphPane.XAxis.Type = AxisType.Text;
			analyticsGraphPane.XAxis.Scale.TextLabels = xData;
			analyticsGraphPane.XAxis.Scale.FontSpec.Angle = 90.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.XAxis.Scale.FontSpec.IsBold = true;
			analyticsGraphPane.XAxis.Scale.FontSpec.StringAlignment =StringAlignment.Near;
			analyticsGraphPane.YAxis.Scale.FontSpec.Size = 10.0f;
			analyticsGraphPane.YAxis.Scale.FontSpec.IsBold = true;
			// Overlay draws the cumulative bars on the same spot, so each series shows as a band
			// instead of side-by-side bars.
			analyticsGraphPane.BarSettings.Type = BarType.Overlay;
			// The last series holds the full totals, so its values label each stack.
			for(int i=0; i<legendList.Count; i++)
			{
				double[] yValue = (double[])yDataList[sourceCount - 1];
				string yValue1 = Convert.ToInt32(yValue[i]).ToString();
				// Placed at x = i+1, one past the zero-based category index, and one unit above
				// the total. A negative total is lifted to 0 first, and the shown text is the
				// total rounded to an integer.
				TextObj text = new TextObj(yValue1, i+1 ,(int)((yValue[i]<0)? 0 :yValue[i])+1);
				text.Location.CoordinateFrame = CoordType.AxisXYScale;
				text.Location.AlignH = AlignH.Left;
				text.Location.AlignV = AlignV.Center;
                text.FontSpec.Border.IsVisible = false;
				text.FontSpec.Fill.IsVisible = false;
				text.FontSpec.Angle= 90.0F;
				analyticsGraphPane.GraphObjList.Add(text);
			}
			return analyticsGraphPane;
		}

		private GraphPane CreateStackBarPane(IList sourceList)
		{
			GraphPane analyticsGraphPane = new GraphPane();

			analyticsGraphPane.Title.Text = "Overlay Bar Graph Demo";
			analyticsGraphPane.YAxis.Title.Text = "Value";
 
			double[] data1 = { 100.0, 115.0,  75.0,  22.0,  98.0,  40.0,  10.0 };
			double[] data2 = {  90.0, 100.0,  95.0,  35.0,  80.0,  35.0,  35.0 };
			double[] data3 = {  80.0, 110.0,  65.0,  15.0,  54.0,  67.0,  18.0 };

			for ( int i = 0; i < data1.GetLength(0); i++ )
				data2[i] += data1[i];
 
			for ( int i = 0; i < data2.GetLength(0); i++ )
				data3[i] += data2[i];
 
			analyticsGraphPane.AddBar( "Curve 1", null, data1, Color.Red );
			analyticsGraphPane.AddBar( "Curve 2", null, data2, Color.Blue );
			analyticsGraphPane.AddBar( "Curve 3", null, data3, Color.Green );
			analyticsGraphPane.XAxis.MajorTic.IsBetweenLabels = true;
			analyticsGraphPane.XAxis.Type = AxisType.Ordinal;

			for ( int i = 0; i < data1.Length; ++i )
			{
				string yStr = data3[i].ToString( "F1" );
				TextObj text = new TextObj( yStr, i+1 ,(((float)data3[i]<0)? 0 :(float)data3[i])+5);
				text.Location.CoordinateFrame = CoordType.AxisXYScale;
				text.Location.AlignH = AlignH.Left;
				text.Location.AlignV = AlignV.Center;
				text.FontSpec.Border.IsVisible = false;
				text.FontSpec.Fill.IsVisible = false;
				text.FontSpec.Angle= 90.0F;
				analyticsGraphPane.GraphObjList.Add( text );
			}

			analyticsGraphPane.BarSettings.Type = BarType.Overlay;

			analyticsGraphPane.Chart.Fill = new Fill( Color.White, Color.LightGoldenrodYellow, 45.0f );
			
			
			return analyticsGraphPane;
		}

		
		/// <summary>
		/// Writes each bar's value as a text object on the pane. Columns get vertical text at their
		/// bar's centre, offset slightly from the bar's base, or at the bar's middle when
		/// isBarCenter is true.
		/// </summary>
		private void CreateBarLabels( GraphPane pane, bool isBarCenter, string valueFormat )
		{
			// BarBase.X means vertical columns, with values on the y axis. For horizontal bars the
			// roles of x and y are swapped below.
			bool isColumn = pane.BarSettings.Base == BarBase.X;

			float yOffset = 0;
			// The offset is 2% of the value axis range, read from the scale as it stands when this
			// runs.
			if ( isColumn )
				yOffset = (float)(pane.YAxis.Scale.Max - pane.YAxis.Scale.Min) * 0.02f;
			else
				yOffset = (float)(pane.XAxis.Scale.Max - pane.XAxis.Scale.Min) * 0.02f;

			int iBar = 0;
			ValueHandler valueHandler = new ValueHandler( pane, true );
			// iBar counts every curve, not only bars, and BarCenterValue uses it to find each
			// series' slot within a cluster.
			foreach ( CurveItem curve in pane.CurveList )
			{
				BarItem lBar = curve as BarItem;
				if ( lBar != null )
				{
					IPointList points = curve.Points;
					for ( int ip = 0; ip < points.Count; ip++ )
					{
						double x, y, bottomVal;
						// GetValues gives the point's position, value and bar bottom after any
						// stacking the pane applies.
						valueHandler.GetValues( curve, ip, out x, out y, out bottomVal );

						// These "pixel" values are in axis scale units, matching the AxisXYScale
						// frame set on the text below.
						float xPixel = (float) valueHandler.BarCenterValue( lBar, lBar.GetBarWidth( pane ), ip, x, iBar );
						string lValue = ( isColumn ?
							points[ip].Y :
							points[ip].X ).ToString( valueFormat );
						float yPixel;
						// A centred label sits halfway between the bar's bottom and its value.
						// Otherwise it sits just past the bottom by yOffset.
						if ( isBarCenter )
							yPixel = (float) ( bottomVal + y ) / 2.0f;
						else
							yPixel = (float) bottomVal + yOffset;

						TextObj text;
						if ( isColumn )
							text = new TextObj( lValue, xPixel, yPixel );
						else
							text = new TextObj( lValue, yPixel, xPixel );

						text.Location.CoordinateFrame = CoordType.AxisXYScale;

						text.FontSpec.Size = 12.0f;
						text.FontSpec.FontColor = Color.Black;
						// Vertical bars get text rotated 90 degrees to run along the bar.
						// Horizontal bars keep it level.
						text.FontSpec.Angle = isColumn ? 90 : 0;
						text.Location.AlignH = isBarCenter ? AlignH.Center : AlignH.Left;
						text.Location.AlignV = AlignV.Center;

						text.FontSpec.Border.IsVisible = false;
						text.FontSpec.Fill.IsVisible = false;

						pane.GraphObjList.Add( text );
					}
				}

				iBar++;
			}
		}
		
		private GraphPane CreateLinePane(IList sourceList)
		{
			GraphPane analyticsGraphPane = new GraphPane();

			analyticsGraphPane.Title.Text = "Line Graph with Band Demo";
			analyticsGraphPane.XAxis.Title.Text = "Sequence";
			analyticsGraphPane.YAxis.Title.Text = "Temperature, C";
 
			// 3 sets of points.  The 'x' axis is common for all three sets
			double[] data1 = { 100.0, 115.0,  75.0,  22.0,  98.0,  40.0,  10.0 };
			double[] data2 = {  90.0, 100.0,  95.0,  35.0,  80.0,  35.0,  35.0 };
			double[] data3 = {  80.0, 110.0,  65.0,  15.0,  54.0,67.0,18.0 };
			double[] x = {   100,   200,   300,   400,   500,   600,   700  };

			analyticsGraphPane.Chart.Fill = new Fill(Color.FromArgb(255, 255, 245), Color.FromArgb(255, 255, 190), 90.0F );

			LineItem curve;

			curve = analyticsGraphPane.AddCurve( "Curve 1", x, data1, Color.Red );
			curve.Symbol.Fill = new Fill( Color.White );
			curve = analyticsGraphPane.AddCurve( "Curve 2", x, data2, Color.Blue );
			curve.Symbol.Fill = new Fill( Color.White );
			curve = analyticsGraphPane.AddCurve( "Curve 3", x, data3, Color.Green );
			curve.Symbol.Fill = new Fill( Color.White );

			analyticsGraphPane.XAxis.Scale.Min = 0;
			analyticsGraphPane.XAxis.Scale.Max = 800;
			analyticsGraphPane.YAxis.MajorGrid.IsVisible = true;
			analyticsGraphPane.YAxis.MinorGrid.IsVisible = true;

			BoxObj box = new BoxObj( 0, 100, 800, 30, Color.Empty, Color.FromArgb( 150, Color.LightGreen ) );
			box.Fill = new Fill( Color.White, Color.FromArgb( 200, Color.LightGreen ), 45.0F );
			box.ZOrder = ZOrder.F_BehindGrid;
			analyticsGraphPane.GraphObjList.Add( box );

			// Add text to indicate the highlighted area
			TextObj text = new TextObj( "Optimal\nRange", 750, 85,
				CoordType.AxisXYScale, AlignH.Right, AlignV.Center );
			text.FontSpec.Fill.IsVisible = false;
			text.FontSpec.Border.IsVisible = false;
			text.FontSpec.IsBold = true;
			text.FontSpec.IsItalic = true;
			analyticsGraphPane.GraphObjList.Add( text );

			return analyticsGraphPane;
		}

		private GraphPane CreateAreaPane(IList sourceList)
		{
			return null;
		}

		/// <summary>
		/// Pie: one slice per row of sourceList, sized by the column mapped to 1. In flat mode the
		/// slices are named by the column mapped to 3. A row group (rows sharing the column mapped
		/// to 3) gets that value as its title, and its slices are named by the column mapped to 5,
		/// joined with the column mapped to 7 by ";" when a second legend field is set.
		/// </summary>
		private GraphPane CreatePiePane(IList sourceList)
		{
			GraphPane analyticsGraphPane = new GraphPane();

			int valueIndex = 0;
			int titleIndex = 0;
			int legendIndex = 0;
			int legendIndex1 = -1;
			// The scan does not stop early, so when several columns share a code, the last one
			// wins. legendIndex1 stays -1 when no column is mapped to 7.
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 1)
				{
					valueIndex = i;
				}
				else if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					titleIndex = i;
				}
				else if(m_objChartInfo.ColumnIndexToProperty[i] == 5)
				{
					legendIndex = i;
				}
				else if(m_objChartInfo.ColumnIndexToProperty[i] == 7)
				{
					legendIndex1 = i;
				}
			}

			// In flat mode the pie has no title, and the column mapped to 3 names the slices.
			if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
			{
				legendIndex = titleIndex;
			}
			else if(sourceList.Count > 0)
			{
				string[] firstRow = (string[])sourceList[0];
				analyticsGraphPane.Title.Text = firstRow[titleIndex] == "" ? "No Value" : firstRow[titleIndex];
			}

			// Slice colours follow row order, so a 26th slice or later gets Color.Empty.
			Color[] colors = new Color[sourceList.Count];
			colors = FillColor(colors, sourceList.Count);
			for(int i=0; i<sourceList.Count; i++)
			{
				string[] rowSource = (string[])sourceList[i];
				string legendName = rowSource[legendIndex] == "" ? "No Value" : rowSource[legendIndex];
				if(legendIndex1 >= 0)
				{
					string legendValue1 = rowSource[legendIndex1] == "" ? "No Value" : rowSource[legendIndex1];
					legendName = legendName + ";" + legendValue1;
				}
				analyticsGraphPane.AddPieSlice(Convert.ToDouble(rowSource[valueIndex]), colors[i], 0, legendName);
			}
			return analyticsGraphPane;
		}
		#endregion
		#endregion
		#region Other Function
		/// <summary>
		/// Fills the first count entries of the given array and returns the same array. The caller
		/// must size it to at least count.
		/// </summary>
		private Color[] FillColor(Color[] colors, int count)
		{
			for(int i=0; i<count; i++)
			{
				if(i == 0)
				{
					colors[i] = Color.DarkBlue;
				}
				else if(i == 1)
				{
					colors[i] = Color.DarkCyan;
				}
				else if(i == 2)
				{
					colors[i] = Color.DarkGoldenrod;
				}
				else if(i == 3)
				{
					colors[i] = Color.DarkGray;
				}
				else if(i == 4)
				{
					colors[i] = Color.DarkGreen;
				}
				else if(i == 5)
				{
					colors[i] = Color.DarkKhaki;
				}
				else if(i == 6)
				{
					colors[i] = Color.DarkMagenta;
				}
				else if(i == 7)
				{
					colors[i] = Color.DarkOliveGreen;
				}
				else if(i == 8)
				{
					colors[i] = Color.DarkOrange;
				}
				else if(i == 9)
				{
					colors[i] = Color.DarkOrchid;
				}
				else if(i == 10)
				{
					colors[i] = Color.DarkRed;
				}
				else if(i == 11)
				{
					colors[i] = Color.DarkSalmon;
				}
				else if(i == 12)
				{
					colors[i] = Color.DarkSeaGreen;
				}
				else if(i == 13)
				{
					colors[i] = Color.DarkSlateBlue;
				}
				else if(i == 14)
				{
					colors[i] = Color.DarkSlateGray;
				}
				else if(i == 15)
				{
					colors[i] = Color.DarkTurquoise;
				}
				else if(i == 16)
				{
					colors[i] = Color.DarkViolet;
				}
				else if(i == 17)
				{
					colors[i] = Color.Yellow;
				}
				else if(i == 18)
				{
					colors[i] = Color.Aqua;
				}
				else if(i == 19)
				{
					colors[i] = Color.Black;
				}
				else if(i == 20)
				{
					colors[i] = Color.Brown;
				}
				else if(i == 21)
				{
					colors[i] = Color.Chocolate;
				}
				else if(i == 22)
				{
					colors[i] = Color.Crimson;
				}
				else if(i == 23)
				{
					colors[i] = Color.Gray;
				}
				else if(i == 24)
				{
					colors[i] = Color.Tomato;
				}
				else
				{
					// The palette ends at index 24, and every later index gets Color.Empty.
					colors[i] = Color.Empty;
				}
			}
			return colors;
		}

		
		/// <summary>
		/// Splits the rows into groups at every change in the column mapped to 3. Only adjacent
		/// rows merge, so the query's row order decides the grouping.
		/// </summary>
		private void AnalyseSource()
		{
			if(m_objChartInfo.ColumnIndexToProperty.Length <= 2)
			{
				// Flat data is used directly with no grouping, and later code indexes each entry
				// as a single row.
				m_arryChartDataSource = m_objChartInfo.DataSource;
				return;
			}
			int daySortIndex = 0;
			for(int i=0; i<m_objChartInfo.ColumnIndexToProperty.Length; i++)
			{
				if(m_objChartInfo.ColumnIndexToProperty[i] == 3)
				{
					daySortIndex = i;
					break;
				}
			}
			IList daySortSource = new ArrayList();
			string curDaySort = "";
			// Rows with keys A, A, B, A give three groups: {A, A}, {B} and {A}. A new group starts
			// whenever the key differs from the previous row.
			for(int i=0; i<m_objChartInfo.DataSource.Count; i++)
			{
				if(i == 0)
				{
					daySortSource = new ArrayList();
					daySortSource.Add(m_objChartInfo.DataSource[i]);
					curDaySort = ((string[])m_objChartInfo.DataSource[i])[daySortIndex].ToString();
			
				}
				else
				{
					string daySort = ((string[])m_objChartInfo.DataSource[i])[daySortIndex].ToString();
					if(curDaySort == daySort)
					{
						daySortSource.Add(m_objChartInfo.DataSource[i]);
					}
					else
					{
						m_arryChartDataSource.Add(daySortSource);
						daySortSource = new ArrayList();
						daySortSource.Add(m_objChartInfo.DataSource[i]);
						curDaySort = ((string[])m_objChartInfo.DataSource[i])[daySortIndex].ToString();
			
					}
				}
			}
			// Adds the last open group. With no rows, this adds a single empty group.
			m_arryChartDataSource.Add(daySortSource);
		}
		#endregion
	}
}
