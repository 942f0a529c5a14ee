/*
 * Typed list of FieldInTransition items stored in the List inherited from CBase; Add refuses null.
 */
using System;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	public class FieldInTransitionArray : CBase
	{
		public FieldInTransitionArray()
		{
		}
		
		public void Add(FieldInTransition objFieldInTransition)
		{
			if (objFieldInTransition == null)
			{
				throw new ArgumentNullException("objFieldInTransition",
					"'objFieldInTransition' argument cannot be null.");
			}

			List.Add(objFieldInTransition);
		}
		
		public FieldInTransition Get(int index)
		{
			return (FieldInTransition)List[index];
		}
		
		public void Set(int index, FieldInTransition objFieldInTransition)
		{
			// An index outside 0..Count-1 is ignored without error; Set never appends, and it
			// accepts null.
			if ((index >= 0) && (index < Count))
			{
				List[index] = objFieldInTransition;
			}
		}
	}
}
