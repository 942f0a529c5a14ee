namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumEventType.
	/// </summary>
	public enum EnumEventType
	{
		/// <summary>
		/// Numbered from 1; enumCustomEvent is 1.
		/// </summary>
		enumCustomEvent = 1,
		enumIssueCreated = 2,
		enumIssueChanged = 3,
		enumIssueStateChanged = 4,
		enumIssueCommented = 5	
	}
}
