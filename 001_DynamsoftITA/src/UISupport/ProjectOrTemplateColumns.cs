namespace Dynamsoft.ITA.UISupport
{
	/// <summary>
	/// Slots of a project or template grid row (ProjectOrTemplatePopulate).
	/// </summary>
	public enum ProjectOrTemplateColumns
	{
		ProjectOrTemplateId = 0,
		IsTemplate = 1,
		ProjectId = 2,
		ProjectDescription = 3,
		IsActive = 4,
		Manage = 5,
		Delete = 6
	}
}
