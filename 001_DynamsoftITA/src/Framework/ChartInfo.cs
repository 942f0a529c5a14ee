/*
 * Holds the settings for one chart and converts them to and from a DrawChart.aspx query string.
 * GetUrl walks property numbers 1 to 32, casts each to EnumChartProperty and writes each non-empty
 * value as "number=value&", after replacing &, ?, =, quotes and # with Common's separator strings.
 * The string constructor splits such a URL back on & and =, undoes the replacements and assigns
 * each property it recognises, quietly skipping any pair that fails to parse. Fields with
 * initializers act as defaults for anything the URL leaves out. ColumnIndexToProperty and
 * PictureNumbers describe how the rows in DataSource are laid out.
 */
using System;
using System.Collections;
using System.Text;
using Dynamsoft.ITA.Business;


namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for ChartInfo.
	/// </summary>
	public class ChartInfo
	{
		/// <summary>
		/// Both legend field ids start at 0, and while a legend id is 0 the ColumnIndexToProperty
		/// getter leaves out that legend's column.
		/// </summary>
		private int m_iLegends_fieldId1;
		private EnumSortType m_enumLegends_fieldId1_SortType;
		private int m_iLegends_fieldId2;
		private EnumSortType m_enumLegends_fieldId2_SortType;
		/// <summary>
		/// PictureNumbers reads each element as a string[] row whose cells follow the order that
		/// ColumnIndexToProperty returns.
		/// </summary>
		private IList m_arryDataSource;
		private int m_iMultiChartIndex;
		private int m_iProjectId;
		/// <summary>
		/// Null by default, and GetUrl then writes "0" for this list. An empty array joins to an
		/// empty value and is left out of the URL.
		/// </summary>
		private int[] m_arryIssueTypeId;
		/// <summary>
		/// Serialized with the same null and empty handling as the issue type list.
		/// </summary>
		private string[] m_aryState;
		/// <summary>
		/// Unset dates stay at DateTime.MinValue and GetUrl still writes them, because their text
		/// is never empty.
		/// </summary>
		private DateTime m_dtStateDate;
		private DateTime m_dtEndDate;
		private bool m_isCumulative;
		/// <summary>
		/// Title and footer start as null, so GetUrl leaves them out until they are given non-empty
		/// text.
		/// </summary>
		private string m_strChartTitle;
		private string m_strChartFooter;
		private bool m_isShowVerticalGrid;
		private bool m_isShowHorizontalGrid;
		private bool m_isInvert;
		private bool m_is3D;

		/// <summary>
		/// Gets/Sets ChartType
		/// </summary>
		public EnumChartType ChartType
		{
			get
			{
				return m_enumChartType;
			}
			set
			{
				m_enumChartType = value;
			}
		}


		/// <summary>
		/// Gets/Sets MultiChartIndex
		/// </summary>
		public int MultiChartIndex
		{
			get
			{
				return m_iMultiChartIndex;
			}
			set
			{
				m_iMultiChartIndex = value;
			}
		}
		/// <summary>
		/// Gets/Sets ProjectId
		/// </summary>
		public int ProjectId
		{
			get
			{
				return m_iProjectId;
			}
			set
			{
				m_iProjectId = value;
			}
		}
		/// <summary>
		/// Gets/Sets IssueTypeIdList
		/// </summary>
		public int[] IssueTypeIdList
		{
			get
			{
				return m_arryIssueTypeId;
			}
			set
			{
				m_arryIssueTypeId = value;
			}
		}

		/// <summary>
		/// Gets/Sets StateIdList
		/// </summary>
		public string[] StateIdList
		{
			get
			{
				return m_aryState;
			}
			set
			{
				m_aryState = value;
			}
		}

		/// <summary>
		/// Gets/Sets Interval
		/// </summary>
		public EnumInterval Interval
		{
			get
			{
				return m_enumInterval;
			}
			set
			{
				m_enumInterval = value;
			}
		}

		/// <summary>
		/// Gets/Sets IntervalNum
		/// </summary>
		public int IntervalNum
		{
			get
			{
				return m_iIntervalNum;
			}
			set
			{
				m_iIntervalNum = value;
			}
		}
		/// <summary>
		/// Gets/Sets HowToCount
		/// </summary>
		public EnumTrendChartFunction HowToCount
		{
			get
			{
				return m_enumHowToCount;
			}
			set
			{
				m_enumHowToCount = value;
			}
		}
		/// <summary>
		/// Gets/Sets StartDate
		/// </summary>
		public DateTime StartDate
		{
			get
			{
				return m_dtStateDate;
			}
			set
			{
				m_dtStateDate = value;
			}
		}
		/// <summary>
		/// Gets/Sets EndDate
		/// </summary>
		public DateTime EndDate
		{
			get
			{
				return m_dtEndDate;
			}
			set
			{
				m_dtEndDate = value;
			}
		}

		/// <summary>
		/// Gets/Sets NumberOf
		/// </summary>
		public int NumberOf
		{
			get
			{
				return m_iNumberOf;
			}
			set
			{
				m_iNumberOf = value;
			}
		}
		/// <summary>
		/// Gets/Sets IsCumulative
		/// </summary>
		public bool IsCumulative
		{
			get
			{
				return m_isCumulative;
			}
			set
			{
				m_isCumulative = value;
			}
		}

		/// <summary>
		/// Gets/Sets VerticalAxisY_FieldId
		/// </summary>
		public int VerticalAxisY_FieldId
		{
			get
			{
				return m_iVerticalAxisY_FieldId;
			}
			set
			{
				m_iVerticalAxisY_FieldId = value;
			}
		}
		/// <summary>
		/// Gets/Sets VerticalAxisY_Function
		/// </summary>
		public EnumChartFunction VerticalAxisY_Function
		{
			get
			{
				return m_enumVerticalAxisY_Function;
			}
			set
			{
				m_enumVerticalAxisY_Function = value;
			}
		}
		/// <summary>
		/// Gets/Sets HorizontalAxisX_FieldId
		/// </summary>
		public int HorizontalAxisX_FieldId
		{
			get
			{
				return m_iHorizontalAxisX_FieldId;
			}
			set
			{
				m_iHorizontalAxisX_FieldId = value;
			}
		}

		/// <summary>
		/// Gets/Sets HorizontalAxisX_SortType
		/// </summary>
		public EnumSortType HorizontalAxisX_SortType
		{
			get
			{
				return m_enumHorizontalAxisX_SortType;
			}
			set
			{
				m_enumHorizontalAxisX_SortType = value;
			}
		}
		/// <summary>
		/// Gets/Sets Legends_fieldId1
		/// </summary>
		public int Legends_fieldId1
		{
			get
			{
				return this.m_iLegends_fieldId1;
			}
			set
			{
				this.m_iLegends_fieldId1 = value;
			}
		}

		/// <summary>
		/// Gets/Sets Legends_fieldId1_SortType
		/// </summary>
		public EnumSortType Legends_fieldId1_SortType
		{
			get
			{
				return this.m_enumLegends_fieldId1_SortType;
			}
			set
			{
				this.m_enumLegends_fieldId1_SortType = value;
			}
		}

		/// <summary>
		/// Gets/Sets Legends_fieldId2
		/// </summary>
		public int Legends_fieldId2
		{
			get
			{
				return this.m_iLegends_fieldId2;
			}
			set
			{
				this.m_iLegends_fieldId2 = value;
			}
		}

		/// <summary>
		/// Gets/Sets Legends_fieldId2_SortType
		/// </summary>
		public EnumSortType Legends_fieldId2_SortType
		{
			get
			{
				return this.m_enumLegends_fieldId2_SortType;
			}
			set
			{
				this.m_enumLegends_fieldId2_SortType = value;
			}
		}

		/// <summary>
		/// Gets/Sets ChartTitle
		/// </summary>
		public string ChartTitle
		{
			get
			{
				return m_strChartTitle;
			}
			set
			{
				m_strChartTitle = value;
			}
		}

		/// <summary>
		/// Gets/Sets ChartFooter
		/// </summary>
		public string ChartFooter
		{
			get
			{
				return m_strChartFooter;
			}
			set
			{
				m_strChartFooter = value;
			}
		}

		/// <summary>
		/// Gets/Sets AxisLabelsX
		/// </summary>
		public string AxisLabelsX
		{
			get
			{
				return m_strAxisLabelsX;
			}
			set
			{
				m_strAxisLabelsX = value;
			}
		}

		/// <summary>
		/// Gets/Sets AxisLabelsY
		/// </summary>
		public string AxisLabelsY
		{
			get
			{
				return m_strAxisLabelsY;
			}
			set
			{
				m_strAxisLabelsY = value;
			}
		}

		/// <summary>
		/// Gets/Sets  ChartLegendAlignment
		/// </summary>
		public EnumChartLegendAlignment ChartLegendAlignment
		{
			get
			{
				return m_enumChartLegendAlignment;
			}
			set
			{
				m_enumChartLegendAlignment = value;
			}
		}

		/// <summary>
		/// Gets/Sets ChartDisplayType
		/// </summary>
		public EnumDisplayType ChartDisplayType
		{
			get
			{
				return m_enumChartDisplayType;
			}
			set
			{
				m_enumChartDisplayType = value;
			}
		}
		/// <summary>
		/// Gets/Sets IsShowVerticalGrid
		/// </summary>
		public bool IsShowVerticalGrid
		{
			get
			{
				return m_isShowVerticalGrid;
			}
			set
			{
				m_isShowVerticalGrid = value;
			}
		}
		/// <summary>
		/// Gets/Sets IsShowHorizontalGrid
		/// </summary>
		public bool IsShowHorizontalGrid
		{
			get
			{
				return m_isShowHorizontalGrid;
			}
			set
			{
				m_isShowHorizontalGrid = value;
			}
		}
		/// <summary>
		/// Gets/Sets IsInvert
		/// </summary>
		public bool IsInvert
		{
			get
			{
				return m_isInvert;
			}
			set
			{
				m_isInvert = value;
			}
		}
		/// <summary>
		/// Gets/Sets Is3D
		/// </summary>
		public bool Is3D
		{
			get
			{
				return m_is3D;
			}
			set
			{
				m_is3D = value;
			}
		}
		/// <summary>
		/// Gets/Sets IsColor
		/// </summary>
		public bool IsColor
		{
			get
			{
				return m_isColor;
			}
			set
			{
				m_isColor = value;
			}
		}
		/// <summary>
		/// Gets/Sets DataSource that contains the number of bugs corresponding to every series in the chart.
		/// </summary>
		public IList DataSource
		{
			get
			{
				return m_arryDataSource;
			}
			set
			{
				m_arryDataSource = value;
			}
		}
		/// <summary>
		/// Gets/Sets ColumnIndexToProperty
		/// </summary>
		public int[] ColumnIndexToProperty
		{
			get
			{
				// Filters the stored layout instead of returning it as is. A Picture entry is
				// dropped while the horizontal axis field id is 0, and each Legends entry is
				// dropped while its own field id is 0. With the defaults (X field 2, both legend
				// ids 0), the stored {Series, Picture, Legends_fieldId1, Legends_fieldId2} comes
				// back as {Series, Picture}.
				int[] retValue = m_arryColumnindexToProperty;
				ArrayList retValueArrayList = new ArrayList();
				for (int i = 0; i < retValue.Length; i++)
				{
					if (!((retValue[i] == (int)EnumDataSourcePosition.Picture) && (m_iHorizontalAxisX_FieldId == 0)))
					{
						if (!((retValue[i] == (int)EnumDataSourcePosition.Legends_fieldId1) && (m_iLegends_fieldId1 == 0)))
						{
							if (!((retValue[i] == (int)EnumDataSourcePosition.Legends_fieldId2) && (m_iLegends_fieldId2 == 0)))
							{
								retValueArrayList.Add(retValue[i]);
							}
						}
					}
				}
				// Copies the filtered ArrayList into a new int array, so callers never receive the
				// stored field itself.
				int[] retValueInt = new int[retValueArrayList.Count];
				for (int i = 0; i < retValueArrayList.Count; i++)
				{
					retValueInt[i] = (int)retValueArrayList[i];
				}
				return retValueInt;
			}
			set
			{
				// Stores the array exactly as given. Filtering happens on each get, and GetUrl
				// serializes this unfiltered field.
				m_arryColumnindexToProperty = value;
			}
		}

		/// <summary>
		/// Gets PictureNumbers.
		/// </summary>
		public int PictureNumbers
		{
			get
			{
				// A layout of two or fewer columns counts as one picture without scanning
				// DataSource. With the defaults the filtered layout has exactly two entries, so
				// this returns 1.
				if (this.ColumnIndexToProperty.Length <= 2)
				{
					return 1;
				}
				// Position of the Picture column within each row, found in the filtered layout. It
				// stays 0 if there is no Picture entry.
				int iPosiofPic = 0;
				for (int i = 0; i < this.ColumnIndexToProperty.Length; i++)
				{
					if (this.ColumnIndexToProperty[i] == (int)EnumDataSourcePosition.Picture)
					{
						iPosiofPic = i;
						break;
					}
				}

				// Counts runs of equal picture values in row order, not distinct values. For
				// example, rows whose picture cells read A, A, B, A give 3. An empty DataSource
				// leaves the count at 1.
				int iNumOfPictures = 1;
				string strTemp = "";
				for (int i = 0; i < this.DataSource.Count; i++)
				{
					if (i == 0)
					{
						// The first row only seeds the value to compare against. Rows must be
						// string arrays, or the cast throws InvalidCastException.
						strTemp = ((string[])this.DataSource[i])[iPosiofPic].ToString();
						iNumOfPictures = 1;
						continue;
					}
					else
					{
						string strCur = ((string[])this.DataSource[i])[iPosiofPic].ToString();
						// A value that differs from the previous one starts a new picture and
						// becomes the value that later rows are compared with.
						if (strTemp != strCur)
						{
							strTemp = ((string[])this.DataSource[i])[iPosiofPic].ToString();
							iNumOfPictures++;
						}
					}
				}
				return iNumOfPictures;
			}
		}



		//  ******  Be careful, the iniatial value of the follow varivables.******* 
		private int m_iVerticalAxisY_FieldId = 1;
		private EnumChartFunction m_enumVerticalAxisY_Function = EnumChartFunction.enumCount;
		/// <summary>
		/// With the default X field id of 2, the Picture column stays in ColumnIndexToProperty;
		/// setting the id to 0 removes that column.
		/// </summary>
		private int m_iHorizontalAxisX_FieldId = 2;	//defalut state
		private EnumSortType m_enumHorizontalAxisX_SortType = EnumSortType.enumAsc;

		// used to set the merge information to DataSource;
		private int[] m_arryColumnindexToProperty = new int[] { (int)EnumDataSourcePosition.Series, (int)EnumDataSourcePosition.Picture, (int)EnumDataSourcePosition.Legends_fieldId1, (int)EnumDataSourcePosition.Legends_fieldId2 };
		/// <summary>
		/// An instance built from a URL keeps these initial values for any property the query omits
		/// or whose value fails to parse.
		/// </summary>
		private EnumChartType m_enumChartType = EnumChartType.enumDistribution;
		private EnumTrendChartFunction m_enumHowToCount = EnumTrendChartFunction.enumTransitions;
		private EnumInterval m_enumInterval = EnumInterval.enumDay;
		private int m_iIntervalNum = 1;
		private int m_iNumberOf = 1;
		/// <summary>
		/// Axis labels start as non-empty text, so GetUrl writes them unless they are set to empty
		/// or null.
		/// </summary>
		private string m_strAxisLabelsX = "AxisX";
		private string m_strAxisLabelsY = "AxisY";
		private EnumChartLegendAlignment m_enumChartLegendAlignment = EnumChartLegendAlignment.enumNone;
		private EnumDisplayType m_enumChartDisplayType = EnumDisplayType.enumBar;
		/// <summary>
		/// Colour starts on, while the other display flags start false.
		/// </summary>
		private bool m_isColor = true;


		/// <summary>
		/// Initializes a new instance of the <see cref="ChartInfo"/> class.
		/// </summary>
		public ChartInfo()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartInfo"/> class.
		/// </summary>
		/// <param name="url">The URL.</param>
		public ChartInfo(string url)
		{
			// Everything after the first '?' is parsed. With no '?', IndexOf returns -1 and the +1
			// makes the whole string the query.
			string strPara = url.Substring(url.IndexOf('?') + 1);

			// The trailing '&' that GetUrl appends leaves an empty last piece. Parsing its key
			// throws, and the catch below discards it.
			foreach (string strTemp in strPara.Split('&'))
			{
				// A value containing a raw '=' would be cut off at it; GetUrl replaces '=' in its
				// own values, so they arrive in one piece.
				string[] arrayTemp = strTemp.Split('=');
				try
				{
					// The key is the numeric EnumChartProperty value. A non-numeric key, or a pair
					// without '=', throws, and only that pair is skipped.
					int iProperty = Int32.Parse(arrayTemp[0]);
					string strValue = arrayTemp[1];
					// Reverses GetUrl's replacements in the opposite order, restoring #, quotes, =
					// and ?, and & last.
					strValue = strValue.Replace(Common.GetWellSeparaor(), "#");
					strValue = strValue.Replace(Common.GetDoubleQuoteSeparaor(), "\"");
					strValue = strValue.Replace(Common.GetSingleQuoteSeparator(), "'");
					strValue = strValue.Replace(Common.GetEqualSeparator(), "=");
					strValue = strValue.Replace(Common.GetWhySeparator(), "?");
					strValue = strValue.Replace(Common.GetAndSeparator(), "&");

					// Numbers that match no case are ignored, so the field keeps its default.
					switch ((EnumChartProperty)iProperty)
					{
						case EnumChartProperty.enumVerticalAxisY_FieldId:
							m_iVerticalAxisY_FieldId = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumVerticalAxisY_Function:
							m_enumVerticalAxisY_Function = (EnumChartFunction)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumHorizontalAxisX_FieldId:
							HorizontalAxisX_FieldId = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumHorizontalAxisX_SortType:
							m_enumHorizontalAxisX_SortType = (EnumSortType)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumLegends_fieldId1:
							this.m_iLegends_fieldId1 = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumLegends_fieldId1_SortType:
							this.m_enumLegends_fieldId1_SortType = (EnumSortType)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumLegends_fieldId2:
							this.m_iLegends_fieldId2 = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumLegends_fieldId2_SortType:
							this.m_enumLegends_fieldId2_SortType = (EnumSortType)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumChartTitle:
							m_strChartTitle = strValue;
							break;
						case EnumChartProperty.enumChartFooter:
							m_strChartFooter = strValue;
							break;
						case EnumChartProperty.enumAxisLabelsX:
							m_strAxisLabelsX = strValue;
							break;
						case EnumChartProperty.enumAxisLabelsY:
							m_strAxisLabelsY = strValue;
							break;
						case EnumChartProperty.enumChartLegendAlignment:
							m_enumChartLegendAlignment = (EnumChartLegendAlignment)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumChartDisplayType:
							m_enumChartDisplayType = (EnumDisplayType)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumIsShowVerticalGrid:
							// Only the exact text "1" gives true; "0", "true" or anything else
							// gives false.
							m_isShowVerticalGrid = strValue == "1" ? true : false;
							break;
						case EnumChartProperty.enumIsShowHorizontalGrid:
							m_isShowHorizontalGrid = strValue == "1" ? true : false;
							break;
						case EnumChartProperty.enumIsInvert:
							m_isInvert = strValue == "1" ? true : false;
							break;
						case EnumChartProperty.enumIs3D:
							m_is3D = strValue == "1" ? true : false;
							break;
						case EnumChartProperty.enumIsColor:
							m_isColor = strValue == "1" ? true : false;
							break;
						case EnumChartProperty.enumMultiChartIndex:
							m_iMultiChartIndex = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumChartType:
							m_enumChartType = (EnumChartType)Int32.Parse(strValue);
							break;

						case EnumChartProperty.enumColumnindexToProperty:
							// A comma list such as "1,2,3" becomes {1,2,3}. If one element is bad
							// the whole list throws and the field keeps its previous value,
							// because it is assigned only after the loop finishes.
							string[] temp = strValue.Split(',');
							int[] t = new int[temp.Length];
							for (int i = 0; i < temp.Length; i++)
							{
								t[i] = Convert.ToInt32(temp[i]);
							}
							m_arryColumnindexToProperty = t;
							break;

						case EnumChartProperty.enumProjectId:
							m_iProjectId = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumIssueTypeIdList:
							string[] tempIssueTypeId = strValue.Split(',');
							int[] IssueTypeId = new int[tempIssueTypeId.Length];
							for (int i = 0; i < tempIssueTypeId.Length; i++)
							{
								IssueTypeId[i] = Convert.ToInt32(tempIssueTypeId[i]);
							}
							m_arryIssueTypeId = IssueTypeId;
							break;
						case EnumChartProperty.enumStateIdList:
							string[] tempState = strValue.Split(',');
							string[] State = new string[tempState.Length];
							for (int i = 0; i < tempState.Length; i++)
							{
								State[i] = Convert.ToString(tempState[i]);
							}
							m_aryState = State;
							break;
						case EnumChartProperty.enumHowToCount:
							m_enumHowToCount = (EnumTrendChartFunction)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumInterval:
							m_enumInterval = (EnumInterval)Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumIntervalNum:
							m_iIntervalNum = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumNumberOf:
							m_iNumberOf = Int32.Parse(strValue);
							break;
						case EnumChartProperty.enumStartDate:
							// Convert.ToDateTime parses with the current culture, so the URL must
							// be read under the culture GetUrl wrote it with.
							m_dtStateDate = Convert.ToDateTime(strValue);
							break;
						case EnumChartProperty.enumEndDate:
							m_dtEndDate = Convert.ToDateTime(strValue);
							break;
						case EnumChartProperty.enumIsCumulative:
							m_isCumulative = strValue == "1" ? true : false;
							break;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Gets the URL.
		/// </summary>
		/// <returns></returns>
		public string GetUrl()
		{
			CheckParameter();

			// Keys are plain numbers and each written pair ends with '&', so a non-empty result
			// always ends in '&'.
			StringBuilder strbuilderRet = new StringBuilder("DrawChart.aspx?");

			//BE careful with the ending of the 'for' cycle,if not, wrong!
			for (int iLoopIndex = 1; iLoopIndex < 33; iLoopIndex++)//loop to DrawChart.aspx
			{
				string strTemp = "";
				// The loop counter is cast to EnumChartProperty, so the number written before '='
				// is the same enum value the constructor parses back.
				switch ((EnumChartProperty)iLoopIndex)
				{

					case EnumChartProperty.enumVerticalAxisY_FieldId:
						strTemp = m_iVerticalAxisY_FieldId.ToString();
						break;
					case EnumChartProperty.enumVerticalAxisY_Function:
						strTemp = ((int)m_enumVerticalAxisY_Function).ToString();
						break;
					case EnumChartProperty.enumHorizontalAxisX_FieldId:
						strTemp = HorizontalAxisX_FieldId.ToString();
						break;
					case EnumChartProperty.enumHorizontalAxisX_SortType:
						strTemp = ((int)m_enumHorizontalAxisX_SortType).ToString();
						break;
					case EnumChartProperty.enumLegends_fieldId1:
						strTemp = this.m_iLegends_fieldId1.ToString();
						break;
					case EnumChartProperty.enumLegends_fieldId1_SortType:
						strTemp = ((int)this.m_enumLegends_fieldId1_SortType).ToString();
						break;
					case EnumChartProperty.enumLegends_fieldId2:
						strTemp = this.m_iLegends_fieldId2.ToString();
						break;
					case EnumChartProperty.enumLegends_fieldId2_SortType:
						strTemp = ((int)this.m_enumLegends_fieldId2_SortType).ToString();
						break;
					case EnumChartProperty.enumChartTitle:
						strTemp = m_strChartTitle;
						break;
					case EnumChartProperty.enumChartFooter:
						strTemp = m_strChartFooter;
						break;
					case EnumChartProperty.enumAxisLabelsX:
						strTemp = m_strAxisLabelsX;
						break;
					case EnumChartProperty.enumAxisLabelsY:
						strTemp = m_strAxisLabelsY;
						break;
					case EnumChartProperty.enumChartLegendAlignment:
						strTemp = ((int)m_enumChartLegendAlignment).ToString();
						break;
					case EnumChartProperty.enumChartDisplayType:
						strTemp = ((int)m_enumChartDisplayType).ToString();
						break;
					case EnumChartProperty.enumIsShowVerticalGrid:
						strTemp = (m_isShowVerticalGrid) ? "1" : "0";
						break;
					case EnumChartProperty.enumIsShowHorizontalGrid:
						strTemp = (m_isShowHorizontalGrid) ? "1" : "0";
						break;
					case EnumChartProperty.enumIsInvert:
						strTemp = (m_isInvert) ? "1" : "0";
						break;
					case EnumChartProperty.enumIs3D:
						strTemp = (m_is3D) ? "1" : "0";
						break;
					case EnumChartProperty.enumIsColor:
						strTemp = (m_isColor) ? "1" : "0";
						break;
					case EnumChartProperty.enumMultiChartIndex:
						strTemp = m_iMultiChartIndex.ToString();
						break;
					case EnumChartProperty.enumChartType:
						strTemp = ((int)m_enumChartType).ToString();
						break;
					case EnumChartProperty.enumColumnindexToProperty:
						// Joins the raw stored layout with commas rather than the filtered
						// ColumnIndexToProperty result, so the reader gets back exactly what was
						// set.
						string strTemp1 = "";
						for (int i = 0; i < m_arryColumnindexToProperty.Length; i++)
						{
							if (strTemp1 != "")
							{
								strTemp1 += ",";
							}
							strTemp1 += m_arryColumnindexToProperty[i].ToString();
						}
						strTemp = strTemp1;
						break;
					case EnumChartProperty.enumProjectId:
						strTemp = m_iProjectId.ToString();
						break;
					case EnumChartProperty.enumIssueTypeIdList:
						string strIssueTypeId = "";
						if (m_arryIssueTypeId != null)
						{
							for (int i = 0; i < m_arryIssueTypeId.Length; i++)
							{
								if (strIssueTypeId != "")
								{
									strIssueTypeId += ",";
								}
								strIssueTypeId += m_arryIssueTypeId[i].ToString();
							}
						}
						else
						{
							// A null list is sent as "0" so that the key is present. An empty
							// array joins to "" and is dropped by the check below.
							strIssueTypeId = "0";
						}
						strTemp = strIssueTypeId;
						break;
					case EnumChartProperty.enumStateIdList:
						string strState = "";
						if (m_aryState != null)
						{
							for (int i = 0; i < m_aryState.Length; i++)
							{
								if (strState != "")
								{
									strState += ",";
								}
								strState += m_aryState[i].ToString();
							}
						}
						else
						{
							strState = "0";
						}
						strTemp = strState;
						break;
					case EnumChartProperty.enumHowToCount:
						strTemp = ((int)m_enumHowToCount).ToString();
						break;
					case EnumChartProperty.enumInterval:
						strTemp = ((int)m_enumInterval).ToString();
						break;
					case EnumChartProperty.enumIntervalNum:
						strTemp = m_iIntervalNum.ToString();
						break;
					case EnumChartProperty.enumStartDate:
						// DateTime.ToString uses the current culture's format, which the
						// constructor's Convert.ToDateTime must be able to read back.
						strTemp = m_dtStateDate.ToString();
						break;
					case EnumChartProperty.enumEndDate:
						strTemp = m_dtEndDate.ToString();
						break;
					case EnumChartProperty.enumNumberOf:
						strTemp = m_iNumberOf.ToString();
						break;
					case EnumChartProperty.enumIsCumulative:
						strTemp = (m_isCumulative) ? "1" : "0";
						break;

				}

				// Empty or null values are skipped completely, so the reader keeps its defaults
				// for them.
				if ((strTemp != "") && (strTemp != null))
				{
					//Replace the special character;
					strbuilderRet.Append(iLoopIndex + "=");
					// '&' is replaced first and '#' last, and the constructor undoes them in the
					// opposite order. This stops an & or = inside a value from being taken as a
					// pair or key delimiter when the query is split.
					strTemp = strTemp.Replace("&", Common.GetAndSeparator());
					strTemp = strTemp.Replace("?", Common.GetWhySeparator());
					strTemp = strTemp.Replace("=", Common.GetEqualSeparator());
					strTemp = strTemp.Replace("'", Common.GetSingleQuoteSeparator());
					strTemp = strTemp.Replace("\"", Common.GetDoubleQuoteSeparaor());
					strTemp = strTemp.Replace("#", Common.GetWellSeparaor());
					strbuilderRet.Append(strTemp);
					strbuilderRet.Append("&");
				}
			}
			return strbuilderRet.ToString();
		}

		private void CheckParameter()
		{
		}

	}


}//namespace
