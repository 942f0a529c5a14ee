namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumFieldsConfigurationFromType.
	/// </summary>
	public enum EnumFieldsConfigurationFromType
	{
		/// <summary>
		/// Tells which level a fields configuration belongs to.
		/// </summary>
		enumIssueType = 1,
		enumWorkflowState = 2,
		enumWorkflowTransition = 3
	}
}
