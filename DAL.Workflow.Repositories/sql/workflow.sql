-- The workflow tables that the payroll sync reads. Flags that the SQL compares with =0/=1 are int.
CREATE SCHEMA IF NOT EXISTS dbo;

CREATE TABLE dbo.ConfigParameter (ConfigKey text PRIMARY KEY, ConfigValue text);

CREATE TABLE dbo.WF_SyncLogException (
    Id serial PRIMARY KEY, RequestTypeCode int, RequestId bigint, Exception text, CreationDate timestamp);

CREATE TABLE dbo.WF_MasterRequests (
    MasterRequestCode bigint PRIMARY KEY, RequestTypeCode int NOT NULL, EmployeeCode int NOT NULL,
    RequestDate timestamp NOT NULL, RequestDateHijri text, DepartmentApproval int NOT NULL DEFAULT 0,
    MainType int NOT NULL DEFAULT 0, IsSynced int NOT NULL DEFAULT 0, Canceled int, CancelRequestNumber bigint);

CREATE TABLE dbo.WF_RenewContractRequests (
    MasterRequestCode bigint PRIMARY KEY, ContractCode int, ContractFromDate timestamp, ContractToDate timestamp,
    IsDocumented int NOT NULL DEFAULT 0);

-- Money requests: the time sheet's detail columns.
CREATE TABLE dbo.WF_TimeSheetRequestDetail (
    MasterRequestCode bigint NOT NULL, BandCode int NOT NULL, CalculatedByCode int NOT NULL, Amount numeric NOT NULL,
    IsFixed boolean NOT NULL DEFAULT false, ClosingNumber int NOT NULL DEFAULT 0, CurrencyCode smallint NOT NULL DEFAULT 0);
CREATE TABLE dbo.WF_BudgetRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);
CREATE TABLE dbo.WF_SocialCareRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);
CREATE TABLE dbo.WF_CompensationRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);
CREATE TABLE dbo.WF_CompensationFinalRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);
CREATE TABLE dbo.WF_PenaltyRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);
CREATE TABLE dbo.WF_AirTicketRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);
CREATE TABLE dbo.WF_OverTimeFinalRequests (LIKE dbo.WF_TimeSheetRequestDetail INCLUDING DEFAULTS);

-- Record requests.
CREATE TABLE dbo.WF_BackToWorkRequests (MasterRequestCode bigint PRIMARY KEY, BackToWorkDate timestamp);
CREATE TABLE dbo.WF_AssignmentRequests (MasterRequestCode bigint PRIMARY KEY, SectionCode int, FromDate timestamp, ToDate timestamp);
CREATE TABLE dbo.WF_TransferRequests (MasterRequestCode bigint PRIMARY KEY, SectionCode int);
CREATE TABLE dbo.WF_PermissionRequests (MasterRequestCode bigint PRIMARY KEY, TimeFrom time, TimeTo time, MinutesCount int);
CREATE TABLE dbo.WF_VacationRequests (MasterRequestCode bigint PRIMARY KEY, VacationTypeCode int, FromDate timestamp, ToDate timestamp);
CREATE TABLE dbo.WF_OverTimeRequests (
    MasterRequestCode bigint PRIMARY KEY, TimeFrom time, TimeTo time, MinutesCount int, OvertimeTypeCode int, RequestReason text);
CREATE TABLE dbo.WF_FingerPrintRequests (MasterRequestCode bigint PRIMARY KEY, TimeIn time, TimeOut time);
CREATE TABLE dbo.WF_LoanRequests (MasterRequestCode bigint PRIMARY KEY, LoanAmount numeric, InstallmentsCount int, StartDate timestamp);
CREATE TABLE dbo.WF_PromotionRequests (MasterRequestCode bigint PRIMARY KEY, GradeCode int);
CREATE TABLE dbo.WF_NewHireRequests (MasterRequestCode bigint PRIMARY KEY, EmployeeName text, SectionCode int, ContractCode int);
CREATE TABLE dbo.WF_ResignationRequests (MasterRequestCode bigint PRIMARY KEY, LastWorkingDate timestamp);
