namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Summary description for EnumGlobalPermissionType.
	/// </summary>
	public enum EnumGlobalPermissionType
	{
		/// <summary>
		/// Project Management
		/// </summary>
		enumProjectsManagement = 1,

		/// <summary>
		/// User/Group Management.
		/// </summary>
		enumUsersGroupsManagement = 2,

		/// <summary>
		/// fields management
		/// </summary>
		enumFieldsManagement = 4,

		/// <summary>
		/// project templating management
		/// </summary>
		enumProjectTemplatesManagement = 8,

		/// <summary>
		/// global permission management
		/// </summary>
		enumGlobalPermissionManagement = 16,

		/// <summary>
		/// system setting management
		/// </summary>
		enumSystemSettingManagement = 32,
		/// <summary>
		/// team queries management
		/// </summary>
		enumTeamQueriesManagement = 64
	}
}
