/*
 * Keeps TransitionPermission objects in the list inherited from CBase and gives it typed Add, Get
 * and Set, with sorting by property coming from CBase.Sort.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for Array of TransitionPermission.
	/// </summary>
	public class TransitionPermissionArray:CBase
	{
		public TransitionPermissionArray():base()
		{
			;
		}

		/// <summary>
		/// Add a TransitionPermission to list.
		/// </summary>
		/// <param name="objTransitionPermission"></param>
		public void Add(TransitionPermission objTransitionPermission)
		{
			// Add refuses null with an ArgumentNullException, but Set does not check its value.
			if(objTransitionPermission==null)
			{
				throw new ArgumentNullException("objTransitionPermission","'objTransitionPermission' argument cannot be null.");
			}	

			List.Add(objTransitionPermission);
		}

        public TransitionPermission Get(int index)
		{
			// An index outside the list throws from the inner list, and the cast assumes every
			// item is a TransitionPermission.
			return (TransitionPermission)List[index];
		}
		
		public void Set(int index, TransitionPermission objTransitionPermission)
		{
			// An index outside 0 to Count-1 is ignored without error, so Set only replaces items
			// and never appends.
			if(index>=0 && index < this.Count)
			{
				List[index]=objTransitionPermission;
			}
		}	
	}
}
