/*
 * Produces the client script line that sets a server-side default on a target field, based on the
 * rule node's value type.
 */
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Summary description for Rule_ServerDefault.
	/// </summary>
	public class Rule_ServerDefault : IRuleGenerator
	{
		string m_strScript;

		#region Interface
		public	string GetRuleScript()
		{
			return m_strScript;
		}
		#endregion

		#region constructor and destructor
		public Rule_ServerDefault(FieldRuleNode objFieldRuleNode)
		{
			// Every generated script addresses the field through this client variable name.
			string strClientVariableName = WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());/* target field client variable name*/
			
			//set server default
			if( objFieldRuleNode.GetValueType() == 71)/*Clock*/
			{
				m_strScript = string.Format("{0}.SetServerDefault(ITA_ConstValue_ServerDefaultClock);", strClientVariableName);
			}
			else if(objFieldRuleNode.GetValueType() == 72)/*Current User*/ 
			{
				m_strScript = string.Format("{0}.SetServerDefault(ITA_ConstValue_ServerDefaultCurrentUser);", strClientVariableName);
			}
			else
			{
				// For any other value type the assertion fires and m_strScript stays null.
				AssertHelper.Assert(false, "Error setting value type of server default rule.");
			}

		}
		#endregion

	}
}
