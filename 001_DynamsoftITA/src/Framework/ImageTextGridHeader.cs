namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// ImageTextGridHeader is used to display an image together with plain text.
	/// </summary>
	public class ImageTextGridHeader : GridHeader
	{
		/// <summary>
		/// The base URL and parameters are empty strings, not null. The width argument is ignored,
		/// as in the link variant.
		/// </summary>
		public ImageTextGridHeader(int columnIndex, string friendlyName, string imageLinkUrl, int columnAbosoluteWidth, int controlIndex):
			base (columnIndex, friendlyName, friendlyName, EnumDisplayFormat.enumImageAndPlainText, EnumSortType.enumNone, EnumDataType.enumString, false, true, "", "", imageLinkUrl, 0, EnumWidthType.enumAbosolute, controlIndex, "0,1", "center")
		{
		}
	}
}
