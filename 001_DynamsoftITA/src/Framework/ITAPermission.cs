/*
 * Maps project-level and global permission enum values to fixed display names and to one-sentence
 * descriptions, for use as labels in the interface. Each of the four static methods is a
 * self-contained switch with no shared state. The name method and the description method for the
 * same enum cover the same members, so a new permission value needs a case added to both.
 */
namespace Dynamsoft.ITA.Framework
{	
	/// <summary>
	/// Holds only static lookups; the public constructor sets nothing.
	/// </summary>
	public class ITAPermission
	{
		public ITAPermission()
		{
			
		}

		/// <summary>
		/// Get project permission string from enumeration
		/// </summary>
		/// <param name="enumProjectPermission"></param>
		/// <returns>projcet permission string</returns>
		public static string GetProjectPermission(EnumProjectPermissionType enumProjectPermission)
		{
			// Stays null unless a case matches. The default branch reports the unknown value
			// through AssertHelper.Assert, and if that call returns, the caller receives null.
			string strProjectPermission = null;
			switch (enumProjectPermission)
			{
				case EnumProjectPermissionType.enumManageProject:
					strProjectPermission = "Manage Project";
					break;
				case EnumProjectPermissionType.enumEditIssues:
					strProjectPermission = "Edit Issues";
					break;
				case EnumProjectPermissionType.enumViewIssues:
					strProjectPermission = "View Issues";
					break;
				case EnumProjectPermissionType.enumDeleteIssues:
					strProjectPermission = "Delete Issues";
					break;
				case EnumProjectPermissionType.enumManageTeamQueries:
				    // The enum member is named for team queries, but the label returned is "Manage
				    // Public Queries".
				    strProjectPermission = "Manage Public Queries";
				    break;
				default:
					// The message embeds the enum's ToString(), so a cast of an undefined value
					// such as 99 appears as "...permission :99".
					AssertHelper.Assert(false, "Project Permission does not contain the permission :"
						+ enumProjectPermission.ToString());
					break;
			}
			return strProjectPermission;
		}
		/// <summary>
		/// Get project permission description from enumeration
		/// </summary>
		/// <param name="enumProjectPermission"></param>
		/// <returns>projcet permission description</returns>
		public static string GetProjectPermissionDescription(EnumProjectPermissionType enumProjectPermission)
		{
			// Has the same case set as GetProjectPermission; keep the two switches in step so
			// every permission that has a name also has a description.
			string strProjectPermission = null;
			switch (enumProjectPermission)
			{
				case EnumProjectPermissionType.enumManageProject:
					strProjectPermission = "Ability to manage project.";
					break;
				case EnumProjectPermissionType.enumEditIssues:
					strProjectPermission = "Ability to create, view and edit issues.";
					break;
					
				case EnumProjectPermissionType.enumViewIssues:
					strProjectPermission = "Ability to view issues.";
					break;
				case EnumProjectPermissionType.enumDeleteIssues:
					strProjectPermission = "Ability to delete issues.";
					break;
                case EnumProjectPermissionType.enumManageTeamQueries:
                    strProjectPermission = "Ability to create, edit and delete Public Queries.";
                    break;
				default:
					AssertHelper.Assert(false, "Project Permission does not contain the permission :"
						+ enumProjectPermission.ToString());
					break;
			}
			return strProjectPermission;
		}



		/// <summary>
		/// Get global permission string from enumeration.
		/// </summary>
		/// <param name="enumGlobalPermission"></param>
		/// <returns>global permission string</returns>
		public static string GetGlobalPermission(EnumGlobalPermissionType enumGlobalPermission)
		{
			// Null until a case matches; an unmatched value reaches the default branch and, if
			// AssertHelper.Assert returns, null is returned.
			string strGlobalPermission = null;
			switch (enumGlobalPermission)
			{
				case EnumGlobalPermissionType.enumProjectsManagement:
					strGlobalPermission = "Projects Management";
					break;

				case EnumGlobalPermissionType.enumUsersGroupsManagement:
					strGlobalPermission = "Users and Groups Management";
					break;
					
				case EnumGlobalPermissionType.enumFieldsManagement:
					strGlobalPermission = "Fields Management";
					break;

				case EnumGlobalPermissionType.enumProjectTemplatesManagement:
					strGlobalPermission = "Project Templates Management";
					break;
					
				case EnumGlobalPermissionType.enumGlobalPermissionManagement:
					strGlobalPermission = "Global Permissions Management";
					break;

				case EnumGlobalPermissionType.enumSystemSettingManagement:
					strGlobalPermission = "System Settings Management";
					break;
					
                case EnumGlobalPermissionType.enumTeamQueriesManagement:
                    // Labelled "Public Queries Management" to match the project-level Public
                    // Queries wording, although the member is named TeamQueries.
                    strGlobalPermission = "Public Queries Management";
                    break;

				default:
					AssertHelper.Assert(false, "Global Permission does not contain the permission :"
						+ enumGlobalPermission.ToString());
					break;
			}
			return strGlobalPermission;
		}

		/// <summary>
		/// Get global permission description from enumeration.
		/// </summary>
		/// <param name="enumGlobalPermission"></param>
		/// <returns></returns>
		public static string GetGlobalPermissionDescription(EnumGlobalPermissionType enumGlobalPermission)
		{
			// The descriptions follow the names in GetGlobalPermission case for case. The projects
			// text ends with a trailing space, which is returned as is.
			string strGlobalPermission = null;
			switch (enumGlobalPermission)
			{
				case EnumGlobalPermissionType.enumProjectsManagement:
					strGlobalPermission = "Ability to add and delete projects. ";
					break;

				case EnumGlobalPermissionType.enumUsersGroupsManagement:
					strGlobalPermission = "Ability to add, edit and delete users and groups as well as to change the passwords of users.";
						
					break;
					
				case EnumGlobalPermissionType.enumFieldsManagement:
					strGlobalPermission = "Ability to add, edit and delete fields.";
					break;

				case EnumGlobalPermissionType.enumProjectTemplatesManagement:
					strGlobalPermission = "Ability to add, manage and delete project templates.";
						
					break;

				case EnumGlobalPermissionType.enumGlobalPermissionManagement:
					strGlobalPermission = "Ability to assign global permissions to users and groups.";

					break;

				case EnumGlobalPermissionType.enumSystemSettingManagement:
					
					// A single global permission covers System Options, Email Server and Licenses
					// together.
					strGlobalPermission = "Ability to manage System Options, Email Server and Licenses.";
					break;
					
                case EnumGlobalPermissionType.enumTeamQueriesManagement:
                    strGlobalPermission = "Ability to create, edit and delete Public Queries in Queries.";
                    break;

				default:
					// Reports in the same way as the other defaults, with the enum's ToString() in
					// the message.
					AssertHelper.Assert(false, "Global Permission does not contain the permission :"
						+ enumGlobalPermission.ToString());
					break;
			}
			return strGlobalPermission;
		}
	}
}
