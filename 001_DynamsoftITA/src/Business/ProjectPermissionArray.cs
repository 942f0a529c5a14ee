using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for Array of ProjectPermission.
	/// </summary>
	public class ProjectPermissionArray:CBase
	{
		public ProjectPermissionArray():base()
		{
			;
		}

		/// <summary>
		/// Add a ProjectPermission to list.
		/// </summary>
		/// <param name="objProjectPermission"></param>
		public void Add(ProjectPermission objProjectPermission)
		{
			// Add rejects null, but Set does not check for it.
			if(objProjectPermission==null)
			{
				throw new ArgumentNullException("objProjectPermission","'objProjectPermission' argument cannot be null.");
			}	

			List.Add(objProjectPermission);
		}

        public ProjectPermission Get(int index)
		{
			// Throws on an index that is out of range.
			return (ProjectPermission)List[index];
		}
		
		public void Set(int index, ProjectPermission objProjectPermission)
		{
			// An index that is out of range is ignored and nothing is stored.
			if(index>=0 && index < this.Count)
			{
				List[index]=objProjectPermission;
			}
		}	
	}
}
