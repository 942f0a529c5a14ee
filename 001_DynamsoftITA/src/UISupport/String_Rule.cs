/*
 * Turns field rule nodes into client script text. Rule_When wraps the scripts of its child rules,
 * each made by RuleFactory, in an if-block comparing the condition field's client variable with
 * the node's constant. Rule_Required emits a SetRequired call on the target field's variable. Both
 * build the script once in the constructor, and GetRuleScript returns it unchanged.
 */
using System;
using System.Text;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;

namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// ¿¿WhenRule¿¿¿¿ WhenRule¿
	/// </summary>
	public class Rule_When :  IRuleGenerator
	{
		#region Functions

		private string m_strScript="";
		/// <summary>
		/// Get client script.
		/// </summary>
		/// <returns></returns>
		public string GetRuleScript()
		{
			return m_strScript;
		}


		#endregion

		#region Constructor

		public Rule_When(FieldRuleNode objFieldRuleNode)
		{
			FieldRuleNodeArray objFieldRuleNodeArray=objFieldRuleNode.GetChildFieldRuleNodeArray();
			// A node without children yields an empty script, so no empty if-block is emitted.
			if(objFieldRuleNodeArray.Count<=0)
			{
				m_strScript="";
				return ;
			}

			StringBuilder strScript=new StringBuilder ();
			string strWhenCondition=WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetConditionFieldId());
			// The constant is encoded with Common.EncodeValueInXml here and decoded by
			// _ITA_Function_DecodeXmlString on the client before the comparison.
			string strWhenValue=Common.EncodeValueInXml(objFieldRuleNode.GetConstantValue());

			strScript.AppendFormat("if({0}.IsEqual(_ITA_Function_DecodeXmlString(\"{1}\")))",strWhenCondition,strWhenValue);
			strScript.Append("{");

			IRuleGenerator iGenerator;
			foreach(FieldRuleNode thenRuleNode in objFieldRuleNodeArray)
			{
				// Each child goes to RuleFactory with true as the second argument, and its script
				// is appended in array order inside the braces.
				iGenerator=RuleFactory.GetRuleGenerator(thenRuleNode,true);//negetive
				strScript.Append(iGenerator.GetRuleScript());
			}
			
			strScript.Append("}");

			m_strScript=strScript.ToString();
		}
		#endregion
	}// end of class

	/// <summary>
	/// ¿¿RequiredRule¿¿¿¿ RequiredRule¿
	/// </summary>
	public class Rule_Required :  IRuleGenerator
	{
		#region Functions

		private string m_strScript="";
		/// <summary>
		/// Get client script.
		/// </summary>
		/// <returns></returns>
		public string GetRuleScript()
		{
			return m_strScript;
		}


		#endregion

		#region Constructor

		public Rule_Required(FieldRuleNode objFieldRuleNode)
		{
			string strReqTargetFieldName=WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());

			// Produces a single statement: the target field's client variable name followed by
			// .SetRequired();
			m_strScript=String.Format("{0}.SetRequired();",strReqTargetFieldName);
		}
		#endregion
	}// end of class
}//end namespace
