/*
 * Builds its client script once, in the constructor, and GetRuleScript returns that stored string.
 */
namespace Dynamsoft.ITA.UISupport
{
	using Dynamsoft.ITA.Business;
	using Dynamsoft.ITA.Framework;	


	/// <summary>
	/// Summary description for Rule_AllowedValues.
	/// </summary>
	public class Rule_AllowedValues : IRuleGenerator
	{
		public string GetRuleScript()
		{
			return m_strScript;
		}
		
		private string m_strScript;
		public Rule_AllowedValues(FieldRuleNode objFieldRuleNode, bool bFromWhen)
		{			
			string strFieldClientVariableName = WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());
            // For rule id 7 with bFromWhen true, this yields
            // "<variable>.SetAllowedValueRuleId(7,true);".
            m_strScript = string.Format("{0}.SetAllowedValueRuleId({1},{2});", strFieldClientVariableName,
					objFieldRuleNode.GetRuleId(),bFromWhen?"true":"false");
		}
	}
}
