/*
 * Typed list of MyFavorite objects kept in CBase's List; Add rejects null and Get casts the stored
 * item.
 */
using System;
using Dynamsoft.ITA.Framework ;

namespace Dynamsoft.ITA.Business
{
	public class MyFavoritesArray : CBase
	{
		public MyFavoritesArray()
		{
		}

		public void Add(MyFavorite objMyFavorite)
		{
			if (objMyFavorite == null)
			{
				throw new ArgumentNullException("objMyFavorite", "'objMyFavorite' argument cannot be null.");
			}
			List.Add(objMyFavorite);
		}

		public MyFavorite Get(int index)
		{
			return (MyFavorite)(List[index]);
		}

		public void Set(int index, MyFavorite objMyFavorite)
		{
			// An out-of-range index is ignored without error, and unlike Add, null is accepted.
			if ((index >= 0) && (index < Count))
			{
				List[index] = objMyFavorite;
			}
		}
	}

}
