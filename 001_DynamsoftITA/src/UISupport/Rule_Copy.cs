/*
 * Turns one copy rule on a field into a line of client-side script that fills the target field.
 * The script depends on the rule's value type: a constant, user id or group id is XML-encoded here
 * and decoded again by the script; the other types copy another field's value, the clock or the
 * current user. The constructor builds the script once, and GetRuleScript hands it back.
 */
using System;
using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
	#region copy rule
	public class Rule_Copy:IRuleGenerator
	{
		private string m_strScript;
		public Rule_Copy(FieldRuleNode objFieldRuleNode)
		{
			string strTargetFieldName=WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());
			
			int iValueType=objFieldRuleNode.GetValueType();			
			if(iValueType==(int)EnumCopyType.enumStringValue||iValueType==(int)EnumCopyType.enumUserId||iValueType==(int)EnumCopyType.enumGroupId)
			{
				string strValue=Common.EncodeValueInXml(objFieldRuleNode.GetConstantValue());
				m_strScript=string.Format("{0}.SetValue(_ITA_Function_DecodeXmlString(\"{1}\"));",strTargetFieldName,strValue);
			}
			else if(iValueType==(int)EnumCopyType.enumFromField)			
			{
				// A from-field id of zero or less leaves m_strScript null, as does any value type
				// not handled here, so GetRuleScript then returns null.
				if(objFieldRuleNode.GetFromFieldId()>0)
				{
					string strFromFieldName=WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetFromFieldId());
					m_strScript=string.Format("{0}.SetValueFromField({1});",strTargetFieldName,strFromFieldName);
				}
			}
			else if(iValueType==(int)EnumCopyType.enumClock)
			{
				m_strScript=string.Format("{0}.SetValueFromClock();",strTargetFieldName);
			}
			else if(iValueType==(int)EnumCopyType.enumCurrentUser)
			{
				m_strScript=string.Format("{0}.SetValueFromCurrentUser();",strTargetFieldName);
			}
		}
		public String GetRuleScript()		
		{
			return m_strScript;
		}
	}
	#endregion
}
