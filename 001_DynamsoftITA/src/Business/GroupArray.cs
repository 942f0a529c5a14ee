/*
 * Holds Group objects in the list inherited from CBase and rejects nulls on Add. It converts to
 * and from an ArrayList so that callers working with untyped lists can exchange contents.
 */
using System;
using System.Collections;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for GroupArray.
	/// </summary>
	public class GroupArray : CBase
	{
		public GroupArray()
		{
		}
		public void Add (Group objGroup)
		{
			if (objGroup == null)
			{
				throw new ArgumentNullException("objGroup", "'objGroup' argument cannot be null.");
			}
			List.Add(objGroup);
		}	
		public Group Get (int index)
		{
			return (Group) List[index];
		}	
		public void Set (int index, Group objGroup)
		{
			if (index >= 0 && index < Count)
			{
				List[index] = objGroup;
			}
		}


		public ArrayList ToArrayList()
		{
			ArrayList aryGroups = new ArrayList();
			foreach( Group objGroup in this)
			{
				aryGroups.Add( objGroup );
			}
			return aryGroups;
		}

		public void CopyFormArrayList( ArrayList aryGroups )
		{
			// Clearing first makes this a replace, not an append. Each element is cast to Group
			// and passed through Add, so a non-Group or null element throws and leaves only the
			// earlier elements in the list.
			List.Clear();
			foreach( Object obj in aryGroups )
			{
				Add( (Group)obj );
			}
		}

	}			
}
