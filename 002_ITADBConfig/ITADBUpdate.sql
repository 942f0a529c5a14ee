-- ITA database update: adds missing tables and sequence rows, recreates the views, sets DBVersion.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Sequences')
CREATE TABLE [dbo].[ITA_Sequences] (
    [TableName] nvarchar(256) NOT NULL PRIMARY KEY,
    [MaxSequenceId] int NOT NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_GeneralConfiguration')
CREATE TABLE [dbo].[ITA_GeneralConfiguration] (
    [GeneralConfigurationId] int NOT NULL PRIMARY KEY,
    [AttachmentMaxSize] int NULL,
    [IsTimeZoneSameAsMachine] bit NULL,
    [TimeZone] decimal(5,2) NULL,
    [DateFormat] nvarchar(256) NULL,
    [TimeFormat] nvarchar(256) NULL,
    [DBVersion] nvarchar(50) NULL,
    [ITADBTag] nvarchar(50) NULL,
    [IsFirstLogin] bit NULL,
    [PlanType] int NULL,
    [UserCount] int NULL,
    [FreePlanIssueCountLimit] int NULL,
    [Ext1] nvarchar(256) NULL,
    [Ext2] nvarchar(256) NULL,
    [Ext3] nvarchar(256) NULL,
    [Ext4] nvarchar(256) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_UserPasswordPolicy')
CREATE TABLE [dbo].[ITA_UserPasswordPolicy] (
    [UserPasswordPolicyId] int NOT NULL PRIMARY KEY,
    [IsPasswordComplexityRequired] bit NULL,
    [PasswordMinLength] int NULL,
    [PasswordMaxDay] int NULL,
    [PasswordHistoryCount] int NULL,
    [IsEnableSecurity] bit NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_UserGroupChange')
CREATE TABLE [dbo].[ITA_UserGroupChange] (
    [IsChanged] bit NULL,
    [ChangeDate] datetime NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Images')
CREATE TABLE [dbo].[ITA_Images] (
    [ImageName] nvarchar(256) NOT NULL PRIMARY KEY,
    [ImageData] ntext NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_License')
CREATE TABLE [dbo].[ITA_License] (
    [LicenseId] int NOT NULL PRIMARY KEY,
    [SerialNo] nvarchar(50) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_SmtpServer')
CREATE TABLE [dbo].[ITA_SmtpServer] (
    [SmtpServerId] int NOT NULL PRIMARY KEY,
    [SmtpServerName] nvarchar(256) NULL,
    [ServerPort] int NULL,
    [ReturnAddress] nvarchar(512) NULL,
    [UserName] nvarchar(256) NULL,
    [Password] nvarchar(256) NULL,
    [ConnectionTimeOut] int NULL,
    [ServerInternal] int NULL,
    [IsNeedSmtpAuthentication] bit NULL,
    [SenderName] nvarchar(256) NULL,
    [MaxFailTimes] int NULL,
    [IsUseSSL] bit NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Users')
CREATE TABLE [dbo].[ITA_Users] (
    [UserId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserName] nvarchar(256) NULL,
    [Password] nvarchar(256) NULL,
    [Email] nvarchar(256) NULL,
    [Address] nvarchar(512) NULL,
    [Telephone] nvarchar(256) NULL,
    [Cellphone] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL,
    [IsActive] bit NULL,
    [LastTreePath] nvarchar(512) NULL,
    [CurrentProjectId] int NULL,
    [IsAdmin] bit NULL,
    [bDeleted] bit NULL,
    [bDisabled] bit NULL,
    [PasswordLastModifiedDate] bigint NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Groups')
CREATE TABLE [dbo].[ITA_Groups] (
    [GroupId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_UsersInGroup')
CREATE TABLE [dbo].[ITA_UsersInGroup] (
    [UsersInGroupId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsUser] bit NULL,
    [UserOrGroupId] int NULL,
    [ParentGroupId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_UserPasswordHistory')
CREATE TABLE [dbo].[ITA_UserPasswordHistory] (
    [UserPasswordHistoryId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserId] int NULL,
    [Password] nvarchar(256) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_AuthentictionCode')
CREATE TABLE [dbo].[ITA_AuthentictionCode] (
    [CodeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserID] int NULL,
    [Code] nvarchar(64) NULL,
    [CreateTime] datetime NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_GlobalPermissionAssignment')
CREATE TABLE [dbo].[ITA_GlobalPermissionAssignment] (
    [GlobalPermissionAssignmentId] int NOT NULL PRIMARY KEY,
    [GlobalPermission] int NULL,
    [IsUser] bit NULL,
    [UserOrGroupId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Project')
CREATE TABLE [dbo].[ITA_Project] (
    [ProjectId] int NOT NULL PRIMARY KEY,
    [ProjectName] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL,
    [IsActive] bit NULL,
    [IsTemplate] bit NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_ProjectPermission')
CREATE TABLE [dbo].[ITA_ProjectPermission] (
    [ProjectPermissionId] int NOT NULL PRIMARY KEY,
    [Permission] int NULL,
    [UserOrGroupId] int NULL,
    [IsUser] bit NULL,
    [ProjectId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_IssueType')
CREATE TABLE [dbo].[ITA_IssueType] (
    [IssueTypeId] int NOT NULL PRIMARY KEY,
    [IssueTypeName] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL,
    [ProjectId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Field')
CREATE TABLE [dbo].[ITA_Field] (
    [FieldId] int NOT NULL PRIMARY KEY,
    [Name] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL,
    [DataType] int NULL,
    [DigitNum] int NULL,
    [FieldCategory] int NULL,
    [CanAddRules] bit NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_FieldConfiguration')
CREATE TABLE [dbo].[ITA_FieldConfiguration] (
    [FieldConfigurationId] int NOT NULL PRIMARY KEY,
    [FieldId] int NULL,
    [FromType] int NULL,
    [IssueTypeOrStateOrTransitionId] int NULL,
    [IssueTypeId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_WorkflowState')
CREATE TABLE [dbo].[ITA_WorkflowState] (
    [WorkflowStateId] int NOT NULL PRIMARY KEY,
    [IssueTypeId] int NULL,
    [StateName] nvarchar(256) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_WorkflowTransition')
CREATE TABLE [dbo].[ITA_WorkflowTransition] (
    [WorkflowTransitionId] int NOT NULL PRIMARY KEY,
    [IssueTypeId] int NULL,
    [TransitionName] nvarchar(256) NULL,
    [OrigWorkflowStateId] int NULL,
    [DestWorkflowStateId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_TransitionPermission')
CREATE TABLE [dbo].[ITA_TransitionPermission] (
    [TransitionPermissionId] int NOT NULL PRIMARY KEY,
    [TransitionId] int NULL,
    [UserOrGroupId] int NULL,
    [IsUser] bit NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_RuleType')
CREATE TABLE [dbo].[ITA_RuleType] (
    [RuleType] int NOT NULL PRIMARY KEY,
    [RuleName] nvarchar(256) NULL,
    [OperateOrder] int NULL,
    [Description] nvarchar(512) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Rule')
CREATE TABLE [dbo].[ITA_Rule] (
    [RuleId] int NOT NULL PRIMARY KEY,
    [FieldConfigurationId] int NULL,
    [RuleType] int NULL,
    [ValueType] int NULL,
    [FromFieldId] int NULL,
    [ConstantValue] nvarchar(256) NULL,
    [ConstantUserorGroupId] int NULL,
    [ParentRuleId] int NULL,
    [ConditionFieldId] int NULL,
    [IsExpand] bit NULL,
    [IsShowGroup] bit NULL,
    [IsActive] bit NULL,
    [IssueTypeId] int NULL,
    [FieldId] int NULL,
    [FromType] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Rule_AllowedValue')
CREATE TABLE [dbo].[ITA_Rule_AllowedValue] (
    [AllowedValueId] int NOT NULL PRIMARY KEY,
    [RuleId] int NULL,
    [AllowedValue] nvarchar(256) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Rule_AllowedValue_User')
CREATE TABLE [dbo].[ITA_Rule_AllowedValue_User] (
    [AllowedValueId] int NOT NULL PRIMARY KEY,
    [RuleId] int NULL,
    [IsUser] bit NULL,
    [UserOrGroupId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_LayoutControl')
CREATE TABLE [dbo].[ITA_LayoutControl] (
    [LayoutControlId] int NOT NULL PRIMARY KEY,
    [IssueTypeId] int NULL,
    [LayoutControlType] int NULL,
    [ParentLayoutControlId] int NULL,
    [X_Position] int NULL,
    [Y_Position] int NULL,
    [FieldId] int NULL,
    [FieldControlType] int NULL,
    [Height] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Notification')
CREATE TABLE [dbo].[ITA_Notification] (
    [NotificationId] int NOT NULL PRIMARY KEY,
    [IssueTypeId] int NULL,
    [EventType] int NULL,
    [EventName] nvarchar(256) NULL,
    [EventFieldId] int NULL,
    [IsHTML] bit NULL,
    [IsIncludeComment] bit NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Notification_Detail')
CREATE TABLE [dbo].[ITA_Notification_Detail] (
    [Notification_DetailId] int NOT NULL PRIMARY KEY,
    [NotificationId] int NULL,
    [FieldValue] nvarchar(512) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_NotificationReceiver')
CREATE TABLE [dbo].[ITA_NotificationReceiver] (
    [NotificationReceiverId] int NOT NULL PRIMARY KEY,
    [NotificationId] int NULL,
    [ReceiverType] int NULL,
    [UserOrGroupId] int NULL,
    [EmailAddress] nvarchar(256) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Query')
CREATE TABLE [dbo].[ITA_Query] (
    [QueryId] int NOT NULL PRIMARY KEY,
    [QueryName] nvarchar(256) NULL,
    [ProjectId] int NULL,
    [IsPublic] bit NULL,
    [OwnerId] int NULL,
    [QueryType] int NULL,
    [QueryText] ntext NULL,
    [RecordsPerPage] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_QueryCondition')
CREATE TABLE [dbo].[ITA_QueryCondition] (
    [QueryConditionId] int NOT NULL PRIMARY KEY,
    [QueryId] int NOT NULL,
    [RowNo] int NOT NULL,
    [AndOr] nvarchar(16) NULL,
    [Open_Parenthesis] nvarchar(16) NULL,
    [FieldId] int NOT NULL,
    [Operator] nvarchar(16) NULL,
    [Value] nvarchar(256) NULL,
    [Close_Parenthesis] nvarchar(16) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_QueryOrder')
CREATE TABLE [dbo].[ITA_QueryOrder] (
    [QueryOrderId] int NOT NULL PRIMARY KEY,
    [QueryId] int NULL,
    [FieldId] int NULL,
    [AscDesc] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_QueryDisplayColumn')
CREATE TABLE [dbo].[ITA_QueryDisplayColumn] (
    [QueryDisplayColumnId] int NOT NULL PRIMARY KEY,
    [QueryId] int NULL,
    [FieldId] int NULL,
    [Position] int NULL,
    [ColumnWidth] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Favorite')
CREATE TABLE [dbo].[ITA_Favorite] (
    [FavoriteId] int NOT NULL PRIMARY KEY,
    [FavoriteName] nvarchar(256) NULL,
    [FavoriteIcon] ntext NULL,
    [Type] int NULL,
    [SourceId] int NULL,
    [OwnerId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_UserIssueType')
CREATE TABLE [dbo].[ITA_UserIssueType] (
    [UserIssueTypeId] int NOT NULL PRIMARY KEY,
    [UserId] int NULL,
    [ProjectId] int NULL,
    [IssueTypeId1] int NULL,
    [IssueTypeId2] int NULL,
    [IssueTypeId3] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue')
CREATE TABLE [dbo].[ITA_Issue] (
    [IssueId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueTypeId] int NOT NULL,
    [State] nvarchar(256) NULL,
    [AssignedTo] nvarchar(256) NULL,
    [Priority] nvarchar(256) NULL,
    [Title] nvarchar(512) NULL,
    [Description] ntext NULL,
    [CreatedBy] nvarchar(256) NULL,
    [CreatedDate] bigint NULL,
    [Rev] bigint NULL,
    [ChangedBy] nvarchar(256) NULL,
    [ChangedDate] bigint NULL,
    [AttachedFileCount] int NULL,
    [ClosedBy] nvarchar(256) NULL,
    [ClosedDate] bigint NULL,
    [ResolvedBy] nvarchar(256) NULL,
    [ResolvedDate] bigint NULL,
    [ActivatedBy] nvarchar(256) NULL,
    [ActivatedDate] bigint NULL,
    [EstimatedWork] numeric(18,2) NULL,
    [ActualWork] numeric(18,2) NULL,
    [Reason] nvarchar(256) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue_History')
CREATE TABLE [dbo].[ITA_Issue_History] (
    [HistoryId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NOT NULL,
    [IssueTypeId] int NOT NULL,
    [State] nvarchar(256) NULL,
    [AssignedTo] nvarchar(256) NULL,
    [Priority] nvarchar(256) NULL,
    [Title] nvarchar(512) NULL,
    [Description] ntext NULL,
    [CreatedBy] nvarchar(256) NULL,
    [CreatedDate] bigint NULL,
    [Rev] bigint NULL,
    [ChangedBy] nvarchar(256) NULL,
    [ChangedDate] bigint NULL,
    [AttachedFileCount] int NULL,
    [ClosedBy] nvarchar(256) NULL,
    [ClosedDate] bigint NULL,
    [ResolvedBy] nvarchar(256) NULL,
    [ResolvedDate] bigint NULL,
    [ActivatedBy] nvarchar(256) NULL,
    [ActivatedDate] bigint NULL,
    [EstimatedWork] numeric(18,2) NULL,
    [ActualWork] numeric(18,2) NULL,
    [Reason] nvarchar(256) NULL,
    [OriginalStatus] nvarchar(256) NULL,
    [IsStateChange] bit NULL,
    [ChangedFields] ntext NULL
)
GO
IF NOT EXISTS (SELECT * FROM ITA_Field WHERE FieldId = 15)
BEGIN
ALTER TABLE [dbo].[ITA_Issue] ADD [F15] nvarchar(256) NULL
ALTER TABLE [dbo].[ITA_Issue_History] ADD [F15] nvarchar(256) NULL
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (15, 'Originated Email', 'E-mail address the issue originated from', 1, 0, 1, 0)
END
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue_Comment')
CREATE TABLE [dbo].[ITA_Issue_Comment] (
    [CommentId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [Comment] ntext NULL,
    [CreatedBy] nvarchar(256) NULL,
    [CreatedDate] bigint NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue_Attachment')
CREATE TABLE [dbo].[ITA_Issue_Attachment] (
    [AttachmentId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [FileName] nvarchar(256) NULL,
    [CreateTime] bigint NULL,
    [FileType] nvarchar(256) NULL,
    [FileLength] int NULL,
    [FileContent] image NULL,
    [Description] nvarchar(512) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue_Link')
CREATE TABLE [dbo].[ITA_Issue_Link] (
    [LinkId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [LinkingIssueId] bigint NULL,
    [Description] nvarchar(512) NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue_Watch')
CREATE TABLE [dbo].[ITA_Issue_Watch] (
    [WatchId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [UserId] int NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_Issue_NotificationEmail')
CREATE TABLE [dbo].[ITA_Issue_NotificationEmail] (
    [NotificationEmailId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [NotificationId] int NULL,
    [IssueId] bigint NULL,
    [OldIssueRev] bigint NULL,
    [NewIssueRev] bigint NULL,
    [FailTimes] int NULL,
    [State] bit NULL
)
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_Issue')
DROP VIEW [dbo].[ITA_V_Issue]
GO
CREATE VIEW [dbo].[ITA_V_Issue] AS
SELECT ITA_Project.ProjectId AS ProjectId, ITA_Project.ProjectName AS Project,
       ITA_IssueType.IssueTypeName AS IssueType, ITA_Issue.*
FROM ITA_Issue INNER JOIN
       ITA_IssueType ON ITA_Issue.IssueTypeId = ITA_IssueType.IssueTypeId INNER JOIN
       ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId
WHERE (ITA_Project.IsActive = 1)
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_IssueWithComment')
DROP VIEW [dbo].[ITA_V_IssueWithComment]
GO
CREATE VIEW [dbo].[ITA_V_IssueWithComment] AS
SELECT ITA_IssueType.IssueTypeName AS IssueType,
       ITA_Project.ProjectName AS Project, ITA_Project.ProjectId AS ProjectId, ITA_Issue.*,
       ITA_Issue_Comment.Comment AS Comment
FROM ITA_Issue INNER JOIN
       ITA_IssueType ON ITA_Issue.IssueTypeId = ITA_IssueType.IssueTypeId INNER JOIN
       ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId LEFT OUTER JOIN
       ITA_Issue_Comment ON ITA_Issue.IssueId = ITA_Issue_Comment.IssueId
WHERE (ITA_Project.IsActive = 1)
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_FieldsInIssueType')
DROP VIEW [dbo].[ITA_V_FieldsInIssueType]
GO
CREATE VIEW [dbo].[ITA_V_FieldsInIssueType] AS
SELECT ITA_Field.FieldId AS FieldId, ITA_Field.Name AS Name, ITA_Field.DataType AS DataType,
       ITA_Field.DigitNum AS DigitNum, ITA_Field.CanAddRules AS CanAddRules,
       ITA_FieldConfiguration.IssueTypeOrStateOrTransitionId AS IssueTypeOrStateOrTransitionId,
       ITA_FieldConfiguration.FromType AS FromType
FROM ITA_FieldConfiguration INNER JOIN
       ITA_Field ON ITA_Field.FieldId = ITA_FieldConfiguration.FieldId
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_Workflow')
DROP VIEW [dbo].[ITA_V_Workflow]
GO
CREATE VIEW [dbo].[ITA_V_Workflow] AS
SELECT ITA_WorkflowTransition.WorkflowTransitionId AS WorkflowTransitionId,
       ITA_WorkflowTransition.TransitionName AS TransitionName,
       ITA_WorkflowTransition.OrigWorkflowStateId AS OrigWorkflowStateId,
       ITA_WorkflowTransition.DestWorkflowStateId AS DestWorkflowStateId,
       ITA_WorkflowTransition.IssueTypeId AS IssueTypeId,
       OrigState.StateName AS OrigWorkflowStateName, DestState.StateName AS DestWorkflowStateName
FROM ITA_WorkflowTransition LEFT OUTER JOIN
       ITA_WorkflowState AS OrigState ON OrigState.WorkflowStateId = ITA_WorkflowTransition.OrigWorkflowStateId LEFT OUTER JOIN
       ITA_WorkflowState AS DestState ON DestState.WorkflowStateId = ITA_WorkflowTransition.DestWorkflowStateId
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_IssueTypeFieldRule')
DROP VIEW [dbo].[ITA_V_IssueTypeFieldRule]
GO
CREATE VIEW [dbo].[ITA_V_IssueTypeFieldRule] AS
SELECT ITA_Rule.RuleId AS RuleId, ITA_Rule.RuleType AS RuleType, ITA_Rule.ValueType AS ValueType,
       ITA_Rule.FieldConfigurationId AS FieldConfigurationId, ITA_Rule.FromFieldId AS FromFieldId,
       ITA_Rule.ConstantUserorGroupId AS ConstantUserorGroupId, ITA_Rule.ConstantValue AS ConstantValue,
       ITA_Rule.ParentRuleId AS ParentRuleId, ITA_Rule.ConditionFieldId AS ConditionFieldId,
       ITA_Rule.IsExpand AS IsExpand, ITA_Rule.IsShowGroup AS IsShowGroup, ITA_Rule.FieldId AS FieldId,
       ITA_Rule.FromType AS FromType, ITA_Rule.IssueTypeId AS IssueTypeId, ITA_RuleType.OperateOrder AS OperateOrder
FROM ITA_Rule INNER JOIN
       ITA_RuleType ON ITA_RuleType.RuleType = ITA_Rule.RuleType
WHERE ITA_Rule.FromType = 1 AND ITA_Rule.IsActive = 1
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_WorkflowStateFieldRule')
DROP VIEW [dbo].[ITA_V_WorkflowStateFieldRule]
GO
CREATE VIEW [dbo].[ITA_V_WorkflowStateFieldRule] AS
SELECT ITA_Rule.RuleId AS RuleId, ITA_Rule.RuleType AS RuleType, ITA_Rule.ValueType AS ValueType,
       ITA_Rule.FieldConfigurationId AS FieldConfigurationId, ITA_Rule.FromFieldId AS FromFieldId,
       ITA_Rule.ConstantUserorGroupId AS ConstantUserorGroupId, ITA_Rule.ConstantValue AS ConstantValue,
       ITA_Rule.ParentRuleId AS ParentRuleId, ITA_Rule.ConditionFieldId AS ConditionFieldId,
       ITA_Rule.IsExpand AS IsExpand, ITA_Rule.IsShowGroup AS IsShowGroup, ITA_Rule.FieldId AS FieldId,
       ITA_Rule.FromType AS FromType, ITA_Rule.IssueTypeId AS IssueTypeId, ITA_RuleType.OperateOrder AS OperateOrder,
       ITA_WorkflowState.WorkflowStateId AS WorkflowStateId, ITA_WorkflowState.StateName AS StateName
FROM ITA_Rule INNER JOIN
       ITA_RuleType ON ITA_RuleType.RuleType = ITA_Rule.RuleType INNER JOIN
       ITA_FieldConfiguration ON ITA_FieldConfiguration.FieldConfigurationId = ITA_Rule.FieldConfigurationId INNER JOIN
       ITA_WorkflowState ON ITA_WorkflowState.WorkflowStateId = ITA_FieldConfiguration.IssueTypeOrStateOrTransitionId
WHERE ITA_Rule.FromType = 2 AND ITA_Rule.IsActive = 1
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_WorkflowTransitionFieldRule')
DROP VIEW [dbo].[ITA_V_WorkflowTransitionFieldRule]
GO
CREATE VIEW [dbo].[ITA_V_WorkflowTransitionFieldRule] AS
SELECT ITA_Rule.RuleId AS RuleId, ITA_Rule.RuleType AS RuleType, ITA_Rule.ValueType AS ValueType,
       ITA_Rule.FieldConfigurationId AS FieldConfigurationId, ITA_Rule.FromFieldId AS FromFieldId,
       ITA_Rule.ConstantUserorGroupId AS ConstantUserorGroupId, ITA_Rule.ConstantValue AS ConstantValue,
       ITA_Rule.ParentRuleId AS ParentRuleId, ITA_Rule.ConditionFieldId AS ConditionFieldId,
       ITA_Rule.IsExpand AS IsExpand, ITA_Rule.IsShowGroup AS IsShowGroup, ITA_Rule.FieldId AS FieldId,
       ITA_Rule.FromType AS FromType, ITA_Rule.IssueTypeId AS IssueTypeId, ITA_RuleType.OperateOrder AS OperateOrder,
       ITA_WorkflowTransition.WorkflowTransitionId AS WorkflowTransitionId
FROM ITA_Rule INNER JOIN
       ITA_RuleType ON ITA_RuleType.RuleType = ITA_Rule.RuleType INNER JOIN
       ITA_FieldConfiguration ON ITA_FieldConfiguration.FieldConfigurationId = ITA_Rule.FieldConfigurationId INNER JOIN
       ITA_WorkflowTransition ON ITA_WorkflowTransition.WorkflowTransitionId = ITA_FieldConfiguration.IssueTypeOrStateOrTransitionId
WHERE ITA_Rule.FromType = 3 AND ITA_Rule.IsActive = 1
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_FieldAllowValue')
DROP VIEW [dbo].[ITA_V_FieldAllowValue]
GO
CREATE VIEW [dbo].[ITA_V_FieldAllowValue] AS
SELECT DISTINCT ITA_Rule.FieldId AS FieldId, ITA_Rule_AllowedValue.AllowedValue AS AllowedValue
FROM ITA_Rule INNER JOIN
       ITA_Rule_AllowedValue ON ITA_Rule_AllowedValue.RuleId = ITA_Rule.RuleId INNER JOIN
       ITA_IssueType ON ITA_IssueType.IssueTypeId = ITA_Rule.IssueTypeId INNER JOIN
       ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId
WHERE ITA_Rule.RuleType = 4 AND ITA_Rule.IsActive = 1 AND ITA_Project.IsTemplate = 0
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_AllowedUsersAndGroups')
DROP VIEW [dbo].[ITA_V_AllowedUsersAndGroups]
GO
CREATE VIEW [dbo].[ITA_V_AllowedUsersAndGroups] AS
SELECT ITA_Rule_AllowedValue_User.RuleId AS RuleId, ITA_Users.UserName AS AllowedValue,
       ITA_Rule_AllowedValue_User.IsUser AS IsUser
FROM ITA_Rule_AllowedValue_User INNER JOIN
       ITA_Users ON ITA_Users.UserId = ITA_Rule_AllowedValue_User.UserOrGroupId
WHERE ITA_Rule_AllowedValue_User.IsUser = 1 AND ITA_Users.bDeleted = 0
UNION ALL
SELECT ITA_Rule_AllowedValue_User.RuleId AS RuleId, ITA_Groups.Name AS AllowedValue,
       ITA_Rule_AllowedValue_User.IsUser AS IsUser
FROM ITA_Rule_AllowedValue_User INNER JOIN
       ITA_Groups ON ITA_Groups.GroupId = ITA_Rule_AllowedValue_User.UserOrGroupId
WHERE ITA_Rule_AllowedValue_User.IsUser = 0
GO
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'ITA_V_ProjectMembers')
DROP VIEW [dbo].[ITA_V_ProjectMembers]
GO
CREATE VIEW [dbo].[ITA_V_ProjectMembers] AS
SELECT ITA_ProjectPermission.ProjectId AS ProjectId, ITA_ProjectPermission.UserOrGroupId AS UserId
FROM ITA_ProjectPermission
WHERE ITA_ProjectPermission.IsUser = 1
UNION
SELECT ITA_ProjectPermission.ProjectId AS ProjectId, ITA_UsersInGroup.UserOrGroupId AS UserId
FROM ITA_ProjectPermission INNER JOIN
       ITA_UsersInGroup ON ITA_UsersInGroup.ParentGroupId = ITA_ProjectPermission.UserOrGroupId
WHERE ITA_ProjectPermission.IsUser = 0 AND ITA_UsersInGroup.IsUser = 1
GO
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Project')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Project', COALESCE(MAX([ProjectId]), 0) FROM [dbo].[ITA_Project]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_IssueType')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_IssueType', COALESCE(MAX([IssueTypeId]), 0) FROM [dbo].[ITA_IssueType]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Field')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Field', COALESCE(MAX([FieldId]), 0) FROM [dbo].[ITA_Field]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_FieldConfiguration')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_FieldConfiguration', COALESCE(MAX([FieldConfigurationId]), 0) FROM [dbo].[ITA_FieldConfiguration]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_WorkflowState')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_WorkflowState', COALESCE(MAX([WorkflowStateId]), 0) FROM [dbo].[ITA_WorkflowState]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_WorkflowTransition')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_WorkflowTransition', COALESCE(MAX([WorkflowTransitionId]), 0) FROM [dbo].[ITA_WorkflowTransition]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_TransitionPermission')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_TransitionPermission', COALESCE(MAX([TransitionPermissionId]), 0) FROM [dbo].[ITA_TransitionPermission]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Rule')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Rule', COALESCE(MAX([RuleId]), 0) FROM [dbo].[ITA_Rule]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Rule_AllowedValue')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Rule_AllowedValue', COALESCE(MAX([AllowedValueId]), 0) FROM [dbo].[ITA_Rule_AllowedValue]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Rule_AllowedValue_User')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Rule_AllowedValue_User', COALESCE(MAX([AllowedValueId]), 0) FROM [dbo].[ITA_Rule_AllowedValue_User]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_LayoutControl')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_LayoutControl', COALESCE(MAX([LayoutControlId]), 0) FROM [dbo].[ITA_LayoutControl]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Notification')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Notification', COALESCE(MAX([NotificationId]), 0) FROM [dbo].[ITA_Notification]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Notification_Detail')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Notification_Detail', COALESCE(MAX([Notification_DetailId]), 0) FROM [dbo].[ITA_Notification_Detail]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_NotificationReceiver')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_NotificationReceiver', COALESCE(MAX([NotificationReceiverId]), 0) FROM [dbo].[ITA_NotificationReceiver]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_GlobalPermissionAssignment')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_GlobalPermissionAssignment', COALESCE(MAX([GlobalPermissionAssignmentId]), 0) FROM [dbo].[ITA_GlobalPermissionAssignment]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_ProjectPermission')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_ProjectPermission', COALESCE(MAX([ProjectPermissionId]), 0) FROM [dbo].[ITA_ProjectPermission]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Query')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Query', COALESCE(MAX([QueryId]), 0) FROM [dbo].[ITA_Query]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_QueryCondition')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_QueryCondition', COALESCE(MAX([QueryConditionId]), 0) FROM [dbo].[ITA_QueryCondition]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_QueryOrder')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_QueryOrder', COALESCE(MAX([QueryOrderId]), 0) FROM [dbo].[ITA_QueryOrder]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_QueryDisplayColumn')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_QueryDisplayColumn', COALESCE(MAX([QueryDisplayColumnId]), 0) FROM [dbo].[ITA_QueryDisplayColumn]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_Favorite')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_Favorite', COALESCE(MAX([FavoriteId]), 0) FROM [dbo].[ITA_Favorite]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_UserIssueType')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_UserIssueType', COALESCE(MAX([UserIssueTypeId]), 0) FROM [dbo].[ITA_UserIssueType]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_SmtpServer')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_SmtpServer', COALESCE(MAX([SmtpServerId]), 0) FROM [dbo].[ITA_SmtpServer]
IF NOT EXISTS (SELECT * FROM ITA_Sequences WHERE TableName = 'ITA_License')
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) SELECT 'ITA_License', COALESCE(MAX([LicenseId]), 0) FROM [dbo].[ITA_License]
GO
UPDATE [dbo].[ITA_GeneralConfiguration] SET [DBVersion] = '3.3.0' WHERE [GeneralConfigurationId] = 1
GO
