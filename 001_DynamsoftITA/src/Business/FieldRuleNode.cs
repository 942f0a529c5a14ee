namespace Dynamsoft.ITA.Business
{
	/// <summary>
	/// Tree node for one field configuration rule. Child rules are gathered in an array that the
	/// caller fills with AddChildFieldRuleNode.
	/// </summary>
	public class FieldRuleNode 
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="iRuleId">The id of the configuration rule that this
		/// FieldRuleNode belongs to.</param>
		/// <param name="iValueType">The type of target field.</param>
		/// <param name="iFromFieldId">The id of a field that is used as the possible values
		/// of the target field.</param>
		/// <param name="iConditionFieldId">The id of a field whose current value is used 
		/// to query the value of the current rule.</param>
		/// <param name="iTargetFieldId">The id of a target field.</param>

		public FieldRuleNode(int iRuleId, Dynamsoft.ITA.Framework.EnumFieldRuleType enumRuleType, int iValueType, int iFieldConfigurationId, int iFromFieldId, int iConstantUserOrGroupId, string strConstantValue, int iParentRuleId, int iConditionFieldId, bool isExpand, bool isShowGroup, int iTargetFieldId, Dynamsoft.ITA.Framework.EnumFieldsConfigurationFromType enumTargetFieldNodeFrom)
		{
			// The child array is created before any other field, so GetChildFieldRuleNodeArray
			// never returns null, even for a leaf rule.
			m_childFieldRuleNodeArray = new FieldRuleNodeArray();

			m_iRuleId = iRuleId;
			m_enumRuleType = enumRuleType;
			m_iValueType = iValueType;
			m_iFieldConfigurationId = iFieldConfigurationId;
			m_iFromFieldId = iFromFieldId;
			// This value is stored but has no getter, so no caller outside this class can read it.
			m_iConstantUserOrGroupId = iConstantUserOrGroupId;
			m_strConstantValue = strConstantValue;
			m_iParentRuleId = iParentRuleId;
			m_iConditionFieldId = iConditionFieldId;
			m_isExpand = isExpand;
			m_isShowGroup = isShowGroup;
			m_iTargetFieldId = iTargetFieldId;
			m_enumTargetFieldNodeFrom = enumTargetFieldNodeFrom;
		}

	    /// <summary>
	    /// Get the rule type.
	    /// </summary>
	    public Dynamsoft.ITA.Framework.EnumFieldRuleType GetRuleType()
	    {
	        return m_enumRuleType;
	    }

	    /// <summary>
		/// Get the identifier of the configuration rule.
		/// </summary>
		public int GetRuleId()
		{
			return m_iRuleId;
		}

		/// <summary>
		/// Get the type of target field.
		/// </summary>
		public int GetValueType()
		{
			return m_iValueType;
		}

		/// <summary>
		/// Get the id of the field configuration.
		/// </summary>
		public int GetFieldConfigurationId()
		{
			return m_iFieldConfigurationId;
		}

		/// <summary>
		/// Get the id of a field that is used as the possible values of a target field.
		/// </summary>
		public int GetFromFieldId()
		{
			return m_iFromFieldId;
		}

		/// <summary>
		/// Get the auto selected value of a target field.
		/// </summary>
		public string GetConstantValue()
		{
			return m_strConstantValue;
		}

		/// <summary>
		/// Get the id of the fields configuration rule.
		/// </summary>
		public int GetParentRuleId()
		{
			// Returns the parent rule's id as it was stored. This class does not check it against
			// any other node's rule id.
			return m_iParentRuleId;
		}

		/// <summary>
		/// Get the id of the field that is used to query the value of the rule.
		/// </summary>
		public int GetConditionFieldId()
		{
			return m_iConditionFieldId;
		}

		/// <summary>
		/// Check if the rule type of the rule has been expanded.
		/// </summary>
		public bool GetIsExpand()
		{
			return m_isExpand;
		}

		/// <summary>
		/// Check if the user group is shown.
		/// </summary>
		public bool GetIsShowGroup()
		{
			return m_isShowGroup;
		}

		/// <summary>
		/// Get the id of the target field.
		/// </summary>
		public int GetTargetFieldId()
		{
			return m_iTargetFieldId;
		}

		/// <summary>
		/// Get the type of the target field.
		/// </summary>
		public Dynamsoft.ITA.Framework.EnumFieldsConfigurationFromType GeteTargetFieldNodeFrom()
		{
			return m_enumTargetFieldNodeFrom;
		}

		/// <summary>
		/// Children are appended in call order, with no check for duplicates or for a node's parent
		/// rule id matching this rule.
		/// </summary>
		public void AddChildFieldRuleNode(FieldRuleNode objFieldRuleNode)
		{
			m_childFieldRuleNodeArray.Add(objFieldRuleNode);
		}

		/// <summary>
		/// The returned array is this node's own collection, so any change a caller makes to it
		/// changes this node's children.
		/// </summary>
		public FieldRuleNodeArray GetChildFieldRuleNodeArray()
		{
			return m_childFieldRuleNodeArray;
		}

		private Dynamsoft.ITA.Framework.EnumFieldRuleType m_enumRuleType;
		private int m_iRuleId;
		private int m_iValueType;
		private int m_iFieldConfigurationId;
		private int m_iFromFieldId;
		private int m_iConstantUserOrGroupId;
		private string m_strConstantValue;
		private int m_iParentRuleId;
		private int m_iConditionFieldId;
		private bool m_isExpand;
		private bool m_isShowGroup;
		private int m_iTargetFieldId;
		private Dynamsoft.ITA.Framework.EnumFieldsConfigurationFromType m_enumTargetFieldNodeFrom;

		FieldRuleNodeArray m_childFieldRuleNodeArray;
	}
}
