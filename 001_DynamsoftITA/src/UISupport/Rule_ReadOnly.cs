/*
 * Produces a one-line client script that makes a rule's target field read-only. The script is
 * built once in the constructor and GetRuleScript returns it unchanged.
 */
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.DataAccess;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for Rule_ReadOnly.
	/// </summary>
	public class Rule_ReadOnly:IRuleGenerator
	{
		private string m_strScript;

		public string GetRuleScript()
		{
			return m_strScript;
		}

		public Rule_ReadOnly(FieldRuleNode objFieldRuleNode)
		{
			string strTargetClientVariableName = WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());
			// The statement calls SetReadOnly on whatever client variable name the helper returns
			// for the target field id.
			m_strScript = string.Format("{0}.SetReadOnly();",strTargetClientVariableName);

		}
	}
}
