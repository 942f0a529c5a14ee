namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// ImageTextLinkGridHeader is used to display data in special format defined by GridHeader.
	/// </summary>
	public class ImageTextLinkGridHeader : GridHeader
	{
		/// <summary>
		/// The columnAbosoluteWidth argument is ignored, and width is always 0 absolute. It reads
		/// data from columnIndex, unlike the image-only headers.
		/// </summary>
		public ImageTextLinkGridHeader(int columnIndex, string friendlyName, string baseUrl, string urlParameters, string imageLinkUrl, int columnAbosoluteWidth, int controlIndex):
			base (columnIndex, friendlyName, friendlyName, EnumDisplayFormat.enumImageAndTextLink, EnumSortType.enumNone, EnumDataType.enumString, false, true, baseUrl, urlParameters, imageLinkUrl, 0, EnumWidthType.enumAbosolute, controlIndex, "0,1", "center")
		{
		}
	}
}
