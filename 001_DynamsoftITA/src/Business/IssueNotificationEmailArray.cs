/*
 * Keeps IssueNotificationEmail objects in a list-backed collection, adding them in order and
 * returning them by zero-based index cast back to their type.
 */
using System.Collections;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for IssueNotificationEmailArray.
	/// </summary>
	public class IssueNotificationEmailArray:System.Collections.CollectionBase
	{
		public void Add(IssueNotificationEmail objIssueNotificationEmail)
		{
			List.Add(objIssueNotificationEmail);
		}

		public IssueNotificationEmail Get(int index)
		{
			return (IssueNotificationEmail) List[index];
		}
	}
}
