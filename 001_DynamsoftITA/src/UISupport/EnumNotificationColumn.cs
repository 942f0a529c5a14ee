namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Slots of a notification grid row, in the order NotificationPopulate.LoadValues fills them.
	/// </summary>
	public enum EnumNotificationColumn
	{
		enumNotificationId = 0,
		enumIssueTypeId = 1,
		enumProjectOrTemplateId = 2,
		enumIsTemplate = 3,
		enumEventName = 4,
		enumNotificationReceiver = 5
	}
}
