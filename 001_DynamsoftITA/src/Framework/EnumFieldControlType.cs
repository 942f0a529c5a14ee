/*
 * Picks the control used for a field: default, generic field, or a date, HTML, links, attachments,
 * work-log, comment or history control.
 */
namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumFieldControlType.
	/// </summary>
	public enum EnumFieldControlType
	{
		enumDefault = 0,
		enumFieldControl = 1,
		enumDateTimeControl = 2,
		enumHtmlFieldControl = 3,
		enumLinksControl = 4,
		enumAttachmentsControl = 5,
		enumWorkLogControl = 6,
		enumCommentControl = 7,
		enumHistoryControl = 8
	}
}
