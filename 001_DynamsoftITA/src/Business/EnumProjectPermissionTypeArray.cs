/*
 * Keeps EnumProjectPermissionType values in the list inherited from CBase, with typed Add, Get and
 * Set wrappers that cast stored objects back to the enum.
 */
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for EnumProjectPermissionTypeArray.
	/// </summary>
	public class EnumProjectPermissionTypeArray : CBase
	{
		public EnumProjectPermissionTypeArray()
		{
		}
		public void Add ( EnumProjectPermissionType enumProjectPermissionType)
		{
			List.Add( enumProjectPermissionType );
		}	
		public EnumProjectPermissionType Get (int index)
		{
			return (EnumProjectPermissionType) List[index];
		}	
		public void Set (int index, EnumProjectPermissionType enumProjectPermissionType)
		{
			// An index outside 0 to Count-1 is ignored, and no error is raised.
			if (index >= 0 && index < Count)
			{
				List[index] = enumProjectPermissionType;
			}
		}
	}			
}
