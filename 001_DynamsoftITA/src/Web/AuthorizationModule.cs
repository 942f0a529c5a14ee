/*
 * Guards page requests in an ASP.NET application by hooking the AcquireRequestState event. Each
 * .aspx, .htm or .html request not on an open list is checked in turn for a signed-in user, an
 * account that still exists and an active account, and is then mapped by its relative page path to
 * a global, project, template, issue or query permission check. CheckPermission turns a failed
 * check into an ITAException message, and the handler sends the browser to a login, error or
 * permission-error page. Pages shown inside the home frame set are redirected with a script that
 * reloads a frame or the top window, and other pages get a server redirect. Field, rule and
 * workflow pages find their project or template through the issue type they touch. The
 * CompareUrlIn... predicates store that id and template flag in instance fields, and the matching
 * branch reads them, so a predicate must run before its branch body.
 */
using System.Web;
using System;
using System.Collections.Generic;
using Dynamsoft.ITA.Business;
using Dynamsoft.ITA.Framework;


namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// One instance serves requests through the fields below. context_AcquireRequestState
    /// overwrites all of them at the start of each request, before any check reads them.
    /// </summary>
    public class AuthorizationModule : IHttpModule
    {
        //Initialization.         
        private HttpApplication application;
        /// <summary>
        /// Project or template id found through an issue type by the GetParameterIn... helpers. It
        /// is reset to 0 per request and read by the field and workflow branches of
        /// CheckPermission.
        /// </summary>
        private int m_iProjectOrTemplateId = 0;
        /// <summary>
        /// The requested page path without its query string. CompareUrl compares it, ignoring case,
        /// against relative paths such as 'Issue/IssueInfo.aspx', and isHomePage scans it.
        /// </summary>
        private string m_strRequestPageWithoutParameter = null;
        /// <summary>
        /// Whether the looked-up issue type belongs to a project template. It starts each request
        /// as true and keeps that value when a lookup throws before assigning it, so a failed
        /// lookup makes the ...InProject predicates false and the ...InProjectTemplate predicates
        /// true.
        /// </summary>
        private bool m_isTemplate = true;
        /// <summary>
        /// Application path prefix placed in front of every Login.aspx and PermissionError.aspx
        /// redirect.
        /// </summary>
        private string m_strPath = "";

        /// <summary>
        /// Nothing is held that needs releasing, so Dispose is empty.
        /// </summary>
        public void Dispose()
        {
            
        }

        public void Init(HttpApplication context)
        {
            // Session state has been acquired for the request when this event fires, so
            // session-based data is available to the checks.
            context.AcquireRequestState += new EventHandler(context_AcquireRequestState);
        }

        /// <summary>
        /// Per-request entry point. It filters down to page requests and skips open pages, then
        /// checks login, account existence, active status and finally page permission. Each failed
        /// step redirects and stops the handler.
        /// </summary>
        void context_AcquireRequestState(object sender, EventArgs e)
        { 
            application = (HttpApplication)sender;
            // The id and the template flag are reset here, because they would otherwise carry the
            // previous request's lookup into this one.
            m_iProjectOrTemplateId = 0;
            m_isTemplate = true;

            m_strPath = UrlHelper.GetApplicationPath();
            m_strRequestPageWithoutParameter = UrlHelper.GetAbsoluteUrlWithoutParameter();
            // Only page requests are checked, so images, scripts and other resources pass through.
            // Each IndexOf result must be above 0, so the extension has to follow at least one
            // character.
            if (m_strRequestPageWithoutParameter.IndexOf(".aspx", StringComparison.OrdinalIgnoreCase) > 0 || m_strRequestPageWithoutParameter.IndexOf(".htm", StringComparison.OrdinalIgnoreCase) > 0 || m_strRequestPageWithoutParameter.IndexOf(".html", StringComparison.OrdinalIgnoreCase) > 0)
            {
                // These pages are reachable without any of the checks below: login, logout,
                // password recovery, about, image and download pages, and the helper controls that
                // other pages load. A match skips everything that follows.
                if (!CompareUrl("Login.aspx") && !CompareUrl("Logout.aspx")
                    && !CompareUrl("UserControls/Ajaxfunctions.aspx") && !CompareUrl("UserControls/CreateIssueNav.aspx") && !CompareUrl("UserControls/HomeHead.aspx")
                    && !CompareUrl("UserControls/HomeTree.aspx") && !CompareUrl("UserControls/IFrameForAttachments.aspx") && !CompareUrl("UserControls/IssuePicker.aspx")
                    && !CompareUrl("UserControls/HomeTree.aspx") && !CompareUrl("ReadImage.aspx") && !CompareUrl("Default.aspx")
                    && !CompareUrl("About.aspx") && !CompareUrl("UserManage/UserForgotPassword.aspx") && !CompareUrl("UserManage/UserSetPassword.aspx")
                    && !CompareUrl("UserManage/ValidationCodeImg.aspx") && !CompareUrl("Issue/AttachmentDownload.aspx") && !CompareUrl("UserControls/FCKeditor/editor/fckeditor.html") && !CompareUrl("ModifyPassword.aspx"))
                {

                    // With no signed-in user, the request goes to login with action=timeout. The
                    // true flag makes a home-frame page reload the top window rather than the
                    // inner content frame.
                    if (AccountController.GetCurrentUser() == null)
                    {
                        RedirectUrl(m_strPath + "/Login.aspx?action=timeout", true);
                        return;
                    }

                    DbProvider db = null;
                    User user = null;
                    bool isUserNotExist = false;
                    // The user is loaded again from the database to confirm the account still
                    // exists. Only the enumUserNotExist ITAException is flagged. Other
                    // ITAExceptions are swallowed, and the connection is closed in finally whether
                    // or not loading succeeded.
                    try
                    {
                        db = new DbProvider();
                        user = new User(AccountController.GetCurrentUser().GetUserId(), db);
                    }
                    catch (ITAException ex)
                    {
                        if (ex.GetExceptionEnum() == EnumITAException.enumUserNotExist)
                        {
                            isUserNotExist = true;
                        }
                    }
                    finally
                    {
                        if (db != null)
                        {
                            db.CloseConnection();
                        }
                    }

                    // An account that no longer exists is sent to login with action=notexist,
                    // again replacing the whole window on home-frame pages.
                    if (isUserNotExist)
                    {
                        RedirectUrl(m_strPath + "/Login.aspx?action=notexist", true);
                        return;
                    }

                    // An inactive user goes to login with action=inactive, except on the
                    // user-management pages listed here. Those stay reachable, and the permission
                    // check below still applies to them.
                    if (!user.GetIsActive() && !CompareUrl("UserManage/UserList.aspx") && !CompareUrl("UserManage/UserAdd.aspx") && !CompareUrl("UserManage/UserAddInfo.aspx")
                        && !CompareUrl("UserManage/UserDelete.aspx") && !CompareUrl("UserManage/UserEditBaseInfo.aspx") && !CompareUrl("UserManage/UserEditPassword.aspx")
                        && !CompareUrl("UserManage/UserMemberOf.aspx") && !CompareUrl("UserManage/UserRecover.aspx") && !CompareUrl("UserManage/UserRecoverInfo.aspx")
                        && !CompareUrl("UserManage/UserRecoverList.aspx"))
                    {
                        RedirectUrl(m_strPath + "/Login.aspx?action=inactive", true);
                        return;
                    }

                    // The error and information pages skip CheckPermission. On every other page, a
                    // non-empty message from the check leads to the permission-error page.
                    if (!CompareUrl("PermissionError.aspx") && !CompareUrl("Error.aspx") && !CompareUrl("Information.aspx"))
                    {
                        string errorMessage = CheckPermission();
                        if (errorMessage != null && errorMessage != string.Empty)
                        {
                            RedirectPermissionErrorUrl(errorMessage);
                        }
                    }
                }
            }
        }

        //Check pemission.
        private string CheckPermission()
        {
            // Returns the message of the ITAException thrown by the check for the current page. It
            // returns an empty string when the page passes or when no branch matches. Branches are
            // tried in order, and only the first matching one runs. Only ITAException is caught,
            // so other exceptions leave the method after finally has closed the connection, for
            // example a FormatException from parsing a non-numeric ProjectId.
            string message = string.Empty;

            DbProvider db = null;
            bool isIssuePage = false;
            bool isUserInvalidate = false;
            // Back link used when an issue is missing. It becomes the user's last tree path once
            // the user loads, and stays HomeManage.aspx if loading fails first.
            string returnUrl = "HomeManage.aspx";
           
            try
            {
                db = new DbProvider();
                User currentUser = AccountController.GetCurrentUser();
                User user = new User(currentUser.GetUserId(), db);
                returnUrl = user.GetLastTreePath();

                // Creating an issue needs an active project and the edit-issues right in it.
                // ProjectId is parsed with no empty check first, so it must be present and
                // numeric.
                if (CompareUrl("Issue/IssueCreate.aspx"))
                {
                    // Marks issue pages so that a missing issue, project or issue type is reported
                    // on the home error page in the catch below.
                    isIssuePage = true;
                    Project project = new Project(Int32.Parse(UrlHelper.GetParameter("ProjectId")), db);
                    if (!project.GetIsActive())
                    {
                        throw new ITAException(EnumITAException.enumProjectIsInactive);
                    }
                    project.GetProjectPermissions().CheckProjectPermission(AccountController.GetCurrentUser().GetUserId(), EnumProjectPermissionType.enumEditIssues);
                }
                else if (CompareUrl("Issue/IssueInfo.aspx") || CompareUrl("Issue/IssueQuickSearch.aspx") || CompareUrl("Issue/IssueWatch.aspx") || CompareUrl("Issue/LinkedIssueInfo.aspx"))
                {
                    isIssuePage = true;
                    // GetIssueId yields -1 when IssueId is absent or not a number, so the view
                    // check runs only for a positive id.
                    long issueId = GetIssueId();
                    if (issueId > 0)
                    {
                        Issues issues = new Issues(db);
                        issues.CheckIssueViewPermission(issueId, user.GetUserId());
                    }
                }
                else if (CompareUrl("Issue/IssueEdit.aspx") || CompareUrl("Issue/IssueCopy.aspx"))
                {
                    // Editing and copying an issue both need the edit right on that issue.
                    isIssuePage = true;
                    long issueId = GetIssueId();
                    if (issueId > 0)
                    {
                        Issues issues = new Issues(db);
                        issues.CheckIssueEditPermission(issueId, user.GetUserId());
                    }
                }
                else if (CompareUrl("Issue/IssueMove.aspx"))
                {
                    // Moving an issue needs both the edit and the delete right. The edit check
                    // runs first, so when both would fail, the edit failure is the one reported.
                    isIssuePage = true;
                    long issueId = GetIssueId();
                    if (issueId > 0)
                    {
                        Issues issues = new Issues(db);
                        issues.CheckIssueEditPermission(issueId, user.GetUserId());
                        issues.CheckIssueDeletePermission(issueId, user.GetUserId());
                    }                    
                }
                else if (CompareUrl("Issue/IssueDelete.aspx"))
                {
                    isIssuePage = true;
                    long issueId = GetIssueId();
                    if (issueId > 0)
                    {
                        Issues issues = new Issues(db);
                        issues.CheckIssueDeletePermission(issueId, user.GetUserId());
                    }
                }  
                else if (CompareUrl("Queries/QueryConditionAdd.aspx") || CompareUrl("Queries/QueryConditionEdit.aspx")
                || CompareUrl("Queries/QueryConfigure.aspx") || CompareUrl("Queries/QueryConfigureDelete.aspx")
                || CompareUrl("Queries/QueryEdit.aspx") || CompareUrl("Queries/QueryDelete.aspx"))
                {
                    // Rules for query pages. A private query may be configured only by its owner.
                    // A public query with project id 0 needs the global team-queries right, and a
                    // public query tied to a project needs the manage-team-queries right in that
                    // project. An empty QueryId skips every check.
                    if (UrlHelper.GetParameter("QueryId") != "")
                    {
                        Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), db);

                        if (!query.GetIsPublic())
                        {
                            if (query.GetOwnerId() != user.GetUserId())
                            {
                                throw new ITAException(EnumITAException.enumQueryHasNoPermissionConfigure);
                            }
                        }
                        else
                        {
                            if (query.GetProjectId() == 0)
                            {
                                user.CheckGlobalPermission(EnumGlobalPermissionType.enumTeamQueriesManagement);
                            }
                            else
                            {
                                ProjectPermissions permissions = new ProjectPermissions(query.GetProjectId(), db);
                                permissions.CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageTeamQueries);
                            }
                        }
                    }    
                }
                else if (CompareUrl("Queries/QueryAdd.aspx"))
                {
                    // Adding a query is checked only when IsPublic equals 'true' in any letter
                    // case. A non-zero ProjectId needs an active project and the
                    // manage-team-queries right there. A missing or '0' ProjectId needs the global
                    // right instead, so IsPublic=TRUE&ProjectId=0 goes to the global check.
                    if (UrlHelper.GetParameter("IsPublic") != "" && string.Compare(UrlHelper.GetParameter("IsPublic"), "true",true) == 0)
                    {
                        if (UrlHelper.GetParameter("ProjectId") != "" && UrlHelper.GetParameter("ProjectId") != "0")
                        {

                            Project project = new Project(int.Parse(UrlHelper.GetParameter("ProjectId")), db);
                            if (!project.GetIsActive())
                            {
                                throw new ITAException(EnumITAException.enumProjectIsInactive);
                            }
                            project.GetProjectPermissions().CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageTeamQueries);
                        }
                        else
                        {
                            user.CheckGlobalPermission(EnumGlobalPermissionType.enumTeamQueriesManagement);
                        }
                    }
                }
                else if (CompareUrl("Queries/QueryResult.aspx") || CompareUrl("Queries/IssueListPrint.aspx"))
                {
                    // Showing or printing the results of a project query needs an active project
                    // that passes the project permission test; a failed test is reported as not
                    // being a member. Queries with project id 0 are not checked here.
                    if (UrlHelper.GetParameter("QueryId") != "")
                    {
                        Query query = new Query(int.Parse(UrlHelper.GetParameter("QueryId")), db);

                        if (query.GetProjectId() != 0)
                        {
                            Project project = new Project(query.GetProjectId(), db);
                            if (!project.GetIsActive())
                            {
                                throw new ITAException(EnumITAException.enumProjectIsInactive);
                            }
                            if (!project.GetProjectPermissions().CheckHasProjectPermission(user.GetUserId(), true))
                            {
                                throw new ITAException(EnumITAException.enumCurrentUserIsNotAProjectMember);
                            }
                        }       
                    }    
                }
                else if (CompareUrl("Queries/ProjectManage_Home.aspx") || CompareUrl("Queries/ProjectQueriesManage.aspx")
                    || CompareUrl("Queries/QueryList.aspx") || CompareUrl("Reports/ReportsManage.aspx")
                    || CompareUrl("Reports/Trend.aspx") || CompareUrl("Reports/Distribution.aspx"))
                {
                    // A positive ProjectId needs an active project that passes the project
                    // permission test. An empty, zero or negative id skips the check, while a
                    // non-numeric id makes int.Parse throw.
                    if (UrlHelper.GetParameter("ProjectId") != "" && int.Parse(UrlHelper.GetParameter("ProjectId")) > 0)
                    {
                        Project project = new Project(Int32.Parse(UrlHelper.GetParameter("ProjectId")), db);
                        if (!project.GetIsActive())
                        {
                            throw new ITAException(EnumITAException.enumProjectIsInactive);
                        }
                        if (!project.GetProjectPermissions().CheckHasProjectPermission(user.GetUserId(), true))
                        {
                            throw new ITAException(EnumITAException.enumCurrentUserIsNotAProjectMember);
                        }
                    }    
                }
                else if (CompareUrl("UserManage/UserAdd.aspx") || CompareUrl("UserManage/UserDelete.aspx") || CompareUrl("UserManage/UserEditBaseInfo.aspx")
                    || CompareUrl("UserManage/UserEditPassword.aspx") || CompareUrl("UserManage/UserList.aspx") || CompareUrl("UserManage/UserRecover.aspx")
                    || CompareUrl("UserManage/UserRecoverList.aspx") || CompareUrl("UserManage/UserRecoverInfo.aspx") || CompareUrl("UserManage/UserMemberOf.aspx"))
                {
                    // User management pages need the global users-and-groups right.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumUsersGroupsManagement);
                }
                else if (CompareUrl("GroupManage/GroupAdd.aspx") || CompareUrl("GroupManage/GroupDelete.aspx") || CompareUrl("GroupManage/GroupEdit.aspx")
                    || CompareUrl("GroupManage/GroupList.aspx") || CompareUrl("GroupManage/GroupMembers.aspx"))
                {
                    // Group management pages need the same users-and-groups right as user
                    // management.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumUsersGroupsManagement);
                }
                else if (CompareUrl("FieldManage/FieldAdd1.aspx") || CompareUrl("FieldManage/FieldAdd2.aspx") || CompareUrl("FieldManage/FieldDelete.aspx")
                    || CompareUrl("FieldManage/FieldEdit.aspx") || CompareUrl("FieldManage/FieldList.aspx"))
                {
                    // Custom field pages need the global fields-management right.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumFieldsManagement);
                }
                else if (CompareUrl("GlobalPermissionManage/GlobalPermissionAdd.aspx") || CompareUrl("GlobalPermissionManage/GlobalPermissionDelete.aspx")
                    || CompareUrl("GlobalPermissionManage/GlobalPermissionEdit.aspx") || CompareUrl("GlobalPermissionManage/GlobalPermissionList.aspx"))
                {
                    // Global permission pages need the global permission-management right.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumGlobalPermissionManagement);
                }
                else if (CompareUrl("SystemSettingManage/LicenseDelete.aspx") || CompareUrl("SystemSettingManage/LicenseList.aspx")
                    || CompareUrl("SystemSettingManage/SmtpServer.aspx") || CompareUrl("SystemSettingManage/SystemOptions.aspx")
                    || CompareUrl("SystemSettingManage/PasswordPolicy.aspx") || CompareUrl("SystemSettingManage/SystemSetting.aspx"))
                {
                    // System setting pages need the global system-setting right.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumSystemSettingManagement);
                }

                else if (CompareUrlInProject("ProjectManage/ProjectAdd.aspx") || CompareUrlInProject("ProjectManage/ProjectDelete.aspx"))
                {
                    // Adding or deleting a real project, meaning IsTemplate is not 'true', needs
                    // the global projects-management right.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectsManagement);
                }
                else if (CompareUrlInProject("ProjectManage/ProjectList.aspx"))
                {
                    // The project list opens for a user with the global projects right, or with
                    // the manage-project right in at least one project. Failed checks are
                    // swallowed by bare catches, and the loop stops at the first project that
                    // passes. For example, a user who manages only the third project passes after
                    // the checks on the first two throw.
                    bool hasGlobalPermission = false;
                    try
                    {
                        user.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectsManagement);
                        hasGlobalPermission = true;
                    }
                    catch
                    { }

                    if (!hasGlobalPermission)
                    {
                        Projects projects = new Projects(db);
                        ProjectArray allProject = projects.GetAllProjects();
                        foreach (Project project in allProject)
                        {
                            try
                            {
                                project.GetProjectPermissions().CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageProject, false);
                                hasGlobalPermission = true;
                                break;
                            }
                            catch
                            { }
                        }
                    }

                    // Neither the global right nor any project's manage right was found, so the
                    // missing global projects-management permission is reported.
                    if (!hasGlobalPermission)
                    {
                        throw new ITAException(EnumITAException.enumGlobalPermissionProjectsManagementNotExist);
                    }

                }
                else if (CompareUrlInFieldListInProject("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx")
                    || CompareUrlInFieldRemoveInProject("ProjectManage/FieldConfigurationManage/FieldRemove.aspx")
                    || CompareUrlInFieldRemoveInProject("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleCopy.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleDefault.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotAdd.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotDelete.aspx")
                    || CompareUrlInFieldRuleInProject("ProjectManage/FieldConfigurationManage/FieldRuleAllowedValuesDelete.aspx")
                    || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/StateDelete.aspx") || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/StateEdit.aspx")
                    || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/StateList.aspx") || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/Transition.aspx")
                    || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/TransitionAdd.aspx") || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/TransitionDelete.aspx")
                    || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/TransitionEdit.aspx") || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/TransitionList.aspx")
                    || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/TransitionPermissionSet.aspx") || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/TransitionRuleDelete.aspx")
                    || CompareUrlInWorkflowInProject("ProjectManage/WorkflowManage/Workflow.aspx"))
                {
                    // Field and workflow pages of a project. The predicate that matched above set
                    // m_iProjectOrTemplateId from the issue type behind IssueTypeId,
                    // FieldConfigurationId, RuleId, StateId, TransitionId or
                    // TransitionPermissionId. The manage-project check therefore uses the project
                    // that owns the edited item, not a URL project id.
                    Project project = new Project(m_iProjectOrTemplateId, db);
                    project.GetProjectPermissions().CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageProject, false);
                }
                else if (CompareUrlInProject("ProjectManage/FormManage/FormEdit.aspx") || CompareUrlInProject("ProjectManage/IssueTypeManage/IssueTypeAdd.aspx")
                    || CompareUrlInProject("ProjectManage/IssueTypeManage/IssueTypeDelete.aspx") || CompareUrlInProject("ProjectManage/IssueTypeManage/IssueTypeEdit.aspx")
                    || CompareUrlInProject("ProjectManage/IssueTypeManage/IssueTypeList.aspx") || CompareUrlInProject("ProjectManage/IssueTypeManage/IssueTypeManage.aspx")
                    || CompareUrlInProject("ProjectManage/NotificationManage/NotificationEdit.aspx") || CompareUrlInProject("ProjectManage/NotificationManage/NotificationAdd.aspx")
                    || CompareUrlInProject("ProjectManage/NotificationManage/NotificationDelete.aspx") || CompareUrlInProject("ProjectManage/NotificationManage/NotificationList.aspx")
                    || CompareUrlInProject("ProjectManage/NotificationManage/NotificationReceiverAdd.aspx") || CompareUrlInProject("ProjectManage/NotificationManage/NotificationReceiverDelete.aspx")
                    || CompareUrlInProject("ProjectManage/NotificationManage/NotificationReceiverManage.aspx") || CompareUrlInProject("ProjectManage/Security/PermissionAdd.aspx")
                    || CompareUrlInProject("ProjectManage/Security/PermissionDelete.aspx") || CompareUrlInProject("ProjectManage/Security/PermissionEdit.aspx")
                    || CompareUrlInProject("ProjectManage/Security/PermissionList.aspx") || CompareUrlInProject("ProjectManage/Setting/ProjectSetting.aspx") || CompareUrlInProject("ProjectManage/ProjectManage.aspx"))
                {
                    // Other project pages take the project from the ProjectOrTemplateId parameter,
                    // and the IsTemplate parameter chose this branch over the template one. A
                    // missing or unparsable id reaches the constructor as 0.
                    Project project = new Project(GetProjectOrTemplateId(), db);
                    project.GetProjectPermissions().CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageProject, false);
                }

                else if (CompareUrlInProjectTemplate("ProjectManage/ProjectList.aspx") || CompareUrlInProjectTemplate("ProjectManage/ProjectAdd.aspx")
                        || CompareUrlInProjectTemplate("ProjectManage/ProjectDelete.aspx"))
                {
                    // Listing, adding or deleting templates needs the global project-templates
                    // right.
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectTemplatesManagement);
                }
                else if (CompareUrl("ProjectManage/Setting/ProjectSaveAsNewTemplate.aspx"))
                {
                    // Saving a project as a new template needs both the manage-project right on
                    // the source project and the global templates right. The project check runs
                    // first.
                    Project project = new Project(GetProjectOrTemplateId(), db);
                    project.GetProjectPermissions().CheckProjectPermission(user.GetUserId(), EnumProjectPermissionType.enumManageProject, false);
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectTemplatesManagement);
                }
                else if (CompareUrlInFieldListInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldListInIssueType.aspx")
                    || CompareUrlInFieldRemoveInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRemove.aspx")
                    || CompareUrlInFieldRemoveInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleList.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleAllowedValues.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleAllowedValuesDelete.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleCopy.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleDefault.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhenNot.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotAdd.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotConfigure.aspx")
                    || CompareUrlInFieldRuleInProjectTemplate("ProjectManage/FieldConfigurationManage/FieldRuleWhenOrWhennotDelete.aspx")
                    || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/StateDelete.aspx") || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/StateEdit.aspx")
                    || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/StateList.aspx") || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/Transition.aspx")
                    || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/TransitionAdd.aspx") || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/TransitionDelete.aspx")
                    || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/TransitionEdit.aspx") || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/TransitionList.aspx")
                    || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/TransitionPermissionSet.aspx") || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/TransitionRuleDelete.aspx")
                    || CompareUrlInWorkflowInProjectTemplate("ProjectManage/WorkflowManage/Workflow.aspx"))
                {
                    // Template field and workflow pages need only the global templates right. The
                    // template is built first from the id found by the predicate, so an
                    // ITAException from its constructor reaches the catch below before the right
                    // is checked.
                    ProjectTemplate projectTemplate = new ProjectTemplate(m_iProjectOrTemplateId, db);
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectTemplatesManagement);
                }
                else if (CompareUrlInProjectTemplate("ProjectManage/FormManage/FormEdit.aspx") || CompareUrlInProjectTemplate("ProjectManage/IssueTypeManage/IssueTypeAdd.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/IssueTypeManage/IssueTypeDelete.aspx") || CompareUrlInProjectTemplate("ProjectManage/IssueTypeManage/IssueTypeEdit.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/IssueTypeManage/IssueTypeList.aspx") || CompareUrlInProjectTemplate("ProjectManage/IssueTypeManage/IssueTypeManage.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationEdit.aspx") || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationAdd.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationDelete.aspx") || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationList.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationReceiverAdd.aspx") || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationReceiverDelete.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/NotificationManage/NotificationReceiverManage.aspx") || CompareUrlInProjectTemplate("ProjectManage/Security/PermissionAdd.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/Security/PermissionDelete.aspx") || CompareUrlInProjectTemplate("ProjectManage/Security/PermissionEdit.aspx")
                    || CompareUrlInProjectTemplate("ProjectManage/Security/PermissionList.aspx") || CompareUrlInProjectTemplate("ProjectManage/Setting/ProjectSetting.aspx") || CompareUrlInProjectTemplate("ProjectManage/ProjectManage.aspx"))
                {
                    // Other template pages build the template from the ProjectOrTemplateId
                    // parameter and then need the global templates right.
                    ProjectTemplate projectTemplate = new ProjectTemplate(GetProjectOrTemplateId(), db);
                    user.CheckGlobalPermission(EnumGlobalPermissionType.enumProjectTemplatesManagement);
                }
            }
            catch (ITAException ex)
            {
                // A user deleted in the meantime is remembered here and sent to the login page
                // after the connection closes. The message is still returned.
                if (ex.GetExceptionEnum() == EnumITAException.enumUserNotExist)
                {
                    isUserInvalidate = true;
                }

                // On issue pages, a missing issue goes to the home error page, with the user's
                // last tree path as the way back. An inactive or missing project, or a missing
                // issue type, goes there with HomeManage.aspx. Other failures on issue pages, such
                // as a denied right, only set the message.
                if (isIssuePage)
                {
                    if (ex.GetExceptionEnum() == EnumITAException.enumIssueNotExist)
                    {
                        // CompleteRequest makes ASP.NET skip the remaining pipeline events up to
                        // EndRequest, so the requested page handler does not run.
                        application.CompleteRequest();
                        UrlHelper.RedirectHomeErrorPage(HttpUtility.HtmlEncode("Error: " + ex.Message), returnUrl);

                    }
                    else if (ex.GetExceptionEnum() == EnumITAException.enumProjectIsInactive || ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist
                        || ex.GetExceptionEnum() == EnumITAException.enumIssueTypeNotExist)
                    {
                        application.CompleteRequest();
                        UrlHelper.RedirectHomeErrorPage(HttpUtility.HtmlEncode("Error: " + ex.Message), "HomeManage.aspx");
                    }
                }
                else if (ex.GetExceptionEnum() == EnumITAException.enumProjectTemplateNotExist)
                {
                    // A missing project template is shown on the admin error page.
                    application.CompleteRequest();
                    UrlHelper.RedirectErrorPage("Error: " + ex.Message, "Admin.aspx");
                }
                else if (ex.GetExceptionEnum() == EnumITAException.enumProjectNotExist)
                {
                    // A missing project is reported inside the home frame for home-frame pages,
                    // and on the admin error page otherwise.
                    if (isHomePage())
                    {
                        application.CompleteRequest();
                        UrlHelper.RedirectHomeErrorPage("Error: " + ex.Message, "HomeManage.aspx");
                    }
                    else
                    {
                        application.CompleteRequest();
                        UrlHelper.RedirectErrorPage(HttpUtility.HtmlEncode("Error: " + ex.Message), "Admin.aspx");
                    }
                }
                else if (ex.GetExceptionEnum() == EnumITAException.enumQueryNotExist)
                {     
                    // A missing query is reported on the home error page with HomeManage.aspx as
                    // the way back.
                    application.CompleteRequest();
                    UrlHelper.RedirectHomeErrorPage(HttpUtility.HtmlEncode("Error: " + ex.Message), "HomeManage.aspx");
                }

                // Every caught ITAException sets the message, including those that were redirected
                // above. The caller treats any non-empty message as a permission failure.
                message = ex.Message;
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            }

            if (isUserInvalidate)
            {
                RedirectUrl(m_strPath + "/Login.aspx?action=notexist", true);
            }

            return message;
        }

        //Common handle
        private bool CompareUrl(string strCompareUrl)
        {    
            // Exact comparison, ignoring case, with the whole request path. 'issue/issueinfo.aspx'
            // matches 'Issue/IssueInfo.aspx', but 'Issue/IssueInfoX.aspx' does not, and neither
            // does the same page under another folder.
            if (string.Compare(m_strRequestPageWithoutParameter, strCompareUrl, true) == 0)
            {
                return true;
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInProject(string strCompareUrl)
        {
            // Page match for a real project. It is true unless IsTemplate equals 'true' ignoring
            // case, so a missing or different IsTemplate value counts as a project.
            if (CompareUrl(strCompareUrl) && string.Compare(UrlHelper.GetParameter("IsTemplate"), "true", true) != 0)
            {
                return true;
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInProjectTemplate(string strCompareUrl)
        {

            // Page match for a template. It is true only when IsTemplate equals 'true' in any
            // letter case, for example 'TRUE'.
            if (CompareUrl(strCompareUrl) && string.Compare(UrlHelper.GetParameter("IsTemplate"), "true", true) == 0)
            {
                return true;
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInFieldListInProject(string strCompareUrl)
        {

            // On a page match, loads the issue type named by the request and stores its project or
            // template id and template flag in the fields. It then matches only when the flag is
            // false. The ToString comparison sets 'True' or 'False' against 'True', so it is the
            // same as testing the bool.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInFieldList();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInFieldListInProjectTemplate(string strCompareUrl)
        {

            // Same lookup as the project variant. It matches when the issue type belongs to a
            // template, or when the lookup failed and left the flag at its true default.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInFieldList();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInFieldRemoveInProject(string strCompareUrl)
        {

            // Field-removal and rule-list pages of a project. The issue type is reached through
            // the field configuration, and the page matches when the flag is false.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInFieldRemove();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInFieldRemoveInProjectTemplate(string strCompareUrl)
        {

            // Template counterpart of the field-removal match. It runs the same lookup, which may
            // fall back to the true default.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInFieldRemove();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInFieldRuleInProject(string strCompareUrl)
        {

            // Rule pages of a project. The issue type is reached through RuleId, and the page
            // matches when the flag is false.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInRule();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInFieldRuleInProjectTemplate(string strCompareUrl)
        {

            // Template counterpart of the rule-page match. It runs the same RuleId lookup.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInRule();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInWorkflowInProject(string strCompareUrl)
        {

            // Workflow pages of a project. The issue type is resolved from the first usable
            // workflow id in the request, and the page matches when the flag is false.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInWorkflow();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private bool CompareUrlInWorkflowInProjectTemplate(string strCompareUrl)
        {

            // Template counterpart of the workflow match. It runs the same lookup.
            if (CompareUrl(strCompareUrl))
            {
                GetParameterInWorkflow();
                if (string.Compare(m_isTemplate.ToString(), true.ToString(), true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        //Common handle
        private int GetProjectOrTemplateId()
        {
            // Parses ProjectOrTemplateId. A missing, non-numeric or overflowing value is swallowed
            // by the bare catch, and 0 is returned.
            int iProjectOrTemplateId = 0;
            try
            {
                iProjectOrTemplateId = int.Parse(UrlHelper.GetParameter("ProjectOrTemplateId"));
            }
            catch
            { }

            return iProjectOrTemplateId;
        }

        //Common handle.
        private void RedirectPermissionErrorUrl(string strErrorMessage)
        {
            // Builds one of three permission-error links. Pages outside the home frame get a plain
            // link. LinkedIssueInfo.aspx gets IsFromHome=True and a direct server redirect. Other
            // home-frame pages also get BackUrl=HomeManage.aspx and go through RedirectUrl into
            // the content frame. The message is appended as given.
            string strRedirectUrl = "";
            
            if (!isHomePage())
            {
                strRedirectUrl = m_strPath + "/PermissionError.aspx?ITAErrorMessage=Error: " + strErrorMessage;
            }
            else if (CompareUrl("Issue/LinkedIssueInfo.aspx"))
            {
                strRedirectUrl = m_strPath + "/PermissionError.aspx?IsFromHome=True&ITAErrorMessage=Error: " + strErrorMessage; 
                // Response.Redirect with only a URL ends the response, so for this page the
                // RedirectUrl call below is not reached.
                application.CompleteRequest();
                application.Response.Redirect(strRedirectUrl);
            }
            else
            {
                strRedirectUrl = m_strPath + "/PermissionError.aspx?IsFromHome=True&BackUrl=HomeManage.aspx&ITAErrorMessage=Error: " + strErrorMessage; 
            }

            RedirectUrl(strRedirectUrl);
        }

        //Common handle.
        private void RedirectUrl(string strRedirectUrl)
        {
            // The default reloads only the content frame on home-frame pages, not the whole
            // window.
            RedirectUrl(strRedirectUrl, false);
        }

        //Common handle.
        private void RedirectUrl(string strRedirectUrl, bool isRedirectLogin)
        {
            // Pages outside the home frame get an ordinary server redirect. The return keeps the
            // script path below from running.
            if (!isHomePage())
            {
                application.CompleteRequest();              
                application.Response.Redirect(strRedirectUrl);
                return;
            }
            // Escapes single quotes so the URL stays inside the quoted JavaScript string. For
            // example, "Error: can't" becomes "Error: can\'t".
            strRedirectUrl = strRedirectUrl.Replace("'", "\\'");
            string redirectHtml = "";
            // A login redirect replaces the top window. Any other redirect replaces only
            // HomeContentFrame inside HomeRightFrame, and the rest of the frame set stays as it
            // is.
            if (isRedirectLogin)
            {
                redirectHtml = "<script language='javascript'>top.window.location.href='" + strRedirectUrl + "';</script>";
            }
            else
            {
                redirectHtml = "<script language='javascript'>top.HomeRightFrame.HomeContentFrame.location.href='" + strRedirectUrl + "';</script>";
            }
            // The page handler is skipped, so the script written next is what the browser receives
            // in place of the page.
            application.CompleteRequest();

            application.Response.Write(redirectHtml);
        }

        private bool isHomePage()
        {
            // A home-frame page is one whose lowercased path contains MyFavorites/, Queries/,
            // Issue/, Reports/ or HomeManage.aspx anywhere. For example, 'issue/issueinfo.aspx' is
            // one and 'UserManage/UserList.aspx' is not.
            string strTmpUrl = m_strRequestPageWithoutParameter.ToLower();
            if (strTmpUrl.IndexOf("MyFavorites/".ToLower()) >= 0 || strTmpUrl.IndexOf("Queries/".ToLower()) >= 0 || strTmpUrl.IndexOf("Issue/".ToLower()) >= 0 || strTmpUrl.IndexOf("Reports/".ToLower()) >= 0 || strTmpUrl.IndexOf("HomeManage.aspx".ToLower()) >= 0)
            {
                return true;
            }
            return false;
        }

        private int GetIssueTypeId()
        {
            // Takes IssueTypeId from the request. When that is empty, it uses the issue type of
            // the transition named by TransitionId instead. Any parse or lookup failure leaves 0.
            int id = 0;
            if (UrlHelper.GetParameter("IssueTypeId") != null && UrlHelper.GetParameter("IssueTypeId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
                }
                catch (Exception)
                {
                    ;
                }
            }
            else 
            {
                // This fallback opens its own connection and closes it in finally. Both
                // ITAException and other exceptions are swallowed, so the result stays 0.
                DbProvider db = null;
                try
                {
                    db = new DbProvider();
                    WorkflowTransition transition = new WorkflowTransition(GetTransitionId(), db);
                    id = transition.GetIssueTypeId();

                }
                catch (ITAException)
                {
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (db != null)
                    {
                        db.CloseConnection();
                    }
                } 
            }

            return id;
        }

        private int GetTransitionId()
        {
            // TransitionId as an integer. An empty value, "abc" or an overflowing value such as
            // "99999999999" gives 0.
            int id = 0;
            if (UrlHelper.GetParameter("TransitionId") != null && UrlHelper.GetParameter("TransitionId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("TransitionId"));
                }
                catch (Exception)
                {
                    ;
                }
            }

            return id;
        }


        private void GetParameterInFieldList()
        {
            // Resolves the issue type for field-list pages and copies its owner id and template
            // flag into the shared fields. On any exception the fields keep the values they had.
            DbProvider db = null;
            try
            {
                db = new DbProvider();
                IssueType issueType = new IssueType(GetIssueTypeId(), db);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            }            
        }

        private int GetFieldConfigurationId()
        {
            // FieldConfigurationId as an integer, or 0 when it is empty or unparsable.
            int id = 0;
            if (UrlHelper.GetParameter("FieldConfigurationId") != null && UrlHelper.GetParameter("FieldConfigurationId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("FieldConfigurationId"));
                }
                catch (Exception)
                {
                    ;
                }
            }

            return id;
        }

        private bool IsFromIssueType()
        {
            // Reports whether the field configuration belongs to an issue type. IsFromIssueType=1
            // gives true, any other integer such as 0 gives false, and an empty or non-numeric
            // value keeps the default true.
            bool isFromIssueType = true;
            if (UrlHelper.GetParameter("IsFromIssueType") != null && UrlHelper.GetParameter("IsFromIssueType") != "")
            {
                try
                {
                    int i = Convert.ToInt32(UrlHelper.GetParameter("IsFromIssueType"));
                    if (i == 1)
                    {
                        isFromIssueType = true; 
                    }
                    else
                    {
                        isFromIssueType = false;
                    }
                }
                catch (Exception)
                {
                    ;
                }
            }

            return isFromIssueType;
        }

        private void GetParameterInFieldRemove()
        {
            DbProvider db = null;

            int issueTypeId = 0;
                        
            try
            {
                db = new DbProvider();
                // The field configuration id is read as a field on an issue type or as a field on
                // a transition, chosen by IsFromIssueType, and either way it yields an issue type
                // id.
                if (IsFromIssueType())
                {
                    FieldInIssueType fieldInIssueType = new FieldInIssueType(GetFieldConfigurationId(), db);
                    issueTypeId = fieldInIssueType.GetIssueTypeId();
                }
                else
                {
                    FieldInTransition fieldInTransition = new FieldInTransition(GetFieldConfigurationId(), db);
                    issueTypeId = fieldInTransition.GetIssueTypeId();
                }

                // The issue type found above supplies the owner id and template flag. If any step
                // throws, both fields are left unchanged.
                IssueType issueType = new IssueType(issueTypeId, db);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            } 
        }

        private int GetRuleId()
        {
            // RuleId as an integer, or 0 when it is empty or unparsable.
            int id = 0;
            if (UrlHelper.GetParameter("RuleId") != null && UrlHelper.GetParameter("RuleId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("RuleId"));
                }
                catch (Exception)
                {
                    ;
                }
            }

            return id;
        }

        private void GetParameterInRule()
        {
            DbProvider db = null;
            int issueTypeId = 0;
            try
            {
                db = new DbProvider();
                // Two-step lookup from the rule to its issue type, and from there to the owner id
                // and template flag. Failures are swallowed and leave the fields unchanged.
                Rule rule = new Rule(GetRuleId(), db);
                issueTypeId = rule.GetIssueTypeId();
                IssueType issueType = new IssueType(issueTypeId, db);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            }     
        }

        private long GetIssueId()
        {
            // IssueId as a 64-bit integer. The result is -1 when it is empty or unparsable, which
            // the issue branches read as no issue to check.
            long id = -1;
            if (UrlHelper.GetParameter("IssueId") != null && UrlHelper.GetParameter("IssueId") != "")
            {
                try
                {
                    id = Convert.ToInt64(UrlHelper.GetParameter("IssueId"));
                }
                catch (Exception)
                {
                    ;
                }
            }

            return id;
        }
        private void GetParameterInWorkflow()
        {
            DbProvider db = null;
            try
            {
                db = new DbProvider();
                // The issue type comes from whichever workflow id the request carries, and its
                // owner id and template flag are then copied into the fields.
                IssueType issueType = new IssueType(GetIssueTypeIdInWorkflow(), db);
                m_iProjectOrTemplateId = issueType.GetProjectOrTemplateId();
                m_isTemplate = issueType.GetIsProjectTemplate();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            } 
        }

        private int GetIssueTypeIdInWorkflow()
        {
            // The first usable source wins, in this order: IssueTypeId, StateId, TransitionId,
            // TransitionPermissionId. A request with StateId=5 and TransitionId=7 therefore uses
            // the issue type of state 5. When none of them is present, the result is 0.
            int id = 0;
            if (UrlHelper.GetParameter("IssueTypeId") != null && UrlHelper.GetParameter("IssueTypeId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("IssueTypeId"));
                }
                catch (Exception)
                {
                    ;
                }
            }
            else if (GetStateId() != 0)
            {
                id = GetIssueTypeIdByStateId();
            }
            else if (GetTransitionId() != 0)
            {
                id = GetIssueTypeIdByTransitionId();
            }
            else if (GetTransitionPermissionId() != 0)
            {
                id = GetIssueTypeIdByPermissionId();
            }

            return id;
        }

        private int GetStateId()
        {
            // StateId as an integer, or 0 when it is empty or unparsable.
            int id = 0;
            if (UrlHelper.GetParameter("StateId") != null && UrlHelper.GetParameter("StateId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("StateId"));
                }
                catch (Exception)
                {
                    ;
                }
            }

            return id;
        }

        private int GetIssueTypeIdByStateId()
        {
            // Reads the issue type of the workflow state named by StateId on a separate
            // connection. The result is 0 on any failure.
            DbProvider db = null;
            int issueTypeId = 0;
            try
            {
                db = new DbProvider();
                WorkflowState state = new WorkflowState(GetStateId(), db);
                issueTypeId = state.GetIssueTypeId();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            }

            return issueTypeId; 
        }

        private int GetIssueTypeIdByTransitionId()
        {
            // Reads the issue type of the transition named by TransitionId on a separate
            // connection. The result is 0 on any failure.
            DbProvider db = null;
            int issueTypeId = 0;
            try
            {
                db = new DbProvider();
                WorkflowTransition transition = new WorkflowTransition(GetTransitionId(), db);
                issueTypeId = transition.GetIssueTypeId();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            } 
            return issueTypeId; 
        }

        private int GetTransitionPermissionId()
        {
            // TransitionPermissionId as an integer, or 0 when it is empty or unparsable.
            int id = 0;
            if (UrlHelper.GetParameter("TransitionPermissionId") != null && UrlHelper.GetParameter("TransitionPermissionId") != "")
            {
                try
                {
                    id = Convert.ToInt32(UrlHelper.GetParameter("TransitionPermissionId"));
                }
                catch (Exception)
                {
                    ;
                }
            }

            return id;
        }

        private int GetIssueTypeIdByPermissionId()
        {
            // Two hops on one connection: from the transition permission to its transition, then
            // from the transition to its issue type. A failure at either hop returns 0.
            DbProvider db = null;
            int issueTypeId = 0;
            int transitionId = 0;
            try
            {
                db = new DbProvider();
                TransitionPermission permission = new TransitionPermission(GetTransitionPermissionId(), db);
                transitionId = permission.GetTransitionId();
                WorkflowTransition transition = new WorkflowTransition(transitionId, db);
                issueTypeId = transition.GetIssueTypeId();
            }
            catch (ITAException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                if (db != null)
                {
                    db.CloseConnection();
                }
            }

            return issueTypeId; 
        }
    }  
}
