using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// A typed list of NotificationReceiver objects. Add rejects null, while Set accepts a null
	/// value.
	/// </summary>
	public class NotificationReceiverArray : CBase
	{
		/// <summary>
		/// Constructor Method of NotificationReceiverArray
		/// </summary>
		public NotificationReceiverArray()
		{
		}

		/// <summary>
		/// Add a NotificationReceiver
		/// </summary>
		/// <param name="objNotificationReceiver">The NotificationReceiver Object</param>
		public void Add (NotificationReceiver objNotificationReceiver)
		{ 			
			if (objNotificationReceiver == null)
			{
				throw new ArgumentNullException("objNotificationReceiver", "'objNotificationReceiver' argument cannot be null.");
			}
			List.Add(objNotificationReceiver);
		}
		/// <summary>
		/// Get a NotificationReceiver
		/// </summary>
		/// <param name="index">the specify index</param>
		public NotificationReceiver Get(int index)
		{		
			return (NotificationReceiver)(this.List[index]);
		}
		/// <summary>
		/// Set a NotificationReceiver
		/// </summary>
		/// <param name="index">the specify index</param>
		/// <param name="objNotificationReceiver">The NotificationReceiver Object</param>
		public void Set(int index, NotificationReceiver objNotificationReceiver)
		{		
			// Set does nothing for an index outside 0 to Count-1, so it can replace items but
			// never append one.
			if (index >= 0 && index < this.Count)
			{
				this.List[index] = objNotificationReceiver;
			}
		}
	}
}
