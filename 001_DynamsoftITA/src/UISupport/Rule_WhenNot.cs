namespace Dynamsoft.ITA.UISupport {
	
using System;
using System.Web;
using System.Text;
using Dynamsoft.ITA.Business;

/// <summary>
/// Builds the client script for a "when not equal" field rule. The child rules run only while the
/// condition field differs from the node's constant value.
/// </summary>
public class Rule_WhenNot:IRuleGenerator{

	/// <summary>
	/// 获取脚本. 将返回什么样的脚本?
	/// </summary>
	/// <returns></returns>
	public string GetRuleScript()
	{
		return m_strScript;
	}


	/// <summary>
	/// 构造
	/// </summary>
	public Rule_WhenNot(FieldRuleNode objFieldRuleNode)
	{
		FieldRuleNodeArray arrSonFieldRules = objFieldRuleNode.GetChildFieldRuleNodeArray();

		// A node with no child rules produces an empty script, not an empty if block.
		if(arrSonFieldRules.Count <= 0)
		{
			this.m_strScript = "";
			return ;
		}

		StringBuilder strbScript = new StringBuilder();

		/////////////////
		//	Exp:   if(context.Owner == "tom")
		//				operationAsMappingTo.AllowEmpty = true;
		//				function123(09, "123");
		//			else. . . // over!  
		/////////////////

		// if
		string strConditionFieldClientName = WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetConditionFieldId());
		// The constant is XML-encoded here and decoded on the client by
		// _ITA_Function_DecodeXmlString before the comparison.
		string encodedValueInXml = Dynamsoft.ITA.Framework.Common.EncodeValueInXml(objFieldRuleNode.GetConstantValue());
		strbScript.AppendFormat( "if({0}.IsNotEqual(_ITA_Function_DecodeXmlString(\"{1}\")))", strConditionFieldClientName, encodedValueInXml);
		strbScript.Append("{");

		//Generate other field's script
		foreach(FieldRuleNode f in arrSonFieldRules)
		{
			//Get the rule generator
			IRuleGenerator jsGenerator = RuleFactory.GetRuleGenerator(f, true);
			//get the rule script
			strbScript.Append(jsGenerator.GetRuleScript());
		}

		strbScript.Append("}");
		this.m_strScript = strbScript.ToString();
		return ;
	}
	private string	m_strScript;
}
}
