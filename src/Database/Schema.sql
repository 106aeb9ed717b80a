-- The tables and columns that the email data layer's queries name (SQL Server).

CREATE TABLE Email (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    SentOn DATETIME,
    MessageId NVARCHAR(998),
    ConversationId NVARCHAR(255),
    EmailFrom NVARCHAR(MAX),
    EmailTo NVARCHAR(MAX),
    Cc NVARCHAR(MAX),
    Bcc NVARCHAR(MAX),
    Subject NVARCHAR(MAX),
    ContentType NVARCHAR(255),
    BodyPlain NVARCHAR(MAX),
    BodyHtml NVARCHAR(MAX),
    Headers NVARCHAR(MAX),
    IsRemoved BIT,
    ReIndexRequired BIT
);

CREATE TABLE EmailAttachment (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    EmailId UNIQUEIDENTIFIER,
    BinaryFileId UNIQUEIDENTIFIER,
    FileName NVARCHAR(255),
    ContentId NVARCHAR(255),
    IsRemoved BIT
);

CREATE TABLE BinaryFile (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    Deleted BIT
);

CREATE TABLE ItemNew (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    ItemType NVARCHAR(50),
    ItemId UNIQUEIDENTIFIER,
    UserId UNIQUEIDENTIFIER,
    Direction NVARCHAR(50),
    IsKnown BIT,
    IsRead BIT,
    IsRemoved BIT,
    Timestamp DATETIME,
    IndexField INT
);

CREATE TABLE ItemRelation (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    LeftType NVARCHAR(50),
    LeftId UNIQUEIDENTIFIER,
    RightType NVARCHAR(50),
    RightId UNIQUEIDENTIFIER,
    Direction NVARCHAR(50),
    Type NVARCHAR(50),
    Status NVARCHAR(50),
    IsRemoved BIT
);

CREATE TABLE OpportunityToEmail (
    OpportunityId UNIQUEIDENTIFIER,
    EmailId UNIQUEIDENTIFIER
);

CREATE TABLE CaseToEmail (
    CaseId UNIQUEIDENTIFIER,
    EmailId UNIQUEIDENTIFIER
);

CREATE TABLE BulkEmail (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    Name NVARCHAR(255),
    OwnerId UNIQUEIDENTIFIER,
    OrganizationId UNIQUEIDENTIFIER,
    SubType NVARCHAR(50),
    ApprovalStatus NVARCHAR(50),
    IsApproved BIT,
    BodyHtml NVARCHAR(MAX),
    Attachments NVARCHAR(MAX),
    Contacts NVARCHAR(MAX),
    Mappings NVARCHAR(MAX),
    MetadataDefinitionSetId UNIQUEIDENTIFIER,
    MetadataSetGroupingFlags INT,
    MetadataValue NVARCHAR(MAX),
    SourceBulkEmailId UNIQUEIDENTIFIER,
    OriginalDataId UNIQUEIDENTIFIER,
    SyncId UNIQUEIDENTIFIER,
    SyncedOn DATETIME,
    RevisionIdOnPublish UNIQUEIDENTIFIER,
    RevisionId UNIQUEIDENTIFIER,
    Time DATETIME,
    CreatedBy UNIQUEIDENTIFIER,
    CreatedOn DATETIME,
    ModifiedBy UNIQUEIDENTIFIER,
    ModifiedOn DATETIME,
    IsRemoved BIT
);

CREATE TABLE ItemTag (
    ItemId UNIQUEIDENTIFIER,
    ItemType NVARCHAR(50),
    TagId UNIQUEIDENTIFIER
);

CREATE TABLE BulkEmailSent (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    BulkEmailId UNIQUEIDENTIFIER,
    EntityType NVARCHAR(50),
    EntityId UNIQUEIDENTIFIER,
    ToEmailId NVARCHAR(255),
    ThreadId NVARCHAR(255),
    MessageId NVARCHAR(998),
    TaskId UNIQUEIDENTIFIER,
    IsSent BIT,
    IsBounced BIT,
    IsOptedOut BIT,
    IsReplied BIT,
    ReIndexRequired BIT,
    IndexField INT
);

CREATE TABLE BulkEmailTask (
    TaskId UNIQUEIDENTIFIER
);

CREATE TABLE Task (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    Status NVARCHAR(50)
);

CREATE TABLE [User] (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    Name NVARCHAR(255)
);

CREATE TABLE OrganizationAddress (
    OrganizationId UNIQUEIDENTIFIER,
    OrganizationName NVARCHAR(255),
    OrganizationAddress NVARCHAR(255),
    OrganizationAddress2 NVARCHAR(255),
    OrganizationAddress3 NVARCHAR(255),
    OrganizationAddress4 NVARCHAR(255),
    CompanyUrl NVARCHAR(255),
    CompanyUrl2 NVARCHAR(255),
    RegistrationNumber NVARCHAR(255),
    RegisteredOffice NVARCHAR(255),
    ValueAddedTaxNumber NVARCHAR(255),
    ServiceTaxNumber NVARCHAR(255),
    GoodsAndServicesTaxNumber NVARCHAR(255),
    IndustryTaxNumber NVARCHAR(255)
);

CREATE TABLE EmailSyncExclusion (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    UserId UNIQUEIDENTIFIER,
    EntityId UNIQUEIDENTIFIER,
    ExcludeAdd BIT,
    ExcludeUpdate BIT,
    ExcludeDelete BIT,
    IsRemoved BIT
);

CREATE TABLE EmailSyncOutlookExclusion (
    Id UNIQUEIDENTIFIER PRIMARY KEY,
    UserId UNIQUEIDENTIFIER,
    EntityId UNIQUEIDENTIFIER,
    ExcludeAdd BIT,
    ExcludeUpdate BIT,
    ExcludeDelete BIT,
    IsRemoved BIT
);
