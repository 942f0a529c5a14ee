using System;
using System.Collections.Generic;
using System.Web;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Summary description for GlobalPermissionArray.
	/// </summary>
	public class GlobalPermissionArray : CBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GlobalPermissionArray()
		{}
		/// <summary>
		/// add globalPermission object
		/// </summary>
		/// <param name="objGlobalPermission">globalPermission object</param>
		public void Add(GlobalPermission objGlobalPermission)
		{
			// Add rejects null, so entries added through Add are never null.
			if (objGlobalPermission == null)
			{
				throw new ArgumentNullException("objGlobalPermission", "'objGlobalPermission' argument cannot be null.");
			}

			List.Add(objGlobalPermission);
		}

        /// <summary>
        /// Get the globalPermission by index
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>GlobalPermission object</returns>
        public GlobalPermission Get(int index)
        {
            // An out-of-range index throws from the underlying list.
            return (GlobalPermission)List[index];
        }

		/// <summary>
		/// set an globalPermission
		/// </summary>
		/// <param name="index">index</param>
		/// <param name="objGlobalPermission">globalPermission object</param>
		public void Set(int index, GlobalPermission objGlobalPermission)
		{
			// An out-of-range index is ignored without any error. Unlike Add, Set stores null if
			// null is passed.
			if (index >= 0 && index < Count)
				List[index] = objGlobalPermission;
		}
	}
}
