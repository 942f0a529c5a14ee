/*
 * Integer error codes that name each failure case in the framework, grouped so that the leading
 * digits mark the area: 10xx users, 11xx groups, 12xx fields and so on up to 40xx reports, 90xx
 * general and 98xx subscription. Within most areas, the lowest codes (x01 to about x09) are add,
 * delete, update and not-exist results, and later tens group the checks on one input, such as a
 * name or an email. Each member carries an explicit value, so adding a member never shifts
 * another's code. Any code already stored or compared as a plain integer depends on existing
 * values staying unchanged.
 */
using System.Data;

namespace Dynamsoft.ITA.Framework
{
	/// <summary>
	/// Casting an integer that matches no member still yields a value of this type, so code that
	/// turns a stored number back into an EnumITAException should check it with Enum.IsDefined
	/// first.
	/// </summary>
	public enum EnumITAException
	{
		#region User
		/// <summary>
		/// User codes run 1001 to 1096: 1001–1009 are operation results, 1021–1024 name checks,
		/// 1031–1034 email, 1041–1042 password input, 1046 address, 1051–1057 telephone and cell
		/// phone, 1061 description, 1071–1077 login and active status, 1081–1086 moves between
		/// groups, then authentication and password policy codes.
		/// </summary>
		enumUserAddFail					= 1001, 
		enumUserDeleteFail				= 1002,
		enumUserDeleteAdminFail			= 1003,
		enumUserUpdateFail				= 1004,
		enumUserUpdatePasswordFail		= 1005,
		enumUserUpdateLastPageFail		= 1006,
		enumUserUpdateCurrentProjectFail	= 1007,
        enumUserUpdateActiveOfAdminFail = 1008,
		enumUserNotExist				= 1009,
		enumUserNameEmpty				= 1021,
		enumUserNameExist				= 1022,
		enumUserNameLengthError			= 1023,
		enumUserNameSameAsGroup			= 1024,
		enumUserEmailEmpty				= 1031,
		enumUserEmailExist				= 1032,
		enumUserEmailFormatError		= 1033,
		enumUserEmailLengthError		= 1034,
		enumUserPasswordConfirmFail		= 1041,
		enumUserPasswordLengthError		= 1042,
		enumUserAddressLengthError		= 1046,
		enumUserTelephoneFormatError	= 1051,
		enumUserTelephoneLengthError	= 1052,
		enumUserCellPhoneFormatError	= 1056,
		enumUserCellPhoneLengthError	= 1057,
		enumUserDescriptionLengthError	= 1061,
		enumUserNameWrongAtLogin		= 1071,
		enumUserPasswordWrong			= 1072,
		enumUserNameOrPasswordInvalidAtLogin	= 1073,
		enumUserInActiveLoginFail		= 1074,
		enumUserIsInactive				= 1075,
		enumUserAdminUpdatePasswordFail	= 1076,
		enumUserNotLogin				= 1077,
		enumUserChooseGroupError		= 1081,
		enumUserMoveEveryoneGroupError	= 1082,
		enumUserAdminMoveGroupError		= 1083,
		enumUserMoveDeletedGroup		= 1084,
		enumUserMoveAllGroupsError		= 1085,
		enumUserAdminUpdateNameFail		= 1086,
		/// <summary>
		/// The authentication codes 1087–1089 sit inside the User range even though their names do
		/// not begin with User, so grouping by value range finds them and grouping by name prefix
		/// does not.
		/// </summary>
		enumAuthenticationNotExist		= 1087,
		enumAuthenticationExpired		= 1088,
		enumAuthenticationNotMatch		= 1089,
		/// <summary>
		/// Password policy and history codes 1090–1096 describe a user's password; the policy
		/// settings themselves have separate codes at 3274–3276.
		/// </summary>
		enumUserPasswordNotSatisfyPolicy		= 1090,
		enumUserPasswordNotComplex		= 1091,
		enumUserPasswordLengthNotEnough	= 1092,
		enumUserPasswordIsExpired		= 1093,
		enumUserPasswordPolicyNotExist		= 1094,
		enumUserPasswordHistoryNotExist		= 1095,
		enumUserPasswordSameAsHistory		= 1096,
		#endregion
		#region Group
		/// <summary>
		/// Group codes run 1101 to 1155 and mirror the user layout: operation results first, with
		/// separate refusals for the Everyone and Administrators groups on delete and update, then
		/// name checks at 1121–1124 and description at 1131.
		/// </summary>
		enumGroupAddFail				= 1101, 
		enumGroupDeleteFail				= 1102,
		enumGroupDeleteCannotEveryoneFail	= 1103,
		enumGroupDeleteCannotAdministratorsFail	= 1104,
		enumGroupUpdateFail				= 1105,
		enumGroupUpdateCannotEveryoneFail= 1106,
		enumGroupUpdateCannotAdministratorsFail= 1107,
		enumGroupNotExist				= 1108,
		enumGroupNameEmpty				= 1121,
		enumGroupNameExist				= 1122,
		/// <summary>
		/// Counterpart of enumUserNameSameAsGroup (1024): one code applies when a group name
		/// clashes with a user, the other when a user name clashes with a group.
		/// </summary>
		enumGroupNameSameAsUser				= 1123,
		enumGroupNameLengthError			= 1124,
		enumGroupDescriptionLengthError	= 1131,
		/// <summary>
		/// Membership codes 1141–1145 begin with User but belong to the Group range, and 1151–1155
		/// cover moving users into a group.
		/// </summary>
		enumUserInGroupAddFail			= 1141,
		enumUserInGroupDeleteFail		= 1142,
		enumUserInGroupUpdateFail		= 1143,
		enumUserInGroupNotExist			= 1144,
		enumUserInGroupExist			= 1145,
		enumGroupChooseUserError        = 1151,
		enumGroupMoveAdminError			= 1152,
		enumGroupMoveDeletedUser		= 1153,
		enumGroupMoveAllUsersError		= 1154,
		enumGroupMembersCannotEveryoneFail        = 1155,
		#endregion
		#region Field
		/// <summary>
		/// Field codes run 1201 to 1264: operation results first, with system and comment fields
		/// refused separately for delete (1203) and update (1205), then name, description and
		/// in-use checks, and 1261–1264 data type mismatches.
		/// </summary>
		enumFieldAddFail				= 1201,
		enumFieldDeleteFail				= 1202,
		enumFieldDeleteSystemOrCommentFieldFail	= 1203, 
		enumFieldUpdateFail		        = 1204,
		enumFieldUpdateSystemOrCommentFieldFail	= 1205,
		enumFieldNotExist				= 1206,
		enumFieldNameEmpty				= 1221,
		enumFieldNameExist				= 1222,
		enumFieldNameLengthError		= 1223,
		enumFieldDescriptioLengthError	= 1231,
		enumFieldUsed					= 1241,
		enumFieldAddNoFieldType			= 1261,
		enumFieldDataTypeNotIsUser		= 1262,
		enumFieldDataTypeIsUser			= 1263,		
		enumFieldDateTypeNotIsDateOrDateTime = 1264,
		#endregion
		#region Project
		/// <summary>
		/// Project codes run 1301 to 1354; 1305–1307 split the inactive-project case by the action
		/// tried (general, create issue, edit issue), and 1352–1354 cover a user, the current user
		/// or a group not being a project member.
		/// </summary>
		enumProjectAddFail				= 1301,
		enumProjectDeleteFail			= 1302,
		enumProjectUpdateFail			= 1303,
		enumProjectNotExist				= 1304,
		enumProjectIsInactive			= 1305,
		enumProjectIsInactiveWhenCreateIssue = 1306,
		enumProjectIsInactiveWhenEditIssue = 1307,
		enumProjectNameEmpty			= 1321,
		enumProjectNameExist			= 1322,
		enumProjectNameLengthError		= 1323,
		enumProjectDescriptionLengthError	= 1331,
		enumProjectCopyFromProjectTemplateError = 1351,
		enumTheUserIsNotAProjectMember   = 1352,
		enumCurrentUserIsNotAProjectMember = 1353,
		enumTheGroupIsNotAProjectMember   = 1354,
		#endregion
		#region ProjectTemplate
		/// <summary>
		/// Template codes reuse the project offsets plus 100 (1301 add becomes 1401, 1321 name
		/// empty becomes 1421, 1331 description becomes 1431), so related codes line up; membership
		/// differs, with 1433–1434 here instead of 1352 and 1354.
		/// </summary>
		enumProjectTemplateAddFail				= 1401, 
		enumProjectTemplateDeleteFail			= 1402,
		enumProjectTemplateUpdateFail			= 1403,
		enumProjectTemplateNotExist				= 1404,
		enumProjectTemplateNameEmpty			= 1421,
		enumProjectTemplateNameExist			= 1422,
		enumProjectTemplateNameLengthError		= 1423,
		enumProjectTemplateDescriptionLengthError	= 1431,
		enumProjectTemplateCannotSetActive		= 1432,
		enumTheUserIsNotAProjectTemplateMember   = 1433,
		enumTheGroupIsNotAProjectTemplateMember   = 1434,
		
		/// <summary>
		/// One code, named for either a project or a template, for the case where neither is found.
		/// </summary>
		enumProjectOrTemplateNotExist			= 1450,
		#endregion
		#region IssueType
		/// <summary>
		/// Issue type codes run 1501 to 1524; here the description length check is 1524, next to
		/// the name checks, instead of starting its own ten.
		/// </summary>
		enumIssueTypeAddFail		        = 1501, 
		enumIssueTypeDeleteFail				= 1502,
		enumIssueTypeUpdateFail				= 1503,
		enumIssueTypeNotExist				= 1504,
		enumIssueTypeNameEmpty				= 1521,
		enumIssueTypeExist				    = 1522,
		enumIssueTypeLengthError			= 1523,
		enumIssueTypeDescriptionLengthError	= 1524,
		#endregion
		#region field_in_issue_type
		/// <summary>
		/// Codes for fields inside an issue type run 1601 to 1658: 1601–1606 field membership,
		/// 1611–1615 rules and values, 1621–1623 value input, 1631 copy mismatch, and 1651–1658
		/// fields inside transitions, ending with a field still used by a transition or a
		/// notification.
		/// </summary>
		enumFieldsAddFieldFail						= 1601, 
		enumFieldsDeleteFieldFail					= 1602,
		enumFieldsDeleteSystemFieldFail				= 1603,
		enumFieldsFieldNotExist						= 1604,
		enumFieldsFieldExist						= 1605,
		enumFieldsFieldNotExistInIssueType			= 1606,
		enumFieldsAddRuleForFieldFail				= 1611,
		enumFieldsAddValueFail						= 1612,
		enumFieldsDeleteValueFail					= 1613,
		enumFieldsValueNotExist						= 1614,
		enumFieldsFieldCannotAddRule         = 1615,
		enumFieldsValueEmpty						= 1621,
		enumFieldsValuExist							= 1622,
		enumFieldsValuLengthError					= 1623,
		enumFieldCopyNotMatch						= 1631,
		enumFieldsAddFieldInTransitionFail			=1651,
		enumFieldsCannotAddStateInTransition		=1652,
		enumFieldsDeleteFieldInTranstionFail		=1653,
		enumFieldsFieldNotExistInTranstion			=1654,
		enumFieldsFieldExistInTransition			=1655,
		enumFieldsFieldCannotGetRuelsInTransition		=1656,
		enumFieldsFieldUsedByTransition				=1657,
		enumFieldsFieldUsedByNotification          = 1658,
		#endregion
		#region State
		/// <summary>
		/// State codes use 1701–1721 of the 17xx range, and transitions begin at 1751. 1705 and
		/// 1721 are two distinct state-in-transition codes, so a handler matching one of them does
		/// not catch the other.
		/// </summary>
		enumStateAddFail				= 1701, 
		enumStateDeleteFail				= 1702,
		enumStateUpdateFail				= 1703,
		enumStateNotExist				= 1704,
		enumStateUesedByTransition		= 1705,
		enumStateEmpty					= 1711,
		enumStateExist					= 1712,
		enumStateLengthError			= 1713,
		enumStateUsedInTransition			=1721,
		#endregion
		#region Transition
		/// <summary>
		/// Transition codes run 1751 to 1775: operation results and duplicates first, 1761–1763
		/// name checks, then allowed users and missing origin or destination states.
		/// </summary>
		enumTransitionAddFail			= 1751, 
		enumTransitionDeleteFail		= 1752,
        enumTransitionUpdateFail        = 1753,
		enumTransitionNotExist			= 1754,
		enumTransitionExist				= 1755,
		enumTransitionStrartTransitionExist = 1756,
		enumTransitionOrigNotSameAsDest = 1757,	
		enumTransitionNameEmpty			= 1761,
		enumTransitionNameExist			= 1762,
		enumTransitionNameLengthError	= 1763,
		enumTransitionAddAllowedUserFail	= 1771,
		enumTransitionDeleteAllowedUserFail	= 1772,
		enumTransitionNotExistAllowedUser	= 1773,
		enumTransitionOrigStateNotExist		= 1774,
		enumTransitionDestStateNotExist		= 1775,
		#endregion
		#region transition_permission
		/// <summary>
		/// Permission codes for transitions use 1791–1795, after the transition codes in the same
		/// 17xx range.
		/// </summary>
		enumTransitionPermissionAddFail			= 1791, 
		enumTransitionPermissionDeleteFail		= 1792,
        enumTransitionPermissionUpdateFail      = 1793,
		enumTransitionPermissionNotExist		= 1794,
		enumTransitionPermissionExist		    = 1795,
		#endregion
		#region Form
		/// <summary>
		/// Form codes 1801–1823; 1821–1823 cover height, order and a control that is already
		/// placed.
		/// </summary>
		enumFormAddFail					= 1801,
		enumFormDeleteFail				= 1802,
		enumFormUpdateFail				= 1803,
		enumFormNotExist				= 1804,
		enumFormSetHeightError			= 1821,
		enumFormSetOrderError			= 1822,
		enumFormControlAlreadyExist		= 1823,         
		#endregion
		#region Event
		/// <summary>
		/// The 19xx range is shared by events (1901–1923), event details (1931–1933) and receivers
		/// (1941–1956).
		/// </summary>
		enumEventAddFail				= 1901, 
		enumEventDeleteFail				= 1902,
		enumEventDeleteFixedEventFail	= 1903,
        enumEventUpdateFail		        = 1904,
		enumEventNotExist				= 1905,
		enumEventNameEmpty				= 1921,
		enumEventNameExist				= 1922,
		enumEventNameLengthError		= 1923,
		#endregion
		#region EventDetail
		enumEventDetailAddFail			= 1931, 
		enumEventDetailDeleteFail		= 1932,
		enumEventDetailNotExist			= 1933,
		#endregion
		#region Receiver
		/// <summary>
		/// Receiver codes: 1941–1943 check the email input, 1951–1954 receiver records, and
		/// 1955–1956 check message subject and body length.
		/// </summary>
		enumReceiverEmailEmpty			= 1941,
		enumReceiverEmailFormatError	= 1942,
		enumReceiverEmailLengthError	= 1943,
		enumReceiverAddFail				= 1951,
		enumReceiverDeleteFail			= 1952,
		enumReceiverNotExist			= 1953,
		enumReceiverExist				= 1954,
		enumEmailMessageSubjectLengthError= 1955,
		enumEmailMessageBodyLengthError = 1956,
		#endregion
		#region global_permission_assignment
		/// <summary>
		/// Global permission assignment codes take 2001–2005, and global permission codes continue
		/// at 2051–2067, where 2059–2065 give one not-exist code for each management area.
		/// </summary>
		enumGlobalPermissionAssignmentAddFail	= 2001,
		enumGlobalPermissionAssignmentDeleteFail	= 2002,
		enumGlobalPermissionAssignmentDeleteAdminFail	= 2003,
		enumGlobalPermissionAssignmentNotExist	= 2004,
		enumGlobalPermissionAssignAdminFail		= 2005,
		#endregion
		#region global_permission
		enumGlobalPermissionFieldsManagementRequired = 2051,
		enumGlobalPermissionNotExist			= 2052,
		enumGlobalPermissionUserExist			= 2053,
		enumGlobalPermissionGroupExist			= 2054,
		enumGlobalPermissionSetAdmin			= 2055,
		enumGlobalPermissionSetAdministrators	= 2056,
		enumGlobalPermissionDeleteAdministrators	= 2057,
		enumGlobalPermissionEmpty				= 2058,
		enumGlobalPermissionProjectsManagementNotExist	= 2059,
		enumGlobalPermissionUsersAndGroupsManagementNotExist = 2060,
		enumGlobalPermissionFieldsManagementNotExist = 2061,
		enumGlobalPermissionProjectTemplatesManagementNotExist = 2062,
		enumGlobalPermissionGlobalPermissionManagementNotExist = 2063,
		enumGlobalPermissionSystemSettingManagementNotExist = 2064,
		enumGlobalPermissionTeamQueriesManagementNotExist = 2065,
		enumGlobalPermissionUserNotExist			= 2066,
		enumGlobalPermissionGroupNotExist			= 2067,
		#endregion
		#region project_permission_assignment
		/// <summary>
		/// Project permission assignment codes 2101–2105 run straight into the project permission
		/// codes at 2106 with no gap, so both regions share the 21xx range.
		/// </summary>
		enumProjectPermissionAssignmentAddFail	= 2101,
		enumProjectPermissionAssignmentDeleteFail	= 2102,
		enumProjectPermissionAssignmentDeleteAdminFail	= 2103,
		enumProjectPermissionAssignmentNotExist	= 2104,
		enumProjectPermissionAssignAdminFail= 2105,
		#endregion
		#region project_permission
        /// <summary>
        /// 2112–2116 give one not-exist code for each of the five members of
        /// EnumProjectPermissionType, and 2119–2121 split issue moves into missing source edit,
        /// source delete and destination edit rights.
        /// </summary>
        enumProjectPermissionSetAdministrators = 2106,
		enumProjectPermissionDeleteAdministrators	= 2107,
		enumProjectPermissionEmpty				= 2108,
		enumProjectPermissionNotExist			= 2109,
		enumProjectPermissionUserExist			= 2110,
		enumProjectPermissionGroupExist			= 2111,
		enumProjectPermissionManageProjectNotExist = 2112,
		enumProjectPermissionViewIssuesNotExist	= 2113,
		enumProjectPermissionEditIssuesNotExist	= 2114,
		enumProjectPermissionDeleteIssuesNotExist	= 2115,
		enumProjectPermissionManageTeamQueriesNotExist    = 2116,
		enumProjectPermissionUserNotExist			= 2117,
		enumProjectPermissionGroupNotExist			= 2118,
		enumProjectPermissionEditIssuesNotExistWhenMoveIssueFromSource	= 2119,
		enumProjectPermissionDeleteIssuesNotExistWhenMoveIssueFromSource	= 2120,
		enumProjectPermissionEditIssuesNotExistWhenMoveIssueToDestination	= 2121,
		#endregion
		#region field_permission_assignment
		/// <summary>
		/// Field permission assignment uses 2201, 2202 and 2204; no member has the value 2203.
		/// </summary>
		enumFieldPermissionAssignmentAddFail = 2201,
		enumFieldPermissionAssignmentDeleteFail = 2202,
		enumFieldPermissionAssignmentNotExist = 2204,
		#endregion
		#region Issue
		/// <summary>
		/// Issue codes run 2301 to 2345 and skip 2303. 2305 and 2308 report an issue changed by
		/// someone else, and 2342–2345 cover checks made when an issue is created, including the
		/// maximum issue count.
		/// </summary>
		enumIssueAddFail		  = 2301, 
		enumIssueDeleteFail		  = 2302,
		enumIssueUpdateFail		  = 2304,
		enumIssueUpdatedByOthers = 2305, 
		enumIssueNotExist		  = 2306,
		enumIssueTitleLengthError = 2307,
		enumIssueHasBeenUpdatedWhenEditIssue = 2308,		
		enumStateUndefinedInIssueType		= 2342,
		enumTransitionPermissionNotAssignmentWhenCreateIssue		= 2343,
		enumIssueHistoryNotExist			= 2344,
		enumExceedMaxIssueCountLimitWhenCreateIssue = 2345,
		#endregion
		#region LinkIssue 
		/// <summary>
		/// Link codes 2401–2407 include refusing a link from an issue to itself and a badly
		/// formatted issue id.
		/// </summary>
		enumLinkIssueAddFail				 = 2401, 
		enumLinkIssueDeleteFail				 = 2402,
		enumLinkIssueNotExist				 = 2403,
		enumLinkIssueIsExist				 = 2404,
		enumLinkIssueAddToItself			 = 2405,
		enumLinkDescriptionLengthError	 = 2406,
		enumLinkIssueIdFormatError		 = 2407,
		#endregion
		#region Attachment
		/// <summary>
		/// Attachment codes use 2501–2507 plus 2541, so a range check on 25xx must reach 2541 to
		/// include the size error.
		/// </summary>
		enumAttachmentAddFail					= 2501, 
		enumAttachmentDeleteFail				= 2502,
		enumAttachmentNotExist					= 2503,
		enumAttachmentDescriptionLengthError	= 2504,
		enumAttachmentIsTooBig					= 2505,
		enumIssueAttachmentFileNameLengthError  = 2506,
		enumIssueAttachmentFileTypeLengthError	= 2507,
		
		enumAttachmentSizeError				= 2541,
		#endregion
		#region Comment
		/// <summary>
		/// Comment codes 2601–2605.
		/// </summary>
		enumCommentAddFail				= 2601, 
		enumCommentDeleteFail			= 2602,
		enumCommentNotExist				= 2603,
		enumCommentRequired				= 2604,
		enumCommentCreateByLengthError	= 2605,	
		#endregion
		#region WatchIssue
		/// <summary>
		/// Watch codes 2701–2704: add, delete, not exist and already watched.
		/// </summary>
		enumWatchIssueAddFail			= 2701, 
		enumWatchIssueDeleteFail		= 2702,
		enumWatchIssueNotExist			= 2703,
		enumWatchIssueIsExist			= 2704,
		#endregion
		#region issue_email_log
		/// <summary>
		/// Email log codes 2801–2809: row operations, then length checks on bcc, cc, subject and
		/// to-address, then missing failed or notification emails.
		/// </summary>
		enumIssueEmailLogAddFail = 2801,
		enumIssueEmailLogDeleteFail = 2802,
		enumIssueEmailLogNotExist = 2803,
		enumIssueEmailLogBccLengthError = 2804,
		enumIssueEmailLogCcLengthError = 2805,
		enumIssueEmailLogSubjectLengthError = 2806,
		enumIssueEmailLogToAddressLengthError = 2807,
		enumIssueFailEmailNotExist = 2808,
		enumIssueNotificationEmailNotExist = 2809,
		#endregion
		#region query
		/// <summary>
		/// Query codes run 2901 to 2992: 2901–2933 query operations, names, page size and the
		/// personal watch query; 2950–2959 an operator invalid for a data type; 2960–2964 invalid
		/// values; 2970–2973 condition syntax; 2980–2992 checks on the whole query and on
		/// particular values.
		/// </summary>
		enumHasNoneProjectPermissionWhenViewQuery=2901,
		enumQueryAddFail = 2902,
        enumQueryDeleteFail             = 2903,
        enumQueryUpdateFail             = 2904,
		enumQueryNotExist				= 2905,
		enumQueryIsDeleted				= 2906,
		enumQueryHasNoPermissionConfigure = 2907,
		enumQueryNameEmpty				  = 2921,
		enumQueryNameExist				  = 2922,
		enumQueryNameLengthError		  = 2923,
		enumQueryPageSizeError			  = 2924,
		enumQueryDeleteMyWatchFail		  = 2930,
        enumQueryConditionNotExist        = 2931,
        enumQueryConfigureMyWatchFail = 2932,
        enumQueryReNameMyWatchFail = 2933,

		//EnumQueryConditionOperator error
		enumQueryConditionOperatorInvalidForDateTime  = 2950,
		enumQueryConditionOperatorInvalidForDate      = 2951,
		enumQueryConditionOperatorInvalidForInteger   = 2952,
		enumQueryConditionOperatorInvalidForDecimal   = 2953,
		enumQueryConditionOperatorInvalidForHTML      = 2954,
		enumQueryConditionOperatorInvalidForPlainText = 2955,
		enumQueryConditionOperatorInvalidForString    = 2956,
		enumQueryConditionOperatorInvalidForUser      = 2957,
		enumQueryConditionOperatorInvalidForProject   = 2958,
		enumQueryConditionOperatorInvalidForIssueType = 2959,

		/// <summary>
		/// Value errors cover only five data types, where the operator errors above cover ten; 2961
		/// is a minimum and maximum error that applies to dates only.
		/// </summary>
		enumQueryConditionValueInvalidForDateTime = 2960,
		enumQueryConditionValueMinMaxForDate      = 2961,
		enumQueryConditionValueInvalidForDate     = 2962,
		enumQueryConditionValueInvalidForInteger  = 2963,
		enumQueryConditionValueInvalidForDecimal  = 2964,

		//EnumQueryCondition error
		enumQueryConditionOpenParenthesisInvalid   = 2970,
		enumQueryConditionCloseParenthesisInvalid  = 2971,
		enumQueryConditionAndOrInvalid             = 2972,
		enumQueryConditionValueLen256Error  = 2973,

		//EnumQuery constraint error
		enumQueryOrderSetError	= 2980,
		enumQueryParenthesisNotMatch = 2981,

		enumQueryConditionFieldNotExist = 2982,
		enumQueryDisplayColumnFieldNotExist = 2983,
		enumQueryTodayNotMatch= 2984,

		enumQueryConditionHTMLValueNotContains = 2985,
		enumQueryConditionPlainTextValueNotContains = 2986,
		enumQueryConditionStringValueNotContains = 2987,
		enumQueryConditionUserValueNotContains= 2988,
		enumQueryConditionProjectValueNotContains= 2989,

		/// <summary>
		/// 2990–2992 reject particular condition values: one starting with a day, a project in a
		/// global query, and a null value with an operator that needs one.
		/// </summary>
		enumQueryConditionValueCannotStartWithDay= 2990,
		enumQueryConditionValueCannotAddProjectToGlobalQuery= 2991,
		enumQueryConditionValueCannotBeNullWhenThisOperator= 2992,
		#endregion
		#region Query_display_column
		/// <summary>
		/// Display column codes 3001–3006, including the refusals to remove the issue id column and
		/// to add the comment column.
		/// </summary>
		enumQueryDisplayColumnNotExist   = 3001,
		enumQueryDisplayColumnDeleteIssueIDColumnFail = 3002,
		enumQueryDisplayColumnAddCommentColumnFail = 3003,
		enumQueryDisplayColumnPostionError = 3004,
		enumQueryDisplayColumnWidthError = 3005,
		enumQueryDisplayColumnFieldHasAddedBefore = 3006,
		#endregion

		#region Favorites
		/// <summary>
		/// Favorites codes follow the common layout: 3101–3104 operations, 3121–3123 name checks.
		/// </summary>
		enumFavoritesAddFail			= 3101, 
		enumFavoritesDeleteFail			= 3102,
		enumFavoritesUpdateFail			= 3103,
		enumFavoritesNotExist			= 3104,
		enumFavoritesNameEmpty			= 3121,
		enumFavoritesNameExist			= 3122,
		enumFavoritesNameLengthError	= 3123,
		#endregion
		#region SmtpServer
		/// <summary>
		/// The SmtpServer region spans 3201 to 3277 and also holds system option, time zone, date
		/// and time format, password policy and timeout codes, so 32xx is not only about SMTP. The
		/// SMTP checks come in tens by input: server, port, return address, sender and user name,
		/// password, timeout, and maximum failure count.
		/// </summary>
		enumSmtpServerAddFail				= 3201, 
		enumSmtpServerUpdateFail			= 3202,
		enumSmtpServerNotExist				= 3203,
		enumSmtpServerNameEmpty				= 3221,
		enumSmtpServerLengthError			= 3222,
		enumSmtpServerPortLengthError		= 3226, 
		enumSmtpServerPortValueError		= 3227, 
		enumSmtpServerPortFormatError		= 3228,
		enumSmtpServerPortEmpty				= 3229, 
		enumSmtpReturnAddressLengthError	= 3236,
		enumSmtpReturnAddressFormatError	= 3237,
		enumSmtpSenderNameLengthError		= 3241,
		enumSmtpUserNameLengthError			= 3242,
		enumSmtpUserNameEmpty				= 3243,
		enumSmtpPasswordLengthError			= 3246,
		enumSmtpPasswordEmpty				= 3247, 
		enumSmtpConnectionTimeOutFormatError= 3251, 
		enumSmtpMaxFailTimesFormatError		= 3256,
		enumSmtpMaxFailTimesNumberError		= 3257,
		enumSmtpMaxFailTimesEmpty			= 3258,
		// Valid smtp server error
		enumSmtpServerValidFail				= 3261,
		enumSmtpUserNameOrPasswordInvalid	= 3262,

		/// <summary>
		/// 3263–3273 cover system options (attachment settings), time zone, recipient address, and
		/// date and time formats, and are placed between the SMTP checks and the password policy
		/// codes.
		/// </summary>
		enumSystemOptionsNotExist				= 3263,		
		enumSystemOptionsAttachmentEmpty		= 3264,
		enumSystemOptionsAttachmentInvalid		= 3265,

		enumTimeZoneNotExist					= 3266,
		enumSystemOptionsAttachmentNegative		= 3267,
		enumSmtpServerInternalFormatError		= 3268,
		enumSmtpRecipientAddressEmpty			= 3269,
		enumSmtpRecipientAddressLengthError		= 3270,
		enumSmtpRecipientAddressFormatError		= 3271,
		enumDateFormatNotExist					= 3272,
		enumTimeFormatNotExist					= 3273,
		//password policy
		enumPasswordPolicyMinLengthError					= 3274,
		enumPasswordPolicyMaxDayError					= 3275,
		enumPasswordPolicyHistoryCountError					= 3276,
		//time out
		enumTimeoutInvalid				= 3277,

		#endregion
		#region license file
		/// <summary>
		/// License count codes 3301–3306 separate named user and floating user counts.
		/// </summary>
		enumLicenseCountError				= 3301, 
		enumLicenseNamedCountError			= 3302,
		enumLicenseFloatingCountError		= 3303,
		enumLicenseNoFloatingCount			= 3304,
		enumLicenseNoNamedCount				= 3305,
		enumLicenseStarterNamedUserExist	= 3306,
		#endregion
		#region serial number
		/// <summary>
		/// Serial number codes: 3401–3403 operations, 3421–3424 input and check results.
		/// </summary>
		enumSerialNumberAddFail				= 3401, 
		enumSerialNumberDeleteFail			= 3402,
		enumSerialNumberNotExist			= 3403,
		enumSerialNumberExist				= 3421,
		enumSerialNumberEmpty				= 3422,
		enumSerialNumberInvalid				= 3423,
		enumSerialNumberCheckFail			= 3424,
		#endregion
		#region Rule
		/// <summary>
		/// Rule codes run 3501 to 3584: 3501–3516 operations and limits on adding, 3521–3530 one
		/// code per expected rule type, 3531–3536 constraints on copy, when and allowed-value
		/// rules, then mutual exclusions and value formats.
		/// </summary>
		enumRuleAddFail					  = 3501,
		enumRuleDeleteFail		              = 3502,
		enumRuleNotExist                      = 3503,
		enumRuleExist                         = 3504,
		enumRuleTypeNotExist				  = 3511,
		enumRuleAllowedValueNotExist          = 3512,
		enumRuleCannotAddWhenOrWhennot        = 3513,
		enumRuleCannotAddServerDefault        = 3514,
		enumRuleCannotAddAllowedValue         = 3515,
		enumRuleValueLengthError              = 3516,

		
		enumRuleTypeNotIsRequired				  = 3521,
		enumRuleTypeNotIsReadOnly				  = 3522,
		enumRuleTypeNotIsEmpty					  = 3523,
		enumRuleTypeNotIsServerDefault			  = 3524,
		enumRuleTypeNotIsAllowedValues			  = 3525,
		enumRuleTypeNotIsCopy					  = 3526,
		enumRuleTypeNotIsDefault				  = 3527,
		enumRuleTypeNotIsWhen					  = 3528,
		enumRuleTypeNotIsWhenNot				  = 3529,
		enumRuleTypeNotIsWhenOrWhennot		      = 3530,
		enumRuleCopyCannotCopySelf                = 3531,
		enumRuleCopyCannotCopyNone                = 3532,
	    enumRuleWhenFieldCannotNone		          = 3533,
		enumRuleCopyAndDefaultNeedValue		      = 3534,
		enumRuleAllowedValueCannotNone            = 3535,
		enumRuleWhenAndWhennotCannotAddSelfField  = 3536,

		/// <summary>
		/// Each conflicting pair of rule types has two codes, one for each order of the names,
		/// spaced three apart: Empty/Required 3541 and Required/Empty 3550, Empty/ReadOnly 3544 and
		/// ReadOnly/Empty 3553, Empty/ServerDefault 3547 and ServerDefault/Empty 3559, and
		/// ReadOnly/ServerDefault 3556 and ServerDefault/ReadOnly 3562.
		/// </summary>
		enumRuleEmptyAndRequiredMutexInFieldInIssueType   = 3541,
		enumRuleEmptyAndReadOnlyMutexInFieldInIssueType   = 3544,
		enumRuleEmptyAndServerDefaultMutexInFieldInIssueType   = 3547,
		enumRuleRequiredAndEmptyMutexInFieldInIssueType = 3550,
		enumRuleReadOnlyAndEmptyMutexInFieldInIssueType = 3553,
		enumRuleReadOnlyAndServerDefaultMutexInFieldInIssueType = 3556,
		enumRuleServerDefaultAndEmptyMutexInFieldInIssueType = 3559,
		enumRuleServerDefaultAndReadOnlyMutexInFieldInIssueType = 3562,

		/// <summary>
		/// 3581–3584 check that a rule value is a valid integer or double, is not a duplicate and
		/// has an allowed number of digits.
		/// </summary>
		enumRuleValueIsNotInteger                = 3581,
		enumRuleValueIsNotDouble                = 3582,
		enumRuleValueExist                      = 3583,
		enumRuleValueDoubleDigitNumLengthError     = 3584,
		#endregion
		#region report
		/// <summary>
		/// Report codes 4001–4004 check the interval and the count, first for validity and then for
		/// being greater than zero.
		/// </summary>
		enumReportIntervalInvalid               = 4001,
		enumReportNumberOfInvalid               = 4002,
		enumReportIntervalMustLargerThanZero    = 4003,
		enumReportNumberOfMustLargerThanZero    = 4004,	
		#endregion
		#region General
		/// <summary>
		/// General codes split into 9001–9008 for connection, configuration, sequence and URL
		/// problems and 9101–9105 for date, time and issue id format problems.
		/// </summary>
		enumDbConnectionFail				= 9001, 
		enumConfigFileNotExist				= 9002,  
		enumConfigFileError					= 9003,
		enumSequenceNotFoundByTableName		= 9004,
		enumSequenceGetMaxFail				= 9005,
		enumGeneralConfigurationError		= 9006,
		enumUrlFormatError					= 9007,
		enumUrlParameterError				= 9008,
		enumDateFormatNotCorrect	        = 9101,
		enumDateTimeFormatNotCorrect		= 9102,
		enumUserNoProject					= 9103,
		enumIssueIdEmpty					= 9104,
		enumIssueIdFormatError				= 9105,
		#endregion
		#region SubscriptionError
		/// <summary>
		/// Subscription codes 9800–9803 concern the organization: missing, inactive, empty id or
		/// badly formatted.
		/// </summary>
		enumOrganizationNotExist			= 9800,
		enumOrganizationIsNotActive			= 9801, 
		enumOrganizationIDEmpty             = 9802,
		enumOrganizationFormatError			= 9803,

		#endregion
		/// <summary>
		/// Catch-all code; 9998 is higher than every other member.
		/// </summary>
		enumITAExceptionUnknown				= 9998,
	}
}
