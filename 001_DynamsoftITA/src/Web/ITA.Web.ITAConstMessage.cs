/*
 * Constant message prefixes grouped by the area they report on, from users and groups through
 * projects, workflow, notifications and queries to issues and watches. Each prefix ends with ": ",
 * with a bare space, or with an opening double quote. That ending decides what should follow it: a
 * detail, a name, or a name plus the closing quote. Several constants share identical text, so the
 * text alone does not show which operation failed.
 */
namespace Dynamsoft.ITA.Web
{
	/// <summary>
	/// This file defines some const strings that used as error message prefix.
	/// 
	/// </summary>
	public class ITAConstMessage
	{
		/// <summary>
		/// The same "Error: " text is reused below for system options, SMTP server, password policy
		/// and the field configuration and when/whennot management prefixes.
		/// </summary>
		public const string Information_Error = "Error: ";

		//User
		public const string ADDUSER_ERROR = "Error adding user: ";
		/// <summary>
		/// These end in a space rather than a colon, so the user's name or label is expected right
		/// after the prefix.
		/// </summary>
		public const string DELETEUSER_ERROR = "Error deleting user ";
		public const string RECOVERUSER_ERROR = "Error recovering user ";
		public const string EDITUSER_ERROR = "Error editing user ";
		/// <summary>
		/// Ends with an opening double quote, so the appended text must carry the group name and
		/// the closing quote; the same holds for the next constant.
		/// </summary>
		public const string ADDUSERTOGROUP_ERROR = "Error adding user to group \"";
		public const string REMOVEUSERFROMGROUP_ERROR = "Error removing user from group \"";
		public const string EDITUSERPASSWORD_ERROR = "Error editing password of user ";
		public const string EDITUSERPROFILE_ERROR = "Error editing user profile: ";
		public const string CHANGEPASSWORD_ERROR = "Error changing password: ";


		//Group
		public const string ADDGROUP_ERROR = "Error adding group: ";
		/// <summary>
		/// Like the user-to-group prefixes, these two leave a double quote open for the member's
		/// name.
		/// </summary>
		public const string ADDGROUPMEMBER_ERROR = "Error adding group member \"";
		public const string REMOVEGROUPMEMBER_ERROR = "Error removing group member \"";
		public const string DELETEGROUP_ERROR = "Error deleting group ";
		public const string EDITGROUP_ERROR = "Error editing group ";

		
		//Field
		public const string ADDFIELD_ERROR = "Error adding field: ";
		public const string DELETEFIELD_ERROR = "Error deleting field ";
		public const string EDITFIELD_ERROR = "Error editing field ";

        //Form Design
		public const string ADDFIELDTOFORM_ERROR = "Error adding field ";
		/// <summary>
		/// Same text as DELETEFIELD_ERROR and DELETEFieldConfiguration_ERROR, so messages built
		/// from these read alike.
		/// </summary>
		public const string DELETEFIELDFROMFORM_ERROR = "Error deleting field ";
		public const string CHANGEFIELDHEIGHT_ERROR = "Error changing field height: ";
		public const string SAVETAB_ERROR = "Error saving tab: ";
		public const string INITIALIZEFORM_ERROR = "Error initializing form: ";

		//Server
		public const string EDITSYSTEMOPTIONS_ERROR = "Error: ";
		/// <summary>
		/// Unlike the license prefixes below, the three server settings prefixes name no area, only
		/// "Error: ".
		/// </summary>
		public const string EDITSMTPSERVER_ERROR = "Error: ";
		public const string EDITPASSWORDPOLICY_ERROR = "Error: ";
		public const string ADDLICENSE_ERROR = "Error adding license: ";
		public const string DELETELICENSE_ERROR = "Error deleting license: ";
		
		//Project
		public const string ADDProject_ERROR = "Error adding project: ";
		/// <summary>
		/// Delete and edit end with a space for the project's name, while add ends with a colon.
		/// </summary>
		public const string DELETEProject_ERROR = "Error deleting project ";
		public const string EDITProject_ERROR = "Error editing project ";

		//ProjectTemplate
		public const string ADDProjectTemplate_ERROR = "Error adding project template: ";
		public const string DELETEProjectTemplate_ERROR = "Error deleting project template ";
		public const string EDITProjectTemplate_ERROR = "Error editing project template ";
		/// <summary>
		/// Ends with a colon, unlike the delete and edit template prefixes above, which end with a
		/// space.
		/// </summary>
		public const string ProjectCopyNewTemplate_ERROR = "Error saving as a new project template: ";


		//Issue type
		public const string ADDIssueType_ERROR = "Error adding issue type: ";
		public const string DELETEIssueType_ERROR = "Error deleting issue type ";
		public const string EDITIssueType_ERROR = "Error editing issue type ";

		//ManageGlobalPermission
		public const string DELETEGLOBALPRERMISSION_ERROR = "Error deleting global permission: ";
		public const string ADDGLOBALPERMISSION_ERROR = "Error adding global permission: ";
        public const string EDITGLOBALPERMISSION_ERROR = "Error editing global permission: ";



		//Manage field configuration
		public const string ADDFieldConfiguration_ERROR = "Error adding field ";
		/// <summary>
		/// Add, delete and edit here have the same text as the field and form-design prefixes
		/// above.
		/// </summary>
		public const string DELETEFieldConfiguration_ERROR = "Error deleting field ";
		public const string EDITFieldConfiguration_ERROR = "Error editing field ";
		public const string ManageFieldConfiguration_ERROR = "Error: ";

		/// <summary>
		/// The rule name sits inside escaped double quotes, so only the detail is appended after
		/// the colon.
		/// </summary>
		public const string ConfigureCopy_ERROR = "Error configuring rule \"Copy\": ";
		public const string ConfigureDefault_ERROR = "Error configuring rule \"Default\": ";


		public const string ConfigureAllowedValues_ERROR = "Error configuring rule \"AllowedValues\": ";
		public const string EDITAllowedValue_ERROR = "Error editing allowed value ";
		public const string DELETEAllowedValue_ERROR = "Error deleting allowed value ";
		public const string ADDWhenCondition_ERROR = "Error adding when condition: ";
		public const string ADDWhennotCondition_ERROR = "Error adding whennnot condition: ";
		public const string EditWhenCondition_ERROR = "Error editing when condition: ";
		public const string EditWhennotCondition_ERROR = "Error editing whennnot condition: ";
		public const string DELETEWhenCondition_ERROR = "Error deleting when condition ";
		public const string DELETEWhennotCondition_ERROR = "Error deleting whennot condition ";
		public const string ConfigureWhenOrWhennot_ERROR = "Error configuring rule \"When\" or \"Whennot\": ";
		public const string ConfigureWhen_ERROR = "Error configuring rule when ";
		public const string ConfigureWhennot_ERROR = "Error configuring rule whennot ";
		public const string ManageWhenOrWhennot_ERROR = "Error: ";
		

		
		/// <summary>
		/// State, transition and transition-permission prefixes follow one pattern: add ends with a
		/// colon, delete and edit end with a space.
		/// </summary>
		public const string ADDState_ERROR = "Error adding state: " ;
		public const string DELETEState_ERROR = "Error deleting state " ;
		public const string EDITState_ERROR = "Error editing state " ;
		
		public const string ADDTransition_ERROR = "Error adding transition: " ;
		public const string DELETETransition_ERROR = "Error deleting transition " ;
		public const string EDITTransition_ERROR = "Error editing transition " ;
		
		public const string ADDPermission_ERROR = "Error adding transition permission: " ;
		public const string DELETEPermission_ERROR = "Error deleting transition permission " ;
		
		/// <summary>
		/// The workflow view's title is quoted inside the prefix itself.
		/// </summary>
		public const string SHOWWorkflow_ERROR = "Error show \"Workflow Visual Presentation\": " ;
		
		
		//NotificationRule
		public const string ADDNotificationReceiver_ERROR = "Error adding receiver: ";
		/// <summary>
		/// Unlike most delete prefixes, this one and the notification ones below end with a colon.
		/// </summary>
		public const string DELETENotificationReceiver_ERROR = "Error deleting notification receiver: ";
		
		//Notitifcation
		public const string ADDNotification_ERROR = "Error adding notification: ";
		public const string EDITNotification_ERROR = "Error editing notification: ";
		public const string DELETENotification_ERROR = "Error deleting notification: ";


		//Project Permission
		public const string ADDPROJECTPERMISSION_ERROR = "Error adding project permission: ";
		public const string EDITPROJECTPERMISSION_ERROR = "Error editing project permission: ";
		public const string DELETEPROJECTPERMISSION_ERROR = "Error deleting project permission: ";

		//Query
		public const string ADDQuery_ERROR = "Error adding query: ";
		public const string EDITQuery_ERROR = "Error editing query ";
		public const string DELETEQuery_ERROR = "Error deleting query ";

		//Query Condition
		public const string ADDQueryCondition_ERROR = "Error adding query condition: ";
		public const string EDITQueryCondition_ERROR = "Error editing query condition: ";
		public const string DeleteQueryCondition_ERROR= "Error deleting query condition: ";
		public const string DeleteQueryDisplayColumn_ERROR= "Error deleting query display column: ";

		//Favorite
		public const string ADDFavorite_ERROR = "Error adding favorite: ";
		public const string EDITFavorite_ERROR = "Error editing favorite ";
		public const string DELETEFavorite_ERROR = "Error deleting favorite ";

		//Issue
		public const string ADDIssue_ERROR = "Error adding issue: ";
		public const string EDITIssue_ERROR = "Error editing issue: ";
		public const string VIEWIssue_ERROR = "Error getting issue: ";
		/// <summary>
		/// The only issue prefix ending in a space instead of a colon, so an issue label is
		/// expected right after it.
		/// </summary>
		public const string DELETEIssue_ERROR = "Error deleting issue ";
		public const string MOVEIssue_ERROR = "Error moving issue: ";
		public const string COPYIssue_ERROR = "Error copying issue: ";

        /// <summary>
        /// Both watch prefixes end with a space, leaving the issue's label to be appended.
        /// </summary>
        public const string WatchIssue_Error = "Error starting watch issue ";
        public const string StopWatchIssue_Error = "Error stopping watch issue ";
	}
}
