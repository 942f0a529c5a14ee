/*
 * Enumerations for queries, notification receivers, sorting, permissions, product and template
 * kinds, built-in fields, server defaults and trend chart functions. Each member has an explicit
 * value, so a number saved outside the program maps back to the same member even if members are
 * reordered. Several enums start at 1 rather than 0, so a default-initialized variable of those
 * types holds 0, which matches no member.
 */
namespace Dynamsoft.ITA.Framework
{
    public enum EnumQueryType
    {
        enumCommon = 1,
        enumMyWatch = 2
    }

    public enum EnumNotificationReceiverType
    {
        enumUser = 1,
        enumGroup = 2,
        enumEmailAddress = 3,
        enumAssignedTo = 4,
        enumCreatedBy = 5,
        enumWatcher = 6
    }

    public enum EnumSortType
    {
        enumAsc = 1,
        enumDesc = 2,
        enumAscByNum = 3,
        enumDescByNum = 4,
        enumNone = 5
    }

    /// <summary>
    /// The values are distinct powers of two, so several permissions can be combined with bitwise
    /// OR and tested with AND, e.g. 2 | 4 = 6 means view and edit issues.
    /// </summary>
    public enum EnumProjectPermissionType
    {
        enumManageProject = 1,
        enumViewIssues = 2,
        enumEditIssues = 4,
        enumDeleteIssues = 8,
        enumManageTeamQueries = 16
    }


    public enum EnumProductType
    {
        enumFree = 0,
        enumTeam = 1,
        enumEnterprise = 2
    }

    public enum EnumProjectTemplate
    {
        enumNone = 0,
        enumTeamProjectTemplate = 1,
        enumAgileTeamProjectTemplate = 2
    }

    /// <summary>
    /// The numbering skips 15, so these values cannot be used directly as dense array indexes.
    /// </summary>
    public enum EnumSystemAndCommonField
    {
        enumIssueId     = 1,
        enumProject     = 2,
        enumIssueType   = 3,
        enumState       = 4,
        enumAssignedTo  = 5,
        enumPriority    = 6,
        enumTitle       = 7,
        enumDescription = 8,
        enumCreatedBy   = 9,
        enumCreatedDate = 10,
        enumRev         = 11,
        enumChangedBy   = 12,
        enumChangedDate = 13,
        enumComment     = 14,
        enumAttachedFileCount = 16,
        enumClosedBy    = 17,
        enumClosedDate  = 18,
        enumResolvedBy  = 19,
        enumResolvedDate = 20,
        enumActivatedBy  = 21,
        enumActivatedDate = 22,
        enumEstimatedWork = 23,
        enumActualWork    = 24,
        enumReason        = 25
    }

    public enum EnumServerDefaultType
    {
        enumClock = 71,
        enumCurrentUser = 72,
    }

    public enum EnumTrendChartFunction
    {
        enumTransitions = 1,
        enumTransitionsCalculative = 2,
        enumStateCalculative = 3
    }
}
