using System;
using Xunit;
using static SharedKernel.Workflow.Enums.MainRequestType;

namespace Workflow.Tests
{
    public class SyncWithPayRollRepoTests
    {
        /// <summary>
        /// Posted by request 1. MoneyCheck finds it by WebLinkSerial 1, the request code.
        /// </summary>
        private const string MoneyDetail = "7, 1, 150.5, false, 3, 0";
        private const string MoneyCheck = "Transactions WHERE WebLinkSerial = 1 AND Amount = 150.5 AND Period = 3";
        /// <summary>
        /// New contract 9 from 1 April 2026 to 31 March 2027, documented.
        /// </summary>
        private const string RenewDetail = "9, '2026-04-01', '2027-03-31', 1";
        private const string OverTimeDetail = "'17:00', '19:00', 120, 1, 'deadline'";

        public SyncWithPayRollRepoTests() => Db.Reset();

        /// <summary>
        /// Contract 1 ends 31 March 2026, the day before RenewDetail starts.
        /// </summary>
        private static void Employee() => Db.Exec(Db.Payroll,
            "INSERT INTO Employees (EmployeeCode, ContractCode, ContractDate, ContractExpireDate) VALUES (100, 1, '2025-04-01', '2026-03-31')");

        private static void Config(string key, string value) =>
            Db.Exec(Db.Workflow, "INSERT INTO ConfigParameter VALUES (@key, @value)", new { key, value });

        private static void Request(long code, int type, string detailTable, string detail, int approval = 1, int mainType = 0,
            int? canceled = null, long? cancelRequestNumber = null, int employeeCode = 100, string requestDate = "2026-03-20")
        {
            Db.Exec(Db.Workflow, "INSERT INTO WF_MasterRequests VALUES (@code, @type, @employeeCode, @date, '', @approval, @mainType, 0, @canceled, @cancelRequestNumber)",
                new { code, type, employeeCode, date = DateTime.Parse(requestDate), approval, mainType, canceled, cancelRequestNumber });
            if (detailTable != null)
                Db.Exec(Db.Workflow, $"INSERT INTO {detailTable} VALUES ({code}, {detail})");
        }

        /// <summary>
        /// A missing request also reads 0.
        /// </summary>
        private static int IsSynced(long code) =>
            Db.Scalar<int>(Db.Workflow, "SELECT IsSynced FROM WF_MasterRequests WHERE MasterRequestCode = @code", new { code });

        /// <summary>
        /// from is spliced into the SQL as is, so each check is a FROM-and-WHERE fragment.
        /// </summary>
        private static int Count(string from) => Db.Scalar<int>(Db.Payroll, "SELECT count(*) FROM " + from);

        [Theory]
        [InlineData(TimeSheet, "WF_TimeSheetRequestDetail", MoneyDetail, MoneyCheck)]
        [InlineData(Budget, "WF_BudgetRequests", MoneyDetail, MoneyCheck)]
        [InlineData(SocialCare, "WF_SocialCareRequests", MoneyDetail, MoneyCheck)]
        [InlineData(Compensation, "WF_CompensationRequests", MoneyDetail, MoneyCheck)]
        [InlineData(CompensationFinal, "WF_CompensationFinalRequests", MoneyDetail, MoneyCheck)]
        [InlineData(Penalty, "WF_PenaltyRequests", MoneyDetail, MoneyCheck)]
        [InlineData(AirTicket, "WF_AirTicketRequests", MoneyDetail, MoneyCheck)]
        [InlineData(OverTimeFinal, "WF_OverTimeFinalRequests", MoneyDetail, MoneyCheck)]
        [InlineData(RenewContract, "WF_RenewContractRequests", RenewDetail, "Employees WHERE ContractCode = 9 AND ContractDateHijri = '1447/10/13'")]
        [InlineData(BackToWork, "WF_BackToWorkRequests", "'2026-05-01'", "Employees WHERE BackToWorkDate = '2026-05-01'")]
        [InlineData(Assignment, "WF_AssignmentRequests", "4, '2026-05-01', '2026-06-01'", "Assignments WHERE SectionCode = 4 AND WebLinkSerial = 1")]
        [InlineData(Transfer, "WF_TransferRequests", "4", "Employees WHERE SectionCode = 4")]
        [InlineData(Permission, "WF_PermissionRequests", "'09:00', '10:30', 90", "Permissions WHERE PermissionDate = '2026-03-20' AND TimeTo = '10:30'")]
        [InlineData(VacationRequest, "WF_VacationRequests", "2, '2026-05-01', '2026-05-10'", "Vacations WHERE VacationTypeCode = 2 AND Serial = 1")]
        [InlineData(OverTime, "WF_OverTimeRequests", OverTimeDetail, "OverTimeRequests WHERE RequestReason = 'deadline' AND RecordAddBy = 'Web Request'")]
        [InlineData(FingerPrint, "WF_FingerPrintRequests", "'08:00', '16:00'", "FingerPrints WHERE FingerPrintDate = '2026-03-20' AND TimeOut = '16:00'")]
        [InlineData(Loan, "WF_LoanRequests", "5000, 10, '2026-05-01'", "Loans WHERE LoanAmount = 5000 AND InstallmentsCount = 10")]
        [InlineData(Promotion, "WF_PromotionRequests", "3", "Employees WHERE GradeCode = 3")]
        [InlineData(NewHire, "WF_NewHireRequests", "'New Hire', 4, 2", "Employees WHERE EmployeeCode = 101 AND HireDate = '2026-03-20'")]
        [InlineData(Resignation, "WF_ResignationRequests", "'2026-05-01'", "Employees WHERE EndServiceDate = '2026-05-01'")]
        public void EachRequestTypeWritesItsPayrollRowAndIsMarkedSynced(int type, string detailTable, string detail, string check)
        {
            Employee();
            // A new hire must not be an existing employee, so NewHire uses 101 while Employee adds
            // 100.
            Request(1, type, detailTable, detail, employeeCode: type == NewHire ? 101 : 100);
            // Request 2 matches request 1 but must stay unsynced, since only id 1 was asked for.
            Request(2, type, detailTable, detail, employeeCode: type == NewHire ? 101 : 100);

            Db.Sync(type, 1);

            Assert.Equal(1, Count(check));
            Assert.Equal((1, 0), (IsSynced(1), IsSynced(2)));
        }

        /// <summary>
        /// Without the setting the renewal runs at once. With "True" it waits for the detail's
        /// documented flag.
        /// </summary>
        [Theory]
        [InlineData(null, 0, true)]
        [InlineData("True", 0, false)]
        [InlineData("True", 1, true)]
        public void RenewalWaitsForDocumentationOnlyWhenTheSettingIsOn(string setting, int isDocumented, bool synced)
        {
            Employee();
            if (setting != null)
                Config("WF_TransferContractAfterDocumented", setting);
            Request(1, RenewContract, "WF_RenewContractRequests", $"9, '2026-04-01', '2027-03-31', {isDocumented}");

            Db.Sync(RenewContract);

            Assert.Equal(synced ? 1 : 0, IsSynced(1));
            Assert.Equal(synced ? 1 : 0, Count("Employees WHERE ContractCode = 9"));
            if (synced)
            {
                // The history row keeps the old contract, the setting, and the employee update's timestamp.
                Assert.Equal(1, Count($@"ContractsRenewal c JOIN Employees e USING (EmployeeCode)
                    WHERE c.ContractCodeOld = 1 AND c.ContractCodeNew = 9 AND c.DocumentationDone = {setting != null} AND c.MDT = e.MDT"));
            }
        }

        /// <summary>
        /// Fixed goes to FixedTransaction, a currency other than 0 moves the amount to
        /// CurrencyAmount, and from day 25 the period is the next one.
        /// </summary>
        [Theory]
        [InlineData(true, 0, null, "2026-03-20", "FixedTransaction WHERE Amount = 150.5 AND PayWay = 1")]
        [InlineData(true, 2, null, "2026-03-20", "FixedTransaction WHERE Amount = 150.5 AND CurrencyCode = 2")]
        [InlineData(false, 0, "True", "2026-03-20", "WebTransactions WHERE Amount = 150.5 AND LinkType = 164 AND Period = 3")]
        [InlineData(false, 2, null, "2026-03-20", "Transactions WHERE Amount = 0 AND CurrencyAmount = 150.5 AND CurrencyCode = 2")]
        [InlineData(false, 0, null, "2026-03-25", "Transactions WHERE Period = 4 AND PYear = 2026")]
        [InlineData(false, 0, null, "2026-12-26", "Transactions WHERE Period = 1 AND PYear = 2027")]
        public void TimeSheetPostsToItsTableInItsPeriod(bool isFixed, int currency, string webTransaction, string requestDate, string check)
        {
            if (webTransaction != null)
                Config("SyncUsedWebTransaction", webTransaction);
            Request(1, TimeSheet, "WF_TimeSheetRequestDetail", $"7, 1, 150.5, {isFixed}, 3, {currency}", requestDate: requestDate);

            Db.Sync(TimeSheet);

            Assert.Equal(1, Count(check));
            Assert.Equal(1, IsSynced(1));
        }

        [Fact]
        public void ASecondRunPostsNothingTwice()
        {
            Request(1, TimeSheet, "WF_TimeSheetRequestDetail", MoneyDetail);
            Db.Sync(TimeSheet);
            // The second run finds nothing unsynced.
            Db.Sync(TimeSheet);
            // Marked unsynced again, the request finds its transaction posted and stays unsynced.
            Db.Exec(Db.Workflow, "UPDATE WF_MasterRequests SET IsSynced = 0");
            Db.Sync(TimeSheet);

            Assert.Equal(1, Count("Transactions"));
            Assert.Equal(0, IsSynced(1));
        }

        [Theory]
        [InlineData("1", 10)]
        [InlineData("0", 1)]
        public void TheOvertimeSettingChoosesTheTarget(string setting, int tenOverTimeOrOneRequest)
        {
            Config("WFOvertimeTable", setting);
            Request(1, OverTime, "WF_OverTimeRequests", OverTimeDetail);

            Db.Sync(OverTime, 1);

            // Weighting by 10 tells the two targets apart: 10 means OverTime, 1 means
            // OverTimeRequests.
            Assert.Equal(tenOverTimeOrOneRequest, 10 * Count("OverTime WHERE OverTimeDate = '2026-03-20' AND OvertimeTypeCode = 1") + Count("OverTimeRequests"));
        }

        [Fact]
        public void CancellingABudgetRequestReversesItsWebTransaction()
        {
            Config("SyncUsedWebTransaction", "True");
            Request(1, Budget, "WF_BudgetRequests", MoneyDetail);
            Db.Sync(Budget, 1);
            // Request 2 cancels request 1, which points to it through CancelRequestNumber.
            Request(2, Budget, null, null, mainType: 1);
            Db.Exec(Db.Workflow, "UPDATE WF_MasterRequests SET CancelRequestNumber = 2 WHERE MasterRequestCode = 1");

            Db.Sync(Budget, 2, 1);
            // Running the cancellation twice still posts one reversal, as the count of 2 shows.
            Db.Sync(Budget, 2, 1);

            // The reversal negates the amount and links back to request 1 through LinkSerial.
            Assert.Equal(1, Count("WebTransactions WHERE Serial = 2 AND LinkSerial = 1 AND Amount = -150.5 AND WebLinkSerial = 2 AND BandCode = 7"));
            Assert.Equal(2, Count("WebTransactions"));
            Assert.Equal(1, IsSynced(2));
        }

        /// <summary>
        /// Each row breaks one rule: not approved, canceled, pointing to a cancelling request,
        /// mainType not matching, or employee missing.
        /// </summary>
        [Theory]
        [InlineData(0, null, null, 0, true)]
        [InlineData(1, 1, null, 0, true)]
        [InlineData(1, null, 5L, 0, true)]
        [InlineData(1, null, null, 1, true)]
        [InlineData(1, null, null, 0, false)]
        public void RequestsThatMayNotSyncAreLeftAlone(int approval, int? canceled, long? cancelRequestNumber, byte mainType, bool employeeExists)
        {
            if (employeeExists)
                Employee();
            Request(1, Transfer, "WF_TransferRequests", "4", approval, canceled: canceled, cancelRequestNumber: cancelRequestNumber);

            Db.Sync(Transfer, 1, mainType);

            Assert.Equal(0, IsSynced(1));
            Assert.Equal(0, Count("Employees WHERE SectionCode = 4"));
        }

        [Fact]
        public void AFailureIsLoggedInSyncLogException()
        {
            // A setting that is neither True nor False can't be read, so the renewal throws.
            Config("WF_TransferContractAfterDocumented", "maybe");
            Request(1, RenewContract, "WF_RenewContractRequests", RenewDetail);

            // The failure is caught and logged. Sync does not throw.
            Db.Sync(RenewContract, 1);

            Assert.Equal(1, Db.Scalar<int>(Db.Workflow, "SELECT count(*) FROM WF_SyncLogException WHERE RequestTypeCode = @RenewContract AND RequestId = 1",
                new { RenewContract }));
            Assert.Equal(0, IsSynced(1));
        }
    }
}
