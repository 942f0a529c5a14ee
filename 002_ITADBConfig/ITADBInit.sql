-- ITA database: tables, views and the rows a new database starts with.
CREATE TABLE [dbo].[ITA_Sequences] (
    [TableName] nvarchar(256) NOT NULL PRIMARY KEY,
    [MaxSequenceId] int NOT NULL
)
GO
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
CREATE TABLE [dbo].[ITA_UserPasswordPolicy] (
    [UserPasswordPolicyId] int NOT NULL PRIMARY KEY,
    [IsPasswordComplexityRequired] bit NULL,
    [PasswordMinLength] int NULL,
    [PasswordMaxDay] int NULL,
    [PasswordHistoryCount] int NULL,
    [IsEnableSecurity] bit NULL
)
GO
CREATE TABLE [dbo].[ITA_UserGroupChange] (
    [IsChanged] bit NULL,
    [ChangeDate] datetime NULL
)
GO
CREATE TABLE [dbo].[ITA_Images] (
    [ImageName] nvarchar(256) NOT NULL PRIMARY KEY,
    [ImageData] ntext NULL
)
GO
CREATE TABLE [dbo].[ITA_License] (
    [LicenseId] int NOT NULL PRIMARY KEY,
    [SerialNo] nvarchar(50) NULL
)
GO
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
CREATE TABLE [dbo].[ITA_Groups] (
    [GroupId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Name] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL
)
GO
CREATE TABLE [dbo].[ITA_UsersInGroup] (
    [UsersInGroupId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IsUser] bit NULL,
    [UserOrGroupId] int NULL,
    [ParentGroupId] int NULL
)
GO
CREATE TABLE [dbo].[ITA_UserPasswordHistory] (
    [UserPasswordHistoryId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserId] int NULL,
    [Password] nvarchar(256) NULL
)
GO
CREATE TABLE [dbo].[ITA_AuthentictionCode] (
    [CodeID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserID] int NULL,
    [Code] nvarchar(64) NULL,
    [CreateTime] datetime NULL
)
GO
CREATE TABLE [dbo].[ITA_GlobalPermissionAssignment] (
    [GlobalPermissionAssignmentId] int NOT NULL PRIMARY KEY,
    [GlobalPermission] int NULL,
    [IsUser] bit NULL,
    [UserOrGroupId] int NULL
)
GO
CREATE TABLE [dbo].[ITA_Project] (
    [ProjectId] int NOT NULL PRIMARY KEY,
    [ProjectName] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL,
    [IsActive] bit NULL,
    [IsTemplate] bit NULL
)
GO
CREATE TABLE [dbo].[ITA_ProjectPermission] (
    [ProjectPermissionId] int NOT NULL PRIMARY KEY,
    [Permission] int NULL,
    [UserOrGroupId] int NULL,
    [IsUser] bit NULL,
    [ProjectId] int NULL
)
GO
CREATE TABLE [dbo].[ITA_IssueType] (
    [IssueTypeId] int NOT NULL PRIMARY KEY,
    [IssueTypeName] nvarchar(256) NULL,
    [Description] nvarchar(512) NULL,
    [ProjectId] int NULL
)
GO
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
CREATE TABLE [dbo].[ITA_FieldConfiguration] (
    [FieldConfigurationId] int NOT NULL PRIMARY KEY,
    [FieldId] int NULL,
    [FromType] int NULL,
    [IssueTypeOrStateOrTransitionId] int NULL,
    [IssueTypeId] int NULL
)
GO
CREATE TABLE [dbo].[ITA_WorkflowState] (
    [WorkflowStateId] int NOT NULL PRIMARY KEY,
    [IssueTypeId] int NULL,
    [StateName] nvarchar(256) NULL
)
GO
CREATE TABLE [dbo].[ITA_WorkflowTransition] (
    [WorkflowTransitionId] int NOT NULL PRIMARY KEY,
    [IssueTypeId] int NULL,
    [TransitionName] nvarchar(256) NULL,
    [OrigWorkflowStateId] int NULL,
    [DestWorkflowStateId] int NULL
)
GO
CREATE TABLE [dbo].[ITA_TransitionPermission] (
    [TransitionPermissionId] int NOT NULL PRIMARY KEY,
    [TransitionId] int NULL,
    [UserOrGroupId] int NULL,
    [IsUser] bit NULL
)
GO
CREATE TABLE [dbo].[ITA_RuleType] (
    [RuleType] int NOT NULL PRIMARY KEY,
    [RuleName] nvarchar(256) NULL,
    [OperateOrder] int NULL,
    [Description] nvarchar(512) NULL
)
GO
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
CREATE TABLE [dbo].[ITA_Rule_AllowedValue] (
    [AllowedValueId] int NOT NULL PRIMARY KEY,
    [RuleId] int NULL,
    [AllowedValue] nvarchar(256) NULL
)
GO
CREATE TABLE [dbo].[ITA_Rule_AllowedValue_User] (
    [AllowedValueId] int NOT NULL PRIMARY KEY,
    [RuleId] int NULL,
    [IsUser] bit NULL,
    [UserOrGroupId] int NULL
)
GO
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
CREATE TABLE [dbo].[ITA_Notification_Detail] (
    [Notification_DetailId] int NOT NULL PRIMARY KEY,
    [NotificationId] int NULL,
    [FieldValue] nvarchar(512) NULL
)
GO
CREATE TABLE [dbo].[ITA_NotificationReceiver] (
    [NotificationReceiverId] int NOT NULL PRIMARY KEY,
    [NotificationId] int NULL,
    [ReceiverType] int NULL,
    [UserOrGroupId] int NULL,
    [EmailAddress] nvarchar(256) NULL
)
GO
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
CREATE TABLE [dbo].[ITA_QueryOrder] (
    [QueryOrderId] int NOT NULL PRIMARY KEY,
    [QueryId] int NULL,
    [FieldId] int NULL,
    [AscDesc] int NULL
)
GO
CREATE TABLE [dbo].[ITA_QueryDisplayColumn] (
    [QueryDisplayColumnId] int NOT NULL PRIMARY KEY,
    [QueryId] int NULL,
    [FieldId] int NULL,
    [Position] int NULL,
    [ColumnWidth] int NULL
)
GO
CREATE TABLE [dbo].[ITA_Favorite] (
    [FavoriteId] int NOT NULL PRIMARY KEY,
    [FavoriteName] nvarchar(256) NULL,
    [FavoriteIcon] ntext NULL,
    [Type] int NULL,
    [SourceId] int NULL,
    [OwnerId] int NULL
)
GO
CREATE TABLE [dbo].[ITA_UserIssueType] (
    [UserIssueTypeId] int NOT NULL PRIMARY KEY,
    [UserId] int NULL,
    [ProjectId] int NULL,
    [IssueTypeId1] int NULL,
    [IssueTypeId2] int NULL,
    [IssueTypeId3] int NULL
)
GO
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
    [Reason] nvarchar(256) NULL,
    [F15] nvarchar(256) NULL
)
GO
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
    [F15] nvarchar(256) NULL,
    [OriginalStatus] nvarchar(256) NULL,
    [IsStateChange] bit NULL,
    [ChangedFields] ntext NULL
)
GO
CREATE TABLE [dbo].[ITA_Issue_Comment] (
    [CommentId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [Comment] ntext NULL,
    [CreatedBy] nvarchar(256) NULL,
    [CreatedDate] bigint NULL
)
GO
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
CREATE TABLE [dbo].[ITA_Issue_Link] (
    [LinkId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [LinkingIssueId] bigint NULL,
    [Description] nvarchar(512) NULL
)
GO
CREATE TABLE [dbo].[ITA_Issue_Watch] (
    [WatchId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [IssueId] bigint NULL,
    [UserId] int NULL
)
GO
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
CREATE VIEW [dbo].[ITA_V_Issue] AS
SELECT ITA_Project.ProjectId AS ProjectId, ITA_Project.ProjectName AS Project,
       ITA_IssueType.IssueTypeName AS IssueType, ITA_Issue.*
FROM ITA_Issue INNER JOIN
       ITA_IssueType ON ITA_Issue.IssueTypeId = ITA_IssueType.IssueTypeId INNER JOIN
       ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId
WHERE (ITA_Project.IsActive = 1)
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
CREATE VIEW [dbo].[ITA_V_FieldsInIssueType] AS
SELECT ITA_Field.FieldId AS FieldId, ITA_Field.Name AS Name, ITA_Field.DataType AS DataType,
       ITA_Field.DigitNum AS DigitNum, ITA_Field.CanAddRules AS CanAddRules,
       ITA_FieldConfiguration.IssueTypeOrStateOrTransitionId AS IssueTypeOrStateOrTransitionId,
       ITA_FieldConfiguration.FromType AS FromType
FROM ITA_FieldConfiguration INNER JOIN
       ITA_Field ON ITA_Field.FieldId = ITA_FieldConfiguration.FieldId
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
CREATE VIEW [dbo].[ITA_V_FieldAllowValue] AS
SELECT DISTINCT ITA_Rule.FieldId AS FieldId, ITA_Rule_AllowedValue.AllowedValue AS AllowedValue
FROM ITA_Rule INNER JOIN
       ITA_Rule_AllowedValue ON ITA_Rule_AllowedValue.RuleId = ITA_Rule.RuleId INNER JOIN
       ITA_IssueType ON ITA_IssueType.IssueTypeId = ITA_Rule.IssueTypeId INNER JOIN
       ITA_Project ON ITA_Project.ProjectId = ITA_IssueType.ProjectId
WHERE ITA_Rule.RuleType = 4 AND ITA_Rule.IsActive = 1 AND ITA_Project.IsTemplate = 0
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
INSERT INTO [dbo].[ITA_GeneralConfiguration] ([GeneralConfigurationId], [AttachmentMaxSize], [IsTimeZoneSameAsMachine], [TimeZone], [DateFormat], [TimeFormat], [DBVersion], [ITADBTag], [IsFirstLogin], [PlanType], [UserCount], [FreePlanIssueCountLimit], [Ext1], [Ext2], [Ext3], [Ext4]) VALUES (1, 2048, 0, 0.00, 'M/d/yyyy', 'HH:mm:ss', '3.3.0', 'Dynamsoft.ITA', 1, 0, 0, 0, '90', NULL, NULL, NULL)
GO
INSERT INTO [dbo].[ITA_UserPasswordPolicy] ([UserPasswordPolicyId], [IsPasswordComplexityRequired], [PasswordMinLength], [PasswordMaxDay], [PasswordHistoryCount], [IsEnableSecurity]) VALUES (1, 0, 0, 0, 0, 0)
GO
SET IDENTITY_INSERT [dbo].[ITA_Users] ON
INSERT INTO [dbo].[ITA_Users] ([UserId], [UserName], [Password], [Email], [Address], [Telephone], [Cellphone], [Description], [IsActive], [LastTreePath], [CurrentProjectId], [IsAdmin], [bDeleted], [bDisabled], [PasswordLastModifiedDate]) VALUES (1, 'Admin', '21232F297A57A5A743894A0E4A801FC3', NULL, NULL, NULL, NULL, 'Administrator', 1, NULL, 0, 1, 0, 1, 638396640000000000)
SET IDENTITY_INSERT [dbo].[ITA_Users] OFF
GO
SET IDENTITY_INSERT [dbo].[ITA_Groups] ON
INSERT INTO [dbo].[ITA_Groups] ([GroupId], [Name], [Description]) VALUES (1, 'Everyone', 'All users')
INSERT INTO [dbo].[ITA_Groups] ([GroupId], [Name], [Description]) VALUES (2, 'Administrators', 'Administrators')
SET IDENTITY_INSERT [dbo].[ITA_Groups] OFF
GO
SET IDENTITY_INSERT [dbo].[ITA_UsersInGroup] ON
INSERT INTO [dbo].[ITA_UsersInGroup] ([UsersInGroupId], [IsUser], [UserOrGroupId], [ParentGroupId]) VALUES (1, 1, 1, 2)
SET IDENTITY_INSERT [dbo].[ITA_UsersInGroup] OFF
GO
INSERT INTO [dbo].[ITA_GlobalPermissionAssignment] ([GlobalPermissionAssignmentId], [GlobalPermission], [IsUser], [UserOrGroupId]) VALUES (1, 127, 0, 2)
GO
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (1, 'Required', 1, 'Required rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (2, 'Empty', 2, 'Empty rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (3, 'Read Only', 3, 'Read Only rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (4, 'Allowed Values', 4, 'Allowed Values rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (5, 'Default', 5, 'Default rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (6, 'Copy', 6, 'Copy rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (7, 'Server Default', 7, 'Server Default rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (8, 'When', 8, 'When rule')
INSERT INTO [dbo].[ITA_RuleType] ([RuleType], [RuleName], [OperateOrder], [Description]) VALUES (9, 'When Not', 9, 'When Not rule')
GO
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (1, 'ID', 'Issue id', 2, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (2, 'Project', 'Project of the issue', 1, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (3, 'Issue Type', 'Issue type of the issue', 1, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (4, 'State', 'Workflow state', 1, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (5, 'Assigned To', 'User the issue is assigned to', 8, 0, 1, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (6, 'Priority', 'Priority', 1, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (7, 'Title', 'Title', 1, 0, 1, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (8, 'Description', 'Description', 6, 0, 1, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (9, 'Created By', 'User who created the issue', 8, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (10, 'Created Date', 'Date the issue was created', 4, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (11, 'Rev', 'Revision', 2, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (12, 'Changed By', 'User who last changed the issue', 8, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (13, 'Changed Date', 'Date the issue was last changed', 4, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (14, 'Comment', 'Comments', 6, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (15, 'Originated Email', 'E-mail address the issue originated from', 1, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (16, 'Attached File Count', 'Number of attached files', 2, 0, 1, 0)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (17, 'Closed By', 'User who closed the issue', 8, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (18, 'Closed Date', 'Date the issue was closed', 4, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (19, 'Resolved By', 'User who resolved the issue', 8, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (20, 'Resolved Date', 'Date the issue was resolved', 4, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (21, 'Activated By', 'User who activated the issue', 8, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (22, 'Activated Date', 'Date the issue was activated', 4, 0, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (23, 'Estimated Work', 'Estimated work in hours', 3, 2, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (24, 'Actual Work', 'Actual work in hours', 3, 2, 2, 1)
INSERT INTO [dbo].[ITA_Field] ([FieldId], [Name], [Description], [DataType], [DigitNum], [FieldCategory], [CanAddRules]) VALUES (25, 'Reason', 'Reason', 1, 0, 2, 1)
GO
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('DefaultImage', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('View', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('Configure', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('Update', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('Copy', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('Delete', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('External', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('Guest', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
INSERT INTO [dbo].[ITA_Images] ([ImageName], [ImageData]) VALUES ('Internal', 'R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7')
GO
INSERT INTO [dbo].[ITA_Project] ([ProjectId], [ProjectName], [Description], [IsActive], [IsTemplate]) VALUES (1, 'Team Project Template', 'Template for team projects', 1, 1)
INSERT INTO [dbo].[ITA_Project] ([ProjectId], [ProjectName], [Description], [IsActive], [IsTemplate]) VALUES (2, 'Agile Team Project Template', 'Template for agile team projects', 1, 1)
GO
INSERT INTO [dbo].[ITA_ProjectPermission] ([ProjectPermissionId], [Permission], [UserOrGroupId], [IsUser], [ProjectId]) VALUES (1, 31, 2, 0, 1)
INSERT INTO [dbo].[ITA_ProjectPermission] ([ProjectPermissionId], [Permission], [UserOrGroupId], [IsUser], [ProjectId]) VALUES (2, 31, 2, 0, 2)
GO
INSERT INTO [dbo].[ITA_IssueType] ([IssueTypeId], [IssueTypeName], [Description], [ProjectId]) VALUES (1, 'Bug', 'Bug', 1)
INSERT INTO [dbo].[ITA_IssueType] ([IssueTypeId], [IssueTypeName], [Description], [ProjectId]) VALUES (2, 'Task', 'Task', 2)
GO
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (1, 1, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (2, 2, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (3, 3, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (4, 4, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (5, 5, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (6, 7, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (7, 8, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (8, 9, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (9, 10, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (10, 11, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (11, 12, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (12, 13, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (13, 14, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (14, 16, 1, 1, 1)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (15, 1, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (16, 2, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (17, 3, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (18, 4, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (19, 5, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (20, 7, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (21, 8, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (22, 9, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (23, 10, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (24, 11, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (25, 12, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (26, 13, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (27, 14, 1, 2, 2)
INSERT INTO [dbo].[ITA_FieldConfiguration] ([FieldConfigurationId], [FieldId], [FromType], [IssueTypeOrStateOrTransitionId], [IssueTypeId]) VALUES (28, 16, 1, 2, 2)
GO
INSERT INTO [dbo].[ITA_WorkflowState] ([WorkflowStateId], [IssueTypeId], [StateName]) VALUES (1, 1, 'Active')
INSERT INTO [dbo].[ITA_WorkflowState] ([WorkflowStateId], [IssueTypeId], [StateName]) VALUES (2, 1, 'Resolved')
INSERT INTO [dbo].[ITA_WorkflowState] ([WorkflowStateId], [IssueTypeId], [StateName]) VALUES (3, 1, 'Closed')
INSERT INTO [dbo].[ITA_WorkflowState] ([WorkflowStateId], [IssueTypeId], [StateName]) VALUES (4, 2, 'Active')
INSERT INTO [dbo].[ITA_WorkflowState] ([WorkflowStateId], [IssueTypeId], [StateName]) VALUES (5, 2, 'Resolved')
INSERT INTO [dbo].[ITA_WorkflowState] ([WorkflowStateId], [IssueTypeId], [StateName]) VALUES (6, 2, 'Closed')
GO
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (1, 1, 'New', 0, 1)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (2, 1, 'Resolve', 1, 2)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (3, 1, 'Close', 2, 3)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (4, 1, 'Reactivate', 3, 1)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (5, 2, 'New', 0, 4)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (6, 2, 'Resolve', 4, 5)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (7, 2, 'Close', 5, 6)
INSERT INTO [dbo].[ITA_WorkflowTransition] ([WorkflowTransitionId], [IssueTypeId], [TransitionName], [OrigWorkflowStateId], [DestWorkflowStateId]) VALUES (8, 2, 'Reactivate', 6, 4)
GO
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (1, 1, 7, 0, 0, 0, 0, 0, 0)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (2, 1, 4, 0, 0, 1, 7, 1, 20)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (3, 1, 4, 0, 1, 2, 4, 1, 20)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (4, 1, 4, 0, 2, 2, 5, 1, 20)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (5, 1, 4, 0, 0, 3, 8, 1, 60)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (6, 1, 2, 1, 0, 0, 0, 0, 0)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (7, 1, 6, 0, 1, 0, 0, 7, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (8, 1, 6, 0, 2, 0, 0, 5, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (9, 1, 6, 0, 3, 0, 0, 4, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (10, 1, 6, 0, 4, 0, 0, 8, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (11, 2, 7, 0, 0, 0, 0, 0, 0)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (12, 2, 4, 0, 0, 1, 7, 1, 20)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (13, 2, 4, 0, 1, 2, 4, 1, 20)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (14, 2, 4, 0, 2, 2, 5, 1, 20)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (15, 2, 4, 0, 0, 3, 8, 1, 60)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (16, 2, 2, 11, 0, 0, 0, 0, 0)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (17, 2, 6, 0, 1, 0, 0, 7, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (18, 2, 6, 0, 2, 0, 0, 5, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (19, 2, 6, 0, 3, 0, 0, 4, 200)
INSERT INTO [dbo].[ITA_LayoutControl] ([LayoutControlId], [IssueTypeId], [LayoutControlType], [ParentLayoutControlId], [X_Position], [Y_Position], [FieldId], [FieldControlType], [Height]) VALUES (20, 2, 6, 0, 4, 0, 0, 8, 200)
GO
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (1, 1, 2, 'Issue Created', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (2, 1, 3, 'Issue Changed', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (3, 1, 4, 'Issue State Changed', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (4, 1, 5, 'Issue Commented', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (5, 2, 2, 'Issue Created', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (6, 2, 3, 'Issue Changed', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (7, 2, 4, 'Issue State Changed', 1, 0)
INSERT INTO [dbo].[ITA_Notification] ([NotificationId], [IssueTypeId], [EventType], [EventName], [IsHTML], [IsIncludeComment]) VALUES (8, 2, 5, 'Issue Commented', 1, 0)
GO
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Project', 2)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_IssueType', 2)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Field', 100)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_FieldConfiguration', 28)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_WorkflowState', 6)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_WorkflowTransition', 8)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_TransitionPermission', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Rule', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Rule_AllowedValue', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Rule_AllowedValue_User', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_LayoutControl', 20)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Notification', 8)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Notification_Detail', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_NotificationReceiver', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_GlobalPermissionAssignment', 1)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_ProjectPermission', 2)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Query', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_QueryCondition', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_QueryOrder', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_QueryDisplayColumn', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_Favorite', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_UserIssueType', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_SmtpServer', 0)
INSERT INTO [dbo].[ITA_Sequences] ([TableName], [MaxSequenceId]) VALUES ('ITA_License', 1)
GO
