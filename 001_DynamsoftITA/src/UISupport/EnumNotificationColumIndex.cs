namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Slots of a notification receiver grid row (NotificationReceiverPopulate); they match the
	/// column indexes of its grid headers.
	/// </summary>
	public enum EnumNotificationColumIndex
	{
		enumNotificatinReceiverId = 0,
		enumNotificationId = 1,
		enumIssueTypeId = 2,
		enumProjectOrTemplateId = 3,
		enumIsTemplate = 4,
		enumNotificationReceiver = 5,
		enumEmailAddress = 6,
		enumAction = 7
	}
}
