using System;
using System.Collections.Generic;

using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Array of FieldRuleNode objects
	/// </summary>
	public class FieldRuleNodeArray : System.Collections.CollectionBase
	{
		/// <summary>
		/// Add a field rule node
		/// </summary>
		/// <param name="objFieldRuleNode">Field rule node</param>
		public void Add(FieldRuleNode objFieldRuleNode)
		{
			List.Add(objFieldRuleNode);
		}

		/// <summary>
		/// Gets a field rule node
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public FieldRuleNode Get(int index)
		{
			return (FieldRuleNode)List[index];
		}	
			
		/// <summary>
		/// Gets index of a field rule according to its RuleType
		/// </summary>
		/// <param name="enumRuleType">Field rule type</param>
		/// <returns>
		/// If exists, return index; If not, return -1
		/// </returns>
		public int IndexOf(EnumFieldRuleType enumRuleType)
		{
			// Starts at -1 and increments before the test, so the first element matches at index
			// 0. Returns the first match only; later nodes with the same rule type are not found.
			int iIndex = -1;

			foreach(FieldRuleNode objFieldRuleNode in List)
			{
				iIndex ++;

				if (objFieldRuleNode.GetRuleType() == enumRuleType)
					return iIndex;
			}

			return -1;
		}	
	}
}
