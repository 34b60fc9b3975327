-- The SMS module's tables (SQL Server), in their plainest form.
create table System_Users (UserID bigint primary key, UserName varchar(50))
create table System_ParamValue (ParamTypeID int, ParamValueID int, ParamValue int, ParamValueName varchar(50))
create table System_Action (MessageTemplate bigint)
create table CRM_HouseInfo (ID bigint identity(1,1) primary key, HouseName varchar(100), ResName varchar(100), AncestorID varchar(500))
create table Wygl_Tenement_CustomerInfo (ID bigint identity(1,1) primary key, CustomerName varchar(100))
create table Wygl_Tenement_Sales (CustomerID varchar(20), HouseID bigint)
create table Wygl_Tenement_IndividualInfo (CustomerID bigint, CustomerSurName varchar(50), CustomerFirstName varchar(50),
    MobilePhone varchar(50), Pas varchar(50))
create table CRM_TemplateType (ID int identity(1,1) primary key, TemplateTypeName varchar(50))
create table CRM_Template (ID bigint identity(1,1) primary key, TemplateType int, TemplateName varchar(100),
    TemplateContent varchar(1000), MessageType int, BusinessType int, BusinessStepID int, BusinessUserType int,
    ExpireDate datetime, OperatorCode bigint, CreateDate datetime default getdate(), IsFinacial int default 0)
create table CRM_Batch (ID bigint identity(1,1) primary key, BatchName varchar(100), ExpireDate datetime)
create table CRM_GroupSet (ID bigint identity(1,1) primary key, GroupName varchar(100), DefineType int,
    QueryCondition varchar(4000), OperatorCode bigint, CreateTime datetime default getdate(), IsForClient int)
create table CRM_MessageInfo (ID bigint identity(1,1) primary key, TemplateID bigint, BatchID bigint, CustomerID varchar(20),
    Destination varchar(20), MessageContent varchar(1000), OperatorCode bigint, MessageStatus int, BusinessType int,
    GenerateTime datetime default getdate(), SendTime datetime)
create table CRM_MessageSend (ID bigint identity(1,1) primary key, MessageID bigint, Destination varchar(20),
    MessageContent varchar(1000), BusinessID bigint, BusinessType int, LinkName varchar(200), OperateUserID bigint,
    CreateUserID bigint, PrecinctID bigint, MessageStatus int, ReadStatus int, ResponseValue varchar(200),
    SendTime datetime default getdate())
create table CRM_MessageBack (ID bigint identity(1,1) primary key, BackSource varchar(20), BackTime datetime default getdate(),
    BackContent varchar(1000), MessageType int)
create table MSG_PayHistory (ID bigint identity(1,1) primary key, PayCode varchar(1000), PayNum bigint, ActionUserID bigint,
    PayDate datetime default getdate())
create table MSG_CompanyInfo (PayNum bigint, PowerNum bigint, PowerCode varchar(1000), SysPowerNum bigint, LastPayDate datetime)
GO
create procedure CRM_Template_GetList
    @TemplateType int = null
as
select a.*, b.TemplateTypeName
from CRM_Template a
left join CRM_TemplateType b on b.ID = a.TemplateType
where a.IsFinacial = 0 and a.TemplateType = isnull(@TemplateType, a.TemplateType)
order by a.ID desc
GO
