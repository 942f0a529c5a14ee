/*
 * Lists the ways a field value can be shown or entered, from plain text and links to images, check
 * boxes, pickers, radios and lists.
 */
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumDisplayFormat.
	/// </summary>
	public enum EnumDisplayFormat
	{
		enumPlainText = 1,

		enumHyperLink = 2,

		enumImage = 3,

		enumImageAndPlainText = 4,

		enumImageLink = 5,

		enumMultiLinePlainText = 6,

		enumCheckBox = 7,

		enumPicker = 8,

		enumMultiLineLinkText = 9,
		
		enumRadio = 10,

		enumDropDownList = 11,

		enumOrder = 12,

        enumHttp = 13,

        enumTextBox = 14,

        enumImageAndTextLink = 15
	}
}
