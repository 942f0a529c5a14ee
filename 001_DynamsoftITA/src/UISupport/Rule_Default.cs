using Dynamsoft.ITA.Framework;
using Dynamsoft.ITA.Business;

namespace Dynamsoft.ITA.UISupport
{
    /// <summary>
    /// Builds one line of client script that sets the default value of a target field. The script
    /// is held for GetRuleScript.
    /// </summary>
    public class Rule_Default : IRuleGenerator
    {
        private string m_strScript;

        #region Public Methods
        /// <summary>
        /// Returns null when the value type matches none of the branches in the constructor.
        /// </summary>
        public string GetRuleScript()
        {
            return m_strScript;
        }

        #endregion
        public Rule_Default(FieldRuleNode objFieldRuleNode)
        {
            string strTargetClientVarName = WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());
            int iValueType = objFieldRuleNode.GetValueType();
            if (iValueType == (int) EnumDefaultType.enumStringValue ||
                iValueType == (int) EnumDefaultType.enumUserId ||
                iValueType == (int) EnumDefaultType.enumGroupId)
            {
                //We should encode the string, because the javascript decoding algorithm is a normal SAX parser which does not care about entity definitions.
                //On difference is that encoding will be done in server side, while decoding will be done in client side.
                string strEncodedConstantValue = Common.EncodeValueInXml(objFieldRuleNode.GetConstantValue());
                // All three fixed-value types emit the same script. Those variants differ in ways
                // that this builder does not act on.
                m_strScript = string.Format(@"{0}.SetDefaultValue(_ITA_Function_DecodeXmlString(""{1}""));", strTargetClientVarName, strEncodedConstantValue);
            }
            else if (iValueType == (int)EnumDefaultType.enumClock)
            {
                  // Clock and current-user defaults are resolved in the browser, so no value is
                  // embedded in the script.
                  m_strScript=string.Format(@"{0}.SetDefaultValueFromClock();",strTargetClientVarName);
            }
            else if (iValueType == (int)EnumDefaultType.enumCurrentUser)
            {
                m_strScript=string.Format(@"{0}.SetDefaultValueFromCurrentUser();",strTargetClientVarName);
            }
          
        }
    }
}
