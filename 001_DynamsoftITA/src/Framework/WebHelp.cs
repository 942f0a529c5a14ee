/*
 * Turns application-relative paths beginning with ~ into URL paths under the ASP.NET application
 * root, or into local file paths, and holds the relative page paths of the site. AbsolutePath
 * prefixes the request's ApplicationPath when an HTTP context exists. LocalPath uses
 * Server.MapPath inside a request and falls back to a fixed C:\ root outside one. Both return
 * their input unchanged when their conversion does not apply. ITAPath holds no logic, only public
 * static strings naming pages relative to the application root.
 */
using System;
using System.Net.Mail;
using System.Web;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Static helpers only; the public constructor sets no state.
    /// </summary>
    public class WebHelp
    {
        public WebHelp()
        {
        }

      
        /// <summary>
        /// 取得ASP.NET应用程序虚拟目录的路径
        /// </summary>
        public static string ResourcePath
        {
            // Converts "~" alone: the empty remainder gets the application root plus a slash. For
            // example, ApplicationPath /ita gives /ita/, and root / gives /.
            get
            {
                return AbsolutePath("~");
            }
        }

        /// <summary>
        /// 取得ASP.NET应用程序虚拟目录的绝对路径
        /// </summary>
        public static string appPath
        {
            // Same value as ResourcePath; outside a request both return the literal ~.
            get
            {
                return AbsolutePath("~");
            }
        }

        /// <summary>
        /// 绝对路径的转换（虚拟目录转绝对目录）
        /// </summary>
        /// <param name="path">虚拟路径，如:"~/Admin/Admin.aspx" </param>
        /// <returns>System.String.返回相应的绝对路径字符串，
        /// 如：/Admin/Admin.aspx </returns>
        public static string AbsolutePath(string path)
        {
            // Without a current HTTP context there is no ApplicationPath to prefix, so the input
            // comes back as given, null included.
            if (HttpContext.Current != null)
            {
                if (path != null && path.StartsWith("~"))
                {
                    // Drops the leading ~, e.g. ~/Admin/Admin.aspx becomes /Admin/Admin.aspx.
                    string relativeFilePath = path.Substring(1, path.Length - 1);
                    string applicationPath = HttpContext.Current.Request.ApplicationPath;

                    // A doubled prefix still starts with ~ here, and Replace turns every ~ in the
                    // remainder into admin. For example, ~~/x becomes ~/x, then admin/x, giving
                    // /ita/admin/x under /ita.
                    if (relativeFilePath.ToLower().StartsWith("~"))
                    {
                        relativeFilePath = relativeFilePath.Replace("~", "admin");
                    }

                    // One leading slash is removed so the separator chosen below is the only one.
                    // A path such as ~//x would keep its second slash.
                    if (relativeFilePath.StartsWith("/"))
                    {
                        relativeFilePath = relativeFilePath.Substring(1, relativeFilePath.Length - 1);
                    }

                    // Adds a slash only when ApplicationPath lacks a trailing one. /ita with
                    // Admin/Admin.aspx gives /ita/Admin/Admin.aspx, while / gives
                    // /Admin/Admin.aspx.
                    return string.Format("{0}{1}{2}",
                        applicationPath, (applicationPath.EndsWith("/") ? "" : "/"),
                        relativeFilePath);
                }
                else
                {
                    // Paths without a leading ~, and null, pass through unchanged.
                    return path;
                }
            }
            else
            {
                return path;
            }
        }

        /// <summary>
        /// Maps a virtual path to a file-system path. Inside a request, Server.MapPath does the
        /// whole conversion, including paths that don't start with ~.
        /// </summary>
        public static string LocalPath(string path)
        {
            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Server.MapPath(path);
            }
            else
            {
                // Outside a request, ~ paths are rooted at C:\ with every slash turned into a
                // backslash. For example, ~/Logs/a.txt becomes Logs/a.txt and then C:\Logs\a.txt.
                if (path != null && path.StartsWith("~"))
                {
                    string vroot = @"C:\";
                    string relativeFilePath = path.Substring(1, path.Length - 1);
                    if (relativeFilePath.StartsWith("/"))
                    {
                        relativeFilePath = relativeFilePath.Substring(1, relativeFilePath.Length - 1);
                    }

                    return string.Format("{0}{1}{2}",
                        vroot, (vroot.EndsWith(@"\") ? "" : @"\"),
                        relativeFilePath.Replace("/", @"\"));
                }
                else
                {
                    // Other paths, and null, come back unchanged outside a request.
                    return path;
                }
            }
        }
    }


    /// <summary>
    /// The fields are public static and not readonly, so any code can reassign one for the whole
    /// application domain.
    /// </summary>
    public class ITAPath
    {
        public ITAPath()
        {
        }

        #region field

        /// <summary>
        /// Each value has no leading ~/ or slash. AbsolutePath returns such a string as given, so
        /// it only converts a value after ~/ is put in front of it.
        /// </summary>
        public static string FieldManage_FieldAdd1 = "FieldManage/FieldAdd1.aspx";
        public static string FieldManage_FieldAdd2 = "FieldManage/FieldAdd2.aspx";
        public static string FieldManage_FieldDelete = "FieldManage/FieldDelete.aspx";
        public static string FieldManage_FieldEdit = "FieldManage/FieldEdit.aspx";
        public static string FieldManage_FieldList = "FieldManage/FieldList.aspx";
        #endregion

        #region global permission
        /// <summary>
        /// Global permission pages live in their own top-level folder, apart from the project
        /// security pages further down.
        /// </summary>
        public static string GlobalPermissionManage_Add = "GlobalPermissionManage/GlobalPermissionAdd.aspx";
        public static string GlobalPermissionManage_Delete = "GlobalPermissionManage/GlobalPermissionDelete.aspx";
        public static string GlobalPermissionManage_Edit = "GlobalPermissionManage/GlobalPermissionEdit.aspx";
        public static string GlobalPermissionManage_List = "GlobalPermissionManage/GlobalPermissionList.aspx";
        #endregion

        #region group
        public static string GroupManage_Add = "GroupManage/GroupAdd.aspx";
        public static string GroupManage_Delete = "GroupManage/GroupDelete.aspx";
        public static string GroupManage_Edit = "GroupManage/GroupEdit.aspx";
        public static string GroupManage_List = "GroupManage/GroupList.aspx";
        public static string GroupManage_Members = "GroupManage/GroupMembers.aspx";
        #endregion

        #region issue
        /// <summary>
        /// Issue_Picker is the one issue entry outside the Issue folder; it points into
        /// UserControls.
        /// </summary>
        public static string Issue_Copy = "Issue/IssueCopy.aspx";
        public static string Issue_Create = "Issue/IssueCreate.aspx";
        public static string Issue_Delete = "Issue/IssueDelete.aspx";
        public static string Issue_Edit = "Issue/IssueEdit.aspx";
        public static string Issue_Info = "Issue/IssueInfo.aspx";
        public static string Issue_Move = "Issue/IssueMove.aspx";
        public static string Issue_Watch = "Issue/IssueWatch.aspx";
        public static string Issue_Picker = "UserControls/IssuePicker.aspx";
        public static string Issue_CreateBar = "Issue/CreateIssueBar.aspx";
        #endregion

        #region  my fovarites
        public static string MyFavorites_Add = "MyFavorites/MyFavoriteAdd.aspx";
        public static string MyFavorites_List = "MyFavorites/MyFavoriteList.aspx";
        public static string MyFavorites_Remove = "MyFavorites/MyFavoriteRemove.aspx";
        public static string MyFavorites_Rename = "MyFavorites/MyFavoriteRename.aspx";
        #endregion

        #region  project
        public static string ProjectManage_Add = "ProjectManage/ProjectAdd.aspx";
        public static string ProjectManage_Delete = "ProjectManage/ProjectDelete.aspx";
        public static string ProjectManage_List = "ProjectManage/ProjectList.aspx";
        public static string ProjectManage_Manage = "ProjectManage/ProjectManage.aspx";
        /// <summary>
        /// SaveAsNewTemplate and Setting sit one folder deeper, under ProjectManage/Setting.
        /// </summary>
        public static string ProjectManage_SaveAsNewTemplate = "ProjectManage/Setting/ProjectSaveAsNewTemplate.aspx";
        public static string ProjectManage_Setting = "ProjectManage/Setting/ProjectSetting.aspx";

        #endregion

        #region project: field configuration

        /// <summary>
        /// Field configuration pages live under ProjectManage, not under the top-level FieldManage
        /// folder used by the FieldManage_ entries.
        /// </summary>
        public static string FieldConfiguration_List = "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx";

        public static string FieldConfiguration_FieldRemove = "ProjectManage/FieldConfigurationManage/FieldRemove.aspx";

        public static string FieldConfiguration_FieldRuleAllowedValues = "ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx";
        public static string FieldConfiguration_FieldRuleAllowedValuesDelete = "ProjectManage/FieldConfigurationManage/FieldRuleAllowedValuesDelete.aspx";
        public static string FieldConfiguration_FieldRuleCopy = "ProjectManage/FieldConfigurationManage/FieldRuleCopy.aspx";
        public static string FieldConfiguration_FieldRuleDefault = "ProjectManage/FieldConfigurationManage/FieldRuleDefault.aspx";
        public static string FieldConfiguration_FieldRuleList = "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx";
        public static string FieldConfiguration_FieldRuleWhenOrWhenNot = "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx";
        public static string FieldConfiguration_FieldRuleWhenOrWhennotAdd = "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotAdd.aspx";
        public static string FieldConfiguration_FieldRuleWhenOrWhennotConfigure = "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx";
        public static string FieldConfiguration_FieldRuleWhenOrWhennotDelete = "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotDelete.aspx";
        public static string FieldConfiguration_FieldRuleWhenOrWhennotEdit = "ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotEdit.aspx";
        #endregion

        #region project: form manage
        public static string FormManage_Edit = "ProjectManage/FormManage/FormEdit.aspx";
        #endregion

        #region project : issuetype
        /// <summary>
        /// Issue type pages follow the same Add, Delete, Edit and List naming as the other manage
        /// folders, plus a Manage page.
        /// </summary>
        public static string IssueTypeManage_Add = "ProjectManage/IssueTypeManage/IssueTypeAdd.aspx";
        public static string IssueTypeManage_Delete = "ProjectManage/IssueTypeManage/IssueTypeDelete.aspx";
        public static string IssueTypeManage_Edit = "ProjectManage/IssueTypeManage/IssueTypeEdit.aspx";
        public static string IssueTypeManage_List = "ProjectManage/IssueTypeManage/IssueTypeList.aspx";
        public static string IssueTypeManage_Manage = "ProjectManage/IssueTypeManage/IssueTypeManage.aspx";
        #endregion

        #region project: notification manage
        /// <summary>
        /// Notification receivers are handled by two extra pages in the same folder as the
        /// notification list.
        /// </summary>
        public static string NotificationManage_Edit = "ProjectManage/NotificationManage/NotificationEdit.aspx";
        public static string NotificationManage_List = "ProjectManage/NotificationManage/NotificationList.aspx";
        public static string NotificationManage_Add = "ProjectManage/NotificationManage/NotificationAdd.aspx";
        public static string NotificationManage_Delete = "ProjectManage/NotificationManage/NotificationDelete.aspx";
        public static string NotificationManage_ReceiverManage = "ProjectManage/NotificationManage/NotificationReceiverManage.aspx";
        public static string NotificationManage_ReceiverDelete = "ProjectManage/NotificationManage/NotificationReceiverDelete.aspx";

        #endregion

        #region project: security

        /// <summary>
        /// The project security pages use Permission file names inside a Security folder under
        /// ProjectManage.
        /// </summary>
        public static string Security_Add = "ProjectManage/Security/PermissionAdd.aspx";
        public static string Security_Delete = "ProjectManage/Security/PermissionDelete.aspx";
        public static string Security_Edit = "ProjectManage/Security/PermissionEdit.aspx";
        public static string Security_List = "ProjectManage/Security/PermissionList.aspx";

        #endregion

        #region project: workflow
        public static string WorkflowManage_StateDelete = "ProjectManage/WorkflowManage/StateDelete.aspx";
        public static string WorkflowManage_StateEdit = "ProjectManage/WorkflowManage/StateEdit.aspx";
        public static string WorkflowManage_StateList = "ProjectManage/WorkflowManage/StateList.aspx";
        public static string WorkflowManage_Transition = "ProjectManage/WorkflowManage/Transition.aspx";
        public static string WorkflowManage_TransitionAdd = "ProjectManage/WorkflowManage/TransitionAdd.aspx";
        public static string WorkflowManage_TransitionDelete = "ProjectManage/WorkflowManage/TransitionDelete.aspx";
        public static string WorkflowManage_TransitionEdit = "ProjectManage/WorkflowManage/TransitionEdit.aspx";
        public static string WorkflowManage_TransitionList = "ProjectManage/WorkflowManage/TransitionList.aspx";
        /// <summary>
        /// The field name drops the Transition prefix, but the path points at
        /// TransitionPermissionSet.aspx.
        /// </summary>
        public static string WorkflowManage_PermissionSet = "ProjectManage/WorkflowManage/TransitionPermissionSet.aspx";
        public static string WorkflowManage_TransitionRuleDelete = "ProjectManage/WorkflowManage/TransitionRuleDelete.aspx";
        public static string WorkflowManage_Manage = "ProjectManage/WorkflowManage/Workflow.aspx";
        /// <summary>
        /// These two fields repeat the paths of FieldConfiguration_List and
        /// FieldConfiguration_FieldRuleList, so both groups reach the same pages. Reassigning one
        /// field leaves its twin unchanged.
        /// </summary>
        public static string WorkflowManage_FieldList = "ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx";
        public static string WorkflowManage_FieldRule = "ProjectManage/FieldConfigurationManage/FieldRuleList.aspx";
        #endregion

        #region query
        /// <summary>
        /// All query pages sit in the Queries folder, including Query_ProjectManage_Home.
        /// </summary>
        public static string Query_GlobalQueriesManage = "Queries/GlobalQueriesManage.aspx";
        public static string Query_MoveQuery = "Queries/MoveQuery.aspx";
        public static string Query_ProjectManage_Home = "Queries/ProjectManage_Home.aspx";
        public static string Query_ProjectQueriesManage = "Queries/ProjectQueriesManage.aspx";
        public static string Query_QueryAdd = "Queries/QueryAdd.aspx";
        public static string Query_QueryConditionAdd = "Queries/QueryConditionAdd.aspx";
        public static string Query_QueryConditionEdit = "Queries/QueryConditionEdit.aspx";
        public static string Query_QueryConfigure = "Queries/QueryConfigure.aspx";
        public static string Query_QueryDelete = "Queries/QueryDelete.aspx";
        public static string Query_QueryEdit = "Queries/QueryEdit.aspx";
        public static string Query_QueryList = "Queries/QueryList.aspx";
        public static string Query_QueryResult = "Queries/QueryResult.aspx";
        #endregion

        #region reports
        /// <summary>
        /// One management page, followed by one page for each kind of report.
        /// </summary>
        public static string Report_ReportsManage = "Reports/ReportsManage.aspx";
        public static string Report_Distribution = "Reports/Distribution.aspx";
        public static string Report_Trend = "Reports/Trend.aspx";
        public static string Report_Aging = "Reports/Aging.aspx";
        public static string Report_Time = "Reports/Time.aspx";
        #endregion

        #region system setting manage
        public static string SystemSetting_LicenseDelete = "SystemSettingManage/LicenseDelete.aspx";
        public static string SystemSetting_LicenseList = "SystemSettingManage/LicenseList.aspx";
        public static string SystemSetting_SmtpServer = "SystemSettingManage/SmtpServer.aspx";
        public static string SystemSetting_SystemOptions = "SystemSettingManage/SystemOptions.aspx";

        public static string SystemSetting_Setting = "SystemSettingManage/SystemSetting.aspx";

        public static string SystemSetting_PasswordPolicy = "SystemSettingManage/PasswordPolicy.aspx";
        #endregion

        #region user manage
        /// <summary>
        /// ChangePassword and UserEditPassword are separate pages in the same folder.
        /// </summary>
        public static string UserManage_ChangePassword = "UserManage/ChangePassword.aspx";
        public static string UserManage_Profile = "UserManage/Profile.aspx";
        public static string UserManage_UserAdd = "UserManage/UserAdd.aspx";
        public static string UserManage_UserDelete = "UserManage/UserDelete.aspx";
        public static string UserManage_UserEditBaseInfo = "UserManage/UserEditBaseInfo.aspx";
        public static string UserManage_UserEditPassword = "UserManage/UserEditPassword.aspx";
        public static string UserManage_UserList = "UserManage/UserList.aspx";
        public static string UserManage_UserMemberOf = "UserManage/UserMemberOf.aspx";
        public static string UserManage_UserRecover = "UserManage/UserRecover.aspx";
        public static string UserManage_UserRecoverInfo = "UserManage/UserRecoverInfo.aspx";
        public static string UserManage_UserRecoverList = "UserManage/UserRecoverList.aspx";

        /// <summary>
        /// The forgotten-password and set-password pages also sit in UserManage.
        /// </summary>
        public static string UserManage_UserForgotPassword = "UserManage/UserForgotPassword.aspx";
        public static string UserManage_UserSetPassword = "UserManage/UserSetPassword.aspx";
        #endregion

        /// <summary>
        /// Top-level pages sit directly under the application root with no folder. For example,
        /// AbsolutePath of "~/" + Login gives /ita/Login.aspx under application path /ita.
        /// </summary>
        public static string Admin = "Admin.aspx";
        public static string Home = "HomeManage.aspx";
        public static string Login = "Login.aspx";
        public static string PermissionError = "PermissionError.aspx";
        public static string Wizard = "Wizard.aspx";

    }
}
