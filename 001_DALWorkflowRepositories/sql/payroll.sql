-- The payroll tables that the sync writes. Flags written from a C# bool are boolean.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE FUNCTION dbo.isnull(anyelement, anyelement) RETURNS anyelement
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';

CREATE TABLE dbo.MainParameters (ParameterName varchar(100) PRIMARY KEY, ParameterValue int);

CREATE TABLE dbo.Employees (
    EmployeeCode int PRIMARY KEY, EmployeeName varchar(200), SectionCode int, GradeCode int,
    ContractCode int, ContractDate timestamp, ContractExpireDate timestamp, ContractDateHijri varchar(10),
    ContractExpireDateHijri varchar(10), HireDate timestamp, BackToWorkDate timestamp, EndServiceDate timestamp, MDT timestamp);

CREATE TABLE dbo.ContractsRenewal (
    Serial int PRIMARY KEY, EmployeeCode int, ContractCodeOld int, ContractDateOld timestamp, ContractExpireDateOld timestamp,
    ContractCodeNew int, ContractDateNew timestamp, ContractExpireDateNew timestamp, MDT timestamp, DocumentationDone boolean);

CREATE TABLE dbo.FixedTransaction (
    Serial int PRIMARY KEY, EmployeeCode int, Amount double precision, BandCode int, PayWay smallint, Comment varchar(200),
    AddBy varchar(50), CalculateType int, SpecialCostCenter int, MDT timestamp, CurrencyCode int);

CREATE TABLE dbo.WebTransactions (
    Serial int PRIMARY KEY, EmployeeCode int, PYear smallint, Period smallint, Amount double precision, BandCode int,
    PayWay smallint, LinkSerial int, TransactionDate timestamp, Comment varchar(200), AddBy varchar(50), CalculateType int,
    MDT timestamp, WebLinkSerial bigint, SpecialCostCenter int, CalculateNumber int, LinkType int, CurrencyCode int,
    CurrencyAmount double precision);

CREATE TABLE dbo.Transactions (LIKE dbo.WebTransactions INCLUDING ALL);
ALTER TABLE dbo.Transactions DROP COLUMN LinkType;

CREATE TABLE dbo.OverTimeRequests (
    Serial int PRIMARY KEY, EmployeeCode int, RequestDate timestamp, RequestDateHijri varchar(10), RequestReason varchar(500),
    MinutesCount int, RequesStatus int, StepNumber int, TrackCode int, RecordAddBy varchar(50), RecordAddDate timestamp,
    RecordLastChangeBy varchar(50), RecordChangeDate timestamp, AddDateHijri varchar(10), Approved1 boolean,
    Approved1UserFullName varchar(200), Approved1Date timestamp, Approved1DateHijri varchar(10), Approved1Comment varchar(500),
    Approved2 boolean, Approved2UserFullName varchar(200), Approved2Date timestamp, Approved2DateHijri varchar(10),
    Approved2Comment varchar(500), TimeFrom time, TimeTo time, OvertimeTypeCode int, MinutesCountAfterFactor int,
    Cost numeric(18, 2), HoursCountAfterFactor numeric(18, 2), SectionCode int, SectionCodeRequest int);

CREATE TABLE dbo.Assignments (
    Serial int PRIMARY KEY, EmployeeCode int, SectionCode int, FromDate timestamp, ToDate timestamp, WebLinkSerial bigint, MDT timestamp);
CREATE TABLE dbo.Permissions (
    Serial int PRIMARY KEY, EmployeeCode int, PermissionDate timestamp, TimeFrom time, TimeTo time, MinutesCount int,
    WebLinkSerial bigint, MDT timestamp);
CREATE TABLE dbo.Vacations (
    Serial int PRIMARY KEY, EmployeeCode int, VacationTypeCode int, FromDate timestamp, ToDate timestamp, WebLinkSerial bigint,
    MDT timestamp);
CREATE TABLE dbo.OverTime (
    Serial int PRIMARY KEY, EmployeeCode int, OverTimeDate timestamp, TimeFrom time, TimeTo time, MinutesCount int,
    OvertimeTypeCode int, WebLinkSerial bigint, MDT timestamp);
CREATE TABLE dbo.FingerPrints (
    Serial int PRIMARY KEY, EmployeeCode int, FingerPrintDate timestamp, TimeIn time, TimeOut time, WebLinkSerial bigint, MDT timestamp);
CREATE TABLE dbo.Loans (
    Serial int PRIMARY KEY, EmployeeCode int, LoanAmount numeric(18, 2), InstallmentsCount int, StartDate timestamp,
    WebLinkSerial bigint, MDT timestamp);
