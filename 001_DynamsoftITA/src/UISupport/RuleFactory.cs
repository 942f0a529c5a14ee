/*
 * Chooses a rule generator class from a field rule node's rule type through a chain of
 * comparisons, one class per type. Only the allowed-values rule also receives bFromWhen.
 */
namespace Dynamsoft.ITA.UISupport
{
	using Dynamsoft.ITA.Business;
	using Dynamsoft.ITA.Framework;


	public class RuleFactory
	{
		/// <summary>
		/// Private, so the class is used only through its static method.
		/// </summary>
		private RuleFactory()
		{
		}

        public static IRuleGenerator GetRuleGenerator(FieldRuleNode objFieldRuleNode,bool bFromWhen)
		{
			EnumFieldRuleType iRuleType = objFieldRuleNode.GetRuleType();

			if (iRuleType == EnumFieldRuleType.enumRequired)
			{
				return new Rule_Required(objFieldRuleNode); 
			}
			else if (iRuleType == EnumFieldRuleType.enumEmpty)
			{
				return new Rule_Empty(objFieldRuleNode); 
			}
			else if (iRuleType == EnumFieldRuleType.enumReadOnly)
			{
				return new Rule_ReadOnly(objFieldRuleNode); 
			}
			else if (iRuleType == EnumFieldRuleType.enumAllowValues)
			{
                return new Rule_AllowedValues(objFieldRuleNode, bFromWhen); 
			}
			else if (iRuleType == EnumFieldRuleType.enumDefault)
			{
				return new Rule_Default(objFieldRuleNode); 
			}
            else if (iRuleType == EnumFieldRuleType.enumCopy)
            {
                return new Rule_Copy(objFieldRuleNode); 
            }
            else if (iRuleType == EnumFieldRuleType.enumServerDefault)
            {
                return new Rule_ServerDefault(objFieldRuleNode); 
            }
            else if (iRuleType == EnumFieldRuleType.enumWhen)
            {
                return new Rule_When(objFieldRuleNode); 
            }
            else if (iRuleType == EnumFieldRuleType.enumWhenNot)
            {
                return new Rule_WhenNot(objFieldRuleNode); 
            }

			// Reached for any type not matched above. After the assertion call the method returns
			// null, so callers get null if the assertion does not stop execution.
			AssertHelper.Assert(false, "Error getting rule type.");
			return null;
		}
	}
}
