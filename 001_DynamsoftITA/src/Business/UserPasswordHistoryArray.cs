/*
 * Holds UserPasswordHistory objects in the list inherited from CBase, with typed wrappers that
 * reject null on Add and cast stored objects back on Get.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for UserPasswordHistoryArray.
	/// </summary>
	public class UserPasswordHistoryArray : CBase
	{
		public UserPasswordHistoryArray()
		{
		}
		public void Add (UserPasswordHistory objUserPasswordHistory)
		{
			if (objUserPasswordHistory == null)
			{
				throw new ArgumentNullException("objUserPasswordHistory", "'objUserPasswordHistory' argument cannot be null.");
			}
			List.Add(objUserPasswordHistory);
		}	
		public UserPasswordHistory Get (int index)
		{
			return (UserPasswordHistory) List[index];
		}	
		public void Set (int index, UserPasswordHistory objUserPasswordHistory)
		{
			// An index outside 0 to Count-1 leaves the list unchanged and raises no error.
			if (index >= 0 && index < Count)
			{
				List[index] = objUserPasswordHistory;
			}
		}
	}			
}
