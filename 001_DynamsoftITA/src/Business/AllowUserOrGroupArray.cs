/*
 * A typed list of AllowUserOrGroup items stored in the List inherited from CBase; Add rejects
 * null, Get casts the stored entry back to AllowUserOrGroup, and Set replaces an existing entry.
 */
namespace Dynamsoft.ITA.Business
{
	using System;
	using Dynamsoft.ITA.Framework;

	/// <summary>
	/// A list of AllowUserOrGroup items.
	/// </summary>
	public class AllowUserOrGroupArray : CBase
	{
		public AllowUserOrGroupArray()
		{
		}

		public void Add(AllowUserOrGroup objAllowUserOrGroup)
		{
			if(objAllowUserOrGroup==null)
				throw new ArgumentNullException("objAllowUserOrGroup", "'objAllowUserOrGroup' argument cannot be null.");
			List.Add(objAllowUserOrGroup);
		}

		public AllowUserOrGroup Get(int index)
		{
			return (AllowUserOrGroup)List[index];
		}

		public void Set(int index, AllowUserOrGroup objAllowUserOrGroup)
		{
			// An index outside 0 to Count-1 is ignored without error, so Set never grows the list;
			// null is accepted here even though Add rejects it.
			if(index>=0&&index<Count)
				List[index]=objAllowUserOrGroup;
		}
	}
}
