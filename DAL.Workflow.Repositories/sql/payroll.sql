-- The payroll tables that the sync writes. Flags written from a C# bool are boolean.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE FUNCTION dbo.isnull(anyelement, anyelement) RETURNS anyelement
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';

CREATE TABLE dbo.MainParameters (ParameterName text PRIMARY KEY, ParameterValue int);

CREATE TABLE dbo.Employees (
    EmployeeCode int PRIMARY KEY, EmployeeName text, SectionCode int, GradeCode int,
    ContractCode int, ContractDate timestamp, ContractExpireDate timestamp, ContractDateHijri text,
    ContractExpireDateHijri text, HireDate timestamp, BackToWorkDate timestamp, EndServiceDate timestamp, MDT timestamp);

CREATE TABLE dbo.ContractsRenewal (
    Serial int PRIMARY KEY, EmployeeCode int, ContractCodeOld int, ContractDateOld timestamp, ContractExpireDateOld timestamp,
    ContractCodeNew int, ContractDateNew timestamp, ContractExpireDateNew timestamp, MDT timestamp, DocumentationDone boolean);

CREATE TABLE dbo.FixedTransaction (
    Serial int PRIMARY KEY, EmployeeCode int, Amount double precision, BandCode int, PayWay smallint, Comment text,
    AddBy text, CalculateType int, SpecialCostCenter int, MDT timestamp, CurrencyCode int);

CREATE TABLE dbo.WebTransactions (
    Serial int PRIMARY KEY, EmployeeCode int, PYear smallint, Period smallint, Amount double precision, BandCode int,
    PayWay smallint, LinkSerial int, TransactionDate timestamp, Comment text, AddBy text, CalculateType int,
    MDT timestamp, WebLinkSerial bigint, SpecialCostCenter int, CalculateNumber int, LinkType int, CurrencyCode int,
    CurrencyAmount double precision);

CREATE TABLE dbo.Transactions (LIKE dbo.WebTransactions INCLUDING ALL);
ALTER TABLE dbo.Transactions DROP COLUMN LinkType;

CREATE TABLE dbo.OverTimeRequests (
    Serial int PRIMARY KEY, EmployeeCode int, RequestDate timestamp, RequestDateHijri text, RequestReason text,
    MinutesCount int, RequesStatus int, StepNumber int, TrackCode int, RecordAddBy text, RecordAddDate timestamp,
    RecordLastChangeBy text, RecordChangeDate timestamp, AddDateHijri text, Approved1 boolean,
    Approved1UserFullName text, Approved1Date timestamp, Approved1DateHijri text, Approved1Comment text,
    Approved2 boolean, Approved2UserFullName text, Approved2Date timestamp, Approved2DateHijri text,
    Approved2Comment text, TimeFrom time, TimeTo time, OvertimeTypeCode int, MinutesCountAfterFactor int,
    Cost numeric, HoursCountAfterFactor numeric, SectionCode int, SectionCodeRequest int);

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
    Serial int PRIMARY KEY, EmployeeCode int, LoanAmount numeric, InstallmentsCount int, StartDate timestamp,
    WebLinkSerial bigint, MDT timestamp);
