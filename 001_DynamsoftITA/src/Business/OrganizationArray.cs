/*
 * Keeps Organization objects in the List inherited from CBase: Add refuses null, Get casts the
 * stored item back to Organization, and Set replaces an entry only when the index is from 0 to
 * Count - 1, otherwise doing nothing.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for OrganizationArray.
	/// </summary>
	[Serializable]
	public class OrganizationArray : CBase
	{
		public OrganizationArray()
		{
		}

		public void Add(Organization objOrganization)
		{
			if (null == objOrganization)
			{
				throw new System.ArgumentException("Organization", "'Organization' can't be null");
			}
			List.Add(objOrganization);
		}

		public Organization Get(int index)
		{
			return (Organization) List[index];
		}

		public void Set(int index, Organization objOrganization)
		{
			if ((index >= 0) && (index < Count))
			{
				List[index] = objOrganization;
			}
		}
	}
}
