/*
 * Presets GridHeader for three kinds of image column: an image link, a plain image and a picker.
 * Each preset passes column index -1, a null column name, no sorting, string sort data, visible,
 * an absolute width and center alignment.
 */
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// 显示的图片链接。
	/// </summary>
	public class ImageGridHeader : GridHeader
	{
		/// <summary>
		/// Delegates to the link constructor with controlIndex -1.
		/// </summary>
		public ImageGridHeader(string friendlyName, string baseUrl, string urlParameters, string imageLinkUrl, int columnWidth)
			: this(friendlyName, baseUrl, urlParameters, imageLinkUrl, columnWidth, -1)
		{  
			
		}
		public ImageGridHeader(string friendlyName, string baseUrl, string urlParameters, string imageLinkUrl, int columnWidth,int controlIndex)
			:base(-1,null, friendlyName, EnumDisplayFormat.enumImageLink, 
			EnumSortType.enumNone, 
			EnumDataType.enumString,
			false,
			true,
			baseUrl, 
			urlParameters, 
			imageLinkUrl,
			0, EnumWidthType.enumAbosolute,controlIndex,"0,1","center")
		{
			
		}

		/// <summary>
		/// 显示的图片。
		/// </summary>
		public ImageGridHeader(string friendlyName, int columnWidth)
			:base(-1,null, friendlyName, EnumDisplayFormat.enumImage, 
			EnumSortType.enumNone, 
			EnumDataType.enumString,
			false,
			true,
			null, 
			null, 
			null, 
			columnWidth, 
			EnumWidthType.enumAbosolute,1,"0,1","center")
		{
			
		}

		/// <summary>
		/// The only preset that stores a caller's pickerValue; the other presets pass "0,1".
		/// </summary>
		public ImageGridHeader(string friendlyName, int columnWidth,string pickerValue)
			:base(-1,null, friendlyName, EnumDisplayFormat.enumPicker, 
			EnumSortType.enumNone, 
			EnumDataType.enumString,
			false,
			true,
			null, 
			null, 
			null, 
			columnWidth, 
			EnumWidthType.enumAbosolute,1,pickerValue,"center")
		{
			
		}
	}
}
