-- Hosted database (hosted mode, Framework/CommonHosted.cs): the organisations served by one site, each
-- with its own ITA database named ITA<OrganizationID> on the server DBServerIP; the login lockout settings;
-- the mail queue and the SMTP server of the hosted service.
CREATE TABLE [dbo].[tbSystemConfiguration] (
    [SystemConfigurationId] int NOT NULL PRIMARY KEY,
    [HowManyFailedLogInTimesWillLockAccount] int NOT NULL,
    [LockTime] int NOT NULL
)
GO
CREATE TABLE [dbo].[tbOrganization] (
    [OrganizationID] bigint NOT NULL PRIMARY KEY,
    [Email] nvarchar(256) NOT NULL,
    [CompanyName] nvarchar(256) NULL
)
GO
CREATE TABLE [dbo].[tbITAOrganization] (
    [OrganizationID] bigint NOT NULL PRIMARY KEY,
    [IsActive] bit NOT NULL,
    [IsDBDelete] bit NOT NULL,
    [DBServerIP] nvarchar(256) NOT NULL,
    [LastAttemptedLoginTime] datetime NULL
)
GO
CREATE TABLE [dbo].[tbIssueEmailLog] (
    [EmailLogId] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ToAddresses] nvarchar(64) NULL,
    [CCAddresses] nvarchar(256) NULL,
    [Subject] nvarchar(3000) NULL,
    [Body] ntext NULL,
    [BodyFormat] bit NULL,
    [Priority] int NULL,
    [FailTimes] int NULL,
    [Status] int NULL,
    [Type] int NULL,
    [CreateDate] datetime NULL,
    [AttachmentType] int NULL,
    [AttachmentContent] ntext NULL,
    [OrganizationID] bigint NULL,
    [ProductID] int NULL,
    [EventID] int NULL
)
GO
CREATE TABLE [dbo].[tbSmtpServer] (
    [SmtpServerId] int NOT NULL PRIMARY KEY,
    [SmtpServerName] nvarchar(256) NULL,
    [ServerPort] int NULL,
    [ReturnAddress] nvarchar(256) NULL,
    [UserName] nvarchar(256) NULL,
    [Password] nvarchar(256) NULL,
    [ConnectionTimeOut] int NULL,
    [ServerInterval] int NULL,
    [AuthenticationType] int NULL,
    [SenderName] nvarchar(256) NULL,
    [MaxFailTimes] int NULL
)
GO
INSERT INTO [dbo].[tbSystemConfiguration] ([SystemConfigurationId], [HowManyFailedLogInTimesWillLockAccount], [LockTime]) VALUES (1, 5, 30)
GO
