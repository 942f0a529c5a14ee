/*
 * Describes how one grid column is shown: its source column, caption, display format, sort
 * settings, visibility, link and image URLs, width and alignment. The full constructor copies each
 * argument into its field and sets linkTarget to an empty string. The other constructors, here and
 * in the subclasses, only choose argument values for it. Getters and setters read and write the
 * fields with no checks, so null or out-of-range values are stored as given. friendlyName,
 * columnIndex and controlIndex have no setter and keep their constructed values.
 */
namespace Dynamsoft.ITA.Framework
{
	public class GridHeader
	{
		private string columnName; //列标题在源数据DataTable的名字。
	
		private string friendlyName;  //对应列的显示名称。

		private EnumDisplayFormat displayFormat; //显示的格式：文本，图片，链接。
		
		private int columnIndex;  //对应的数据列的序数。
		
		/// <summary>
		/// In the shown populate classes, an image column's controlIndex equals the position in
		/// each row's string array that holds its "1" or "0" flag, e.g. 4 for the Edit column of
		/// the group grid.
		/// </summary>
		private int controlIndex;

		private string baseUrl;

		/// <summary>
		/// The shown callers pass a name and a column index joined by a comma, such as "GroupId,0".
		/// </summary>
		private string urlParameters;

		/// <summary>
		/// Not a constructor parameter; it stays empty until SetLinkTarget is called.
		/// </summary>
		private string linkTarget;

		private bool isVisible; //是否显示。

		private string imageLinkUrl; //链接的图片。

		private int columnWidth; //此列的宽度。

		/// <summary>
		/// Qualifies columnWidth: the short constructor uses 20 relative, while the image
		/// subclasses use absolute widths.
		/// </summary>
		private EnumWidthType widthType;

		private string pickerValue; //对应图片上的显示属性。
	
		private EnumSortType sortType; //排序的类型。
		
		private EnumDataType sortDataType; //排序的数据类型。

		/// <summary>
		/// Every constructor call shown passes false.
		/// </summary>
		private bool isCanCumulative;

		private string columnAlign; //默认为"center","right"或"left".
		
		/// <summary>
		/// Leaves each field at its default (null strings, zero ints, false flags, zero enum
		/// values), so linkTarget is null here rather than empty.
		/// </summary>
		public GridHeader()
		{

		}

		/// <summary>
		/// The parameter order differs from the field order: columnIndex comes first, and
		/// controlIndex, pickerValue and columnAlign come last.
		/// </summary>
		public GridHeader(int columnIndex, string columnName, string friendlyName, 
			EnumDisplayFormat displayFormat, 
			EnumSortType sortType, 
			EnumDataType sortDataType, 
			bool isCanCumulative,
			bool isVisible,
			string baseUrl, 
			string urlParameters, 
			string imageLinkUrl, 
			int columnWidth, 
			EnumWidthType widthType,
			int controlIndex,
			string pickerValue,
			string columnAlign)
		{
			this.columnName = columnName;
			this.friendlyName = friendlyName;
			this.displayFormat = displayFormat;
			this.columnIndex = columnIndex;
			this.urlParameters = urlParameters;
			this.sortType = sortType;
			this.sortDataType = sortDataType;
			this.isCanCumulative = isCanCumulative;
			this.isVisible = isVisible;
			this.baseUrl = baseUrl;
			this.imageLinkUrl = imageLinkUrl;
			this.columnWidth = columnWidth;
			this.widthType = widthType;
			this.controlIndex = controlIndex;
			this.pickerValue = pickerValue;
			this.columnAlign = columnAlign;
			this.linkTarget = "";
		}

		/// <summary>
		/// 显示的格式是plainText，不可以进行排序。
		/// </summary>
		public GridHeader(int columnIndex, string friendlyName, EnumDisplayFormat displayFormat)
			:this(columnIndex, friendlyName, friendlyName, displayFormat, 
			EnumSortType.enumNone, 
			EnumDataType.enumString, 
			false,
			true,
			null, 
			null, 
			null, 
			20, EnumWidthType.enumRelative,1,"0,1","left")
		{
			
		}

		//----------------------------------------------------------------//
		public string GetImageLinkUrl()
		{
			return this.imageLinkUrl;
		}

		public void SetImageLinkUrl(string imageLinkUrl)
		{
			this.imageLinkUrl = imageLinkUrl;
		}

		//----------------------------------------------------------------//
		public string GetColumnName()
		{
			return this.columnName;
		}
		/// <summary>
		/// The short constructor copies friendlyName into columnName, so callers that bind to a
		/// different source column overwrite it here.
		/// </summary>
		public void SetColumnName(string columnName)
		{
			this.columnName = columnName;
		}

		public string GetFriendlyName()
		{
			return this.friendlyName;
		}

		public EnumDisplayFormat GetDisplayFormat()
		{
			return this.displayFormat;
		}

		public void SetDisplayFormat(EnumDisplayFormat displayFormat)
		{
			this.displayFormat = displayFormat;
		}

		public int GetColumnIndex()
		{
			return this.columnIndex;
		}

		public int GetControlIndex()
		{
			return this.controlIndex;
		}

		public string GetUrlParameters()
		{
			return this.urlParameters;
		}

		public void SetUrlParameters(string urlParameters)
		{
			this.urlParameters = urlParameters;
		}
		

		public string GetPickerValue()
		{
			return this.pickerValue;
		}

		public void SetPickerValue(string pickerValue)
		{
			this.pickerValue = pickerValue;
		}

		public EnumSortType GetSortType()
		{
			return this.sortType;
		}

		public void SetSortType(EnumSortType sortType)
		{
			this.sortType = sortType;
		}

		public EnumDataType GetSortDataType()
		{
			return this.sortDataType;
		}

		public void SetSortDataType(EnumDataType sortDataType)
		{
			this.sortDataType = sortDataType;
		}

		public bool GetIsCanCumulative()
		{
			return this.isCanCumulative;
		}
		public void SetIsCanCumulative(bool isCanCumulative)
		{
			this.isCanCumulative = isCanCumulative;
		}

		public bool GetIsVisible()
		{
			return this.isVisible;
		}

		public void SetIsVisible(bool isVisible)
		{
			this.isVisible = isVisible;
		}

		public string GetBaseUrl()
		{
			return this.baseUrl;
		}

		public void SetBaseUrl(string baseUrl)
		{
			this.baseUrl = baseUrl;
		}

		public int GetColumnWidth()
		{
			return this.columnWidth;
		}

		public EnumWidthType GetWidthType()
		{
			return this.widthType;
		}

		public string GetColumnAlign()
		{
			return columnAlign;
		}

		public void SetColumnAlign(string columnAlign)
		{
			this.columnAlign = columnAlign;
		}

		public string GetLinkTarget()
		{
			return this.linkTarget;
		}

		public void SetLinkTarget(string linkTarget)
		{
			this.linkTarget = linkTarget;
		}

		/// <summary>
		/// Sets the width and its unit together; use this when switching between relative and
		/// absolute widths.
		/// </summary>
		public void SetWidth(int columnWidth, EnumWidthType widthType)
		{
			this.columnWidth = columnWidth;
			this.widthType = widthType;
		}

		/// <summary>
		/// Keeps the current width type, so a header from the short constructor given SetWidth(30)
		/// is 30 relative.
		/// </summary>
		public void SetWidth(int columnWidth)
		{
			this.columnWidth = columnWidth;
		}
	}//public class GridHeader
}
