-- The tables that OverTimeRequestAppService.Get reads, named as its TableNames_* tokens.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE dbo.TableNames_WorkFlow_DefinitionType (Id int PRIMARY KEY, DefinitionTypeName text);
CREATE TABLE dbo.TableNames_WorkFlow_DefinitionInstance (
    Id int PRIMARY KEY, DefinitionName text, DefinitionTypeId int REFERENCES dbo.TableNames_WorkFlow_DefinitionType);
CREATE TABLE dbo.TableNames_WorkFlow_InstanceStatusData (
    Id int PRIMARY KEY, StatusEnum int, RequestNumber text, CurrentPositionId int, LastModifiedStatusDatTimeUtc timestamp);
CREATE TABLE dbo.TableNames_RequestsLocations (Id int PRIMARY KEY, RequestLocationName text);
CREATE TABLE dbo.TableNames_Systems_SystemsUsers (Id int PRIMARY KEY, UserName text);
CREATE TABLE dbo.TableNames_Admin_Requests (
    Id int PRIMARY KEY, WorkFlowStatusDataId int REFERENCES dbo.TableNames_WorkFlow_InstanceStatusData,
    DefinitionId int REFERENCES dbo.TableNames_WorkFlow_DefinitionInstance, RequesterPositionId int, RequestDate timestamp,
    CreatedByUserId int, Note text, RequestLocationId int, NumberOfHours numeric, WithDelegation boolean,
    ApplicationRequestId int, BeginTime time, EndTime time, OverTimeDate timestamp);
CREATE TABLE dbo.TableNames_WorkFlow_RoleInstance (
    Id int PRIMARY KEY, RelatedEntityId int, RelatedEntityTypeEnum int, RoleTypeEnum int, CurrentRelatedEntityId int);
