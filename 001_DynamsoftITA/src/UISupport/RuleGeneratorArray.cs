/*
 * Wraps CollectionBase's list as a list of IRuleGenerator: Add appends, and the indexer casts each
 * item on read.
 */
namespace Dynamsoft.ITA.UISupport
{
	using System.Collections;

	public class RuleGeneratorArray : System.Collections.CollectionBase
	{
		public void Add(IRuleGenerator ruleGenerator)
		{
			List.Add(ruleGenerator);
		}

		public IRuleGenerator this[int index]
		{
			get
			{
				return (IRuleGenerator)(List[index]);
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
