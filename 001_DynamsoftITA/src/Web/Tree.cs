/*
 * Declares three enums for tree menus: one picks the kind of tree, and the other two name the
 * nodes of a management tree and a home tree. No member has an explicit value, so each member's
 * number is its position counting from zero. Node names join parent and child segments with
 * underscores, so a member's prefix spells its path in the tree.
 */
namespace Dynamsoft.ITA.Web
{
    /// <summary>
    /// ProjectOrTemplate is 0 and so the default value; Home is 1.
    /// </summary>
    public enum EnumTreeType
    {
        ProjectOrTemplate,
        Home
    }
    /// <summary>
    /// Tree manage menu node enumeration.
    /// </summary>
    public enum EnumTreeManageNodeType
    {
        /// <summary>
        /// Counting from zero, Project_IssueTypeManage_Workflow is 7, and inserting a member above
        /// it shifts its number and every later one.
        /// </summary>
        Project
        , Project_ProjectSetting
        , Project_SecurityManagement
        , Project_IssueTypesManagement
        , Project_IssueTypeManage_Manage
        , Project_IssueTypeManage_FieldConfigure
        , Project_IssueTypeManage_FieldConfigure_Field
        , Project_IssueTypeManage_Workflow
        , Project_IssueTypeManage_Workflow_States
        , Project_IssueTypeManage_Workflow_States_State
        , Project_IssueTypeManage_Workflow_Transitions
        , Project_IssueTypeManage_Workflow_Transitions_Transition
        , Project_IssueTypeManage_Workflow_Transitions_Transition_TransitionEdit
        , Project_IssueTypeManage_Workflow_Transitions_Transition_SetPermission
        , Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules
        , Project_IssueTypeManage_Workflow_Transitions_Transition_FieldRules_Field
        , Project_IssueTypeManage_Form
        , Project_IssueTypeManage_Notification
    }
    /// <summary>
    /// Tree menu node enumeration in dash board page.
    /// </summary>
    public enum EnumHomeTreeNodeType
    {
        /// <summary>
        /// Twenty-one members are numbered 0 to 20, so Home_Project is 8 and
        /// Home_Project_Report_Time is 20.
        /// </summary>
        Home
        , Home_MyFavorites
        , Home_MyFavorites_Favorite
        , Home_GlobalQueries
        , Home_GlobalQueries_TeamQueries
        , Home_GlobalQueries_TeamQueries_TeamQuery
        , Home_GlobalQueries_MyQueries
        , Home_GlobalQueries_MyQueries_MyQuery
        , Home_Project
        , Home_Project_CreateIssues
        , Home_Project_CreateIssues_CreateIssue
        , Home_Project_Queries
        , Home_Project_Queries_TeamQueries
        , Home_Project_Queries_TeamQueries_TeamQuery
        , Home_Project_Queries_MyQueries
        , Home_Project_Queries_MyQueries_MyQuery
        , Home_Project_Report
        , Home_Project_Report_Distribution
        , Home_Project_Report_Trend
        , Home_Project_Report_Aging
        , Home_Project_Report_Time
    }
}
