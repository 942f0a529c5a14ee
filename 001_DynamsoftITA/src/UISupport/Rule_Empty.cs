using Dynamsoft.ITA.Business;


namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
    /// Summary description for Rule_Empty.
	/// </summary>
    public class Rule_Empty : IRuleGenerator
	{
        #region Implementation of  IRuleGenerator
        private string m_strScript;
        /// <summary>
        /// Return the Rule Script (Javascript)
        /// It includes the opening statement "<script type="text/javascript"> and close statement "</script>"
        /// </summary>
        /// <returns>The Script</returns>
        public string GetRuleScript()
        {
            return m_strScript;
        }
        #endregion


        #region Constructor
        public Rule_Empty(FieldRuleNode objFieldRuleNode)
		{
            string strFieldClientVariableName = WebClientDefine.GetFieldClientVariableName(objFieldRuleNode.GetTargetFieldId());
            // For a target field whose client variable is X, the stored script is just
            // "X.SetEmpty();", built once here.
            m_strScript = string.Format(
                    "{0}.SetEmpty();",
                    strFieldClientVariableName
                    );
		}
        #endregion
    }
}
