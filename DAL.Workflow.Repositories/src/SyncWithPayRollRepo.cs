/*
 * Copies approved workflow requests into payroll tables. SyncRequestWithPayRoll switches on the
 * request type and calls a per-type method. Most of these read the approved, unsynced rows from
 * the workflow database, write each row to payroll inside its own TransactionScope, and set
 * IsSynced on the master request only after that scope commits. Money requests go through
 * SyncMonthlyEffectsRequests, which works out a pay period and writes a fixed, web or standard
 * transaction row. Record requests run one insert or employee update each. New serials are the
 * table's maximum plus one. Exceptions from the dispatch are written to WF_SyncLogException.
 */
using DAL.Workflow.ApplicationContext;
using Dapper;
using DALTATO.Dapper;
using SharedKernel.Global.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Transactions;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using SharedKernel.Workflow.Enums;


namespace DAL.Workflow.Repositories
{
    public partial class SyncWithPayRollRepo : ISyncWithPayRollRepo, IDisposable
    {
        public void Dispose()
        {
            // Standard dispose pattern; suppressing finalization is harmless even though this
            // class declares no finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose calls this with true; a derived class can override it to add its own cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released when called with false, since the context is a managed object.
            if (!disposing)
            {
                return;
            }

            if (_context == null)
            {
                return;
            }
            _context.Dispose();
            // Clearing the field makes a second Dispose call a no-op instead of disposing the
            // context twice.
            _context = null;
        }

        private static int SaveOverTimeSymphonyRequest(OverTimeRequestModel overTimeRequest, IDbConnection db)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO dbo.OverTimeRequests ");
            sql.Append("(Serial, EmployeeCode, RequestDate, RequestDateHijri, RequestReason, MinutesCount, RequesStatus, StepNumber, ");
            sql.Append("TrackCode, RecordAddBy, RecordAddDate, RecordLastChangeBy, RecordChangeDate, AddDateHijri, Approved1, ");
            sql.Append("Approved1UserFullName, Approved1Date, Approved1DateHijri, Approved1Comment, Approved2, Approved2UserFullName, ");
            sql.Append("Approved2Date, Approved2DateHijri, Approved2Comment, TimeFrom, TimeTo, OvertimeTypeCode, MinutesCountAfterFactor, ");
            sql.Append("Cost, HoursCountAfterFactor, SectionCode, SectionCodeRequest) ");
            sql.Append("VALUES (@Serial, @EmployeeCode, @RequestDate, @RequestDateHijri, @RequestReason, @MinutesCount, @RequesStatus, @StepNumber, ");
            sql.Append("@TrackCode, @RecordAddBy, @RecordAddDate, @RecordLastChangeBy, @RecordChangeDate, @AddDateHijri, @Approved1, ");
            sql.Append("@Approved1UserFullName, @Approved1Date, @Approved1DateHijri, @Approved1Comment, @Approved2, @Approved2UserFullName, ");
            sql.Append("@Approved2Date, @Approved2DateHijri, @Approved2Comment, @TimeFrom, @TimeTo, @OvertimeTypeCode, @MinutesCountAfterFactor, ");
            sql.Append("@Cost, @HoursCountAfterFactor, @SectionCode, @SectionCodeRequest)");


            // Dapper binds each @name to the same-named property of overTimeRequest and returns
            // the affected row count.
            return db.Execute(sql.ToString(), overTimeRequest);
        }

        /// <summary>
        /// The context is owned from here on and disposed by Dispose.
        /// </summary>
        public SyncWithPayRollRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// connectionString is the workflow database, which supplies the requests and config values
        /// and receives the sync log. payrollConnectionString is the database the rows are written
        /// to. mainType is compared with MainRequestMainType values. A requestType that matches no
        /// case does nothing.
        /// </summary>
        public void SyncRequestWithPayRoll(int requestType, string connectionString, string payrollConnectionString, byte mainType, long requestId = 0)
        {
            // The try wraps the whole dispatch, so an exception partway through a request loop
            // stops the remaining requests of that call. Requests already committed stay committed
            // and marked as synced.
            try
            {
                // Cases compare against MainRequestType constants. The methods that take no
                // mainType run whichever main type is passed, but their queries still select only
                // MainType=0 rows.
                switch (requestType)
                {
                    // Budget is the only type checked here for requestId > 0; with requestId 0 or
                    // another mainType nothing is synced.
                    case MainRequestType.Budget: //66
                        //Insert
                        if (mainType == (byte)MainRequestMainType.Request && requestId > 0)
                            SaveBudgetRequest(requestId, connectionString, payrollConnectionString);
                        //Cancel
                        else if (mainType == (byte)MainRequestMainType.CancelRequest && requestId > 0)
                            CancelBudgetRequest(requestId, connectionString, payrollConnectionString);
                        break;
                    case MainRequestType.BackToWork:
                        SaveBackToWorkRequest(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.SocialCare:
                        SaveSocialCareRequest(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.Assignment:
                        SaveAssignmentRequest(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.Transfer:
                        SaveTransferRequest(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.TimeSheet:
                        SaveTimeSheetRequest(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.RenewContract:
                        SaveRenewContractRequest(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.Permission:
                        SyncPermissionRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.VacationRequest:
                        SyncVacationRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        break;

                    // The config value selects between two overtime targets; only the exact string
                    // "1" picks the first, and a missing row (null) or any other value picks the
                    // second.
                    case MainRequestType.OverTime:
                        // The config key is the enum member's name, so renaming WFOvertimeTable
                        // changes which row is looked up.
                        var query = " Select ConfigValue from ConfigParameter where configkey=" + "'" +
                                    Convert.ToString(ConfigParametersKeys.WFOvertimeTable) + "'";

                        var res = DapperDataLayer.Query<string>(connectionString, query).FirstOrDefault();
                        if (res == "1")
                        {
                            // This target checks mainType and returns at once for cancellation
                            // calls.
                            SyncOverTimeRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        else
                        {
                            // This target takes no mainType. GetApprovedRequests still limits it
                            // to MainType=0 rows.
                            SyncOverTimeSymphonyRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }

                        break;
                    // OverTimeFinal is synced as a money request through the monthly-effects path,
                    // not through either overtime target.
                    case MainRequestType.OverTimeFinal:
                        SyncOverTimeFinalRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        break;
                    case MainRequestType.FingerPrint:
                        SyncFingerPrintRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.Compensation:
                        SyncCompensationRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.CompensationFinal:
                        SyncCompensationFinalRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.Loan:
                        SyncLoanRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.Penalty:
                        SyncPenaltyRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.Promotion:
                        SyncPromotionRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.AirTicket:
                        SyncAirTicketRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.NewHire:
                        SyncNewHireRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                    case MainRequestType.Resignation:
                        SyncResignationRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        break;
                }
            }
            catch (Exception exc)
            {
                // The log row keeps only the exception message, without the stack trace or inner
                // exceptions. CreationDate is local server time.
                SyncLogException syncLogException = new SyncLogException();
                syncLogException.Exception = exc.Message;
                syncLogException.RequestTypeCode = requestType;
                syncLogException.RequestId = requestId;
                syncLogException.CreationDate = DateTime.Now;

                // Logging runs after any payroll scope has been disposed and uses its own workflow
                // connection. If the insert itself throws, that exception leaves
                // SyncRequestWithPayRoll.
                SaveSyncLogException(syncLogException, connectionString);
            }
        }

        private void SaveSyncLogException(SyncLogException syncLogException, string connectionString)
        {
            var sql = new StringBuilder();

            sql.AppendLine("INSERT INTO dbo.WF_SyncLogException");
            sql.AppendLine("    (RequestTypeCode, RequestId, Exception, CreationDate)");
            sql.AppendLine("VALUES");
            sql.AppendLine("    (@RequestTypeCode, @RequestId, @Exception, @CreationDate)");

            using(var db = new SqlConnection(connectionString))
                db.Execute(sql.ToString(), syncLogException);
        }

        /// <summary>
        /// For each selected renewal, one transaction writes a ContractsRenewal history row with
        /// the old and new contract values and updates the employee's contract columns. The request
        /// is then marked as synced.
        /// </summary>
        private void SaveRenewContractRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Only plain requests are synced here; cancellation requests return without any work.
            if (mainType != (byte)MainRequestMainType.Request) return;

            // A missing config row yields null, which Convert.ToBoolean turns into false. A value
            // that is not "True" or "False" throws FormatException, which the outer catch logs,
            // ending the whole run.
            bool TransferContractAfterDocumented = Convert.ToBoolean(DapperDataLayer.Query<string>(connectionString, "Select ConfigValue from ConfigParameter " +
             " where ConfigKey ='WF_TransferContractAfterDocumented'").FirstOrDefault());

            var sql = new StringBuilder();
            sql.AppendLine(" SELECT WF_RenewContractRequests.MasterRequestCode,EmployeeCode,ContractCode, ");
            sql.AppendLine(" ContractFromDate,ContractToDate ");
            sql.AppendLine(" FROM dbo.WF_MasterRequests  ");
            sql.AppendLine("  inner join WF_RenewContractRequests on WF_RenewContractRequests.MasterRequestCode=WF_MasterRequests.MasterRequestCode  ");
            // Only department-approved, unsynced and uncancelled requests are picked, so a request
            // marked synced is never sent twice.
            sql.AppendLine("  where  DepartmentApproval=1  and MainType=0 and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            sql.AppendLine($"  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode={MainRequestType.RenewContract} ");
            // With requestId 0 this filter is left out, so every pending renewal is selected.
            if (requestId > 0)
                sql.AppendLine($" and WF_MasterRequests.MasterRequestCode={requestId} ");
            // With the setting on, undocumented renewals wait until they are documented.
            if (TransferContractAfterDocumented)
                sql.AppendLine($" and WF_RenewContractRequests.IsDocumented=1");

            // Dapper maps the selected columns by name onto RenewContractRequestModel. The Hijri
            // dates and MDT are filled in later, inside the loop.
            var requests = DapperDataLayer.Query<RenewContractRequestModel>(connectionString, sql.ToString()).ToList();
            if (requests.Count == 0) return;

            foreach (var request in requests)
            {
                // result stays 0 unless the history insert writes a row, and the commit depends on
                // it.
                int result = 0;
                // The scope is created before the connection so that Dapper's lazy open enlists
                // the connection in the ambient transaction; the insert and the update then commit
                // or roll back together.
                using (var transScope = new TransactionScope(TransactionScopeOption.Required))
                using (IDbConnection db = new SqlConnection(payrollConnectionString))
                {
                    //Calculate Hijri Dates

                    if (request.ContractFromDate != null)
                        request.ContractFromDateHijri = DateUtilities.ConvertDateToHijri((DateTime)request.ContractFromDate);

                    if (request.ContractToDate != null)
                        request.ContractToDateHijri = DateUtilities.ConvertDateToHijri((DateTime)request.ContractToDate);

                    // One timestamp is shared by the renewal history row and the employee update.
                    request.MDT = DateTime.Now;

                    // Update Next Record In Table [ContractsRenewal]    

                    var contractData = db.Query<ContractDataModel>("SELECT EmployeeCode,ContractCode,ContractDate ContractFromDateOld,ContractExpireDate ContractToDateOld FROM dbo.Employees  where  EmployeeCode=@EmployeeCode  ",
                        new { EmployeeCode = request.EmployeeCode }).FirstOrDefault();
                    // An employee with no row in Employees has no contract to renew; the request
                    // stays unsynced and the remaining requests go on.
                    if (contractData == null)
                        continue;

                    // The next serial is the current maximum plus one, e.g. max 41 gives 42 and an
                    // empty table gives 1.
                    int maxSerial = db.Query<int>("SELECT  isnull(Max(Serial),0) from dbo.ContractsRenewal ").FirstOrDefault();
                    contractData.Serial = maxSerial + 1;
                    // The new contract values come from the request. The old ones come from the
                    // Employees row read above through its aliased columns.
                    contractData.ContractCodeNew = request.ContractCode;
                    contractData.ContractDateNew = request.ContractFromDate;
                    contractData.ContractExpireDateNew = request.ContractToDate;
                    // The history row records whether documentation was required, mirroring the
                    // config flag.
                    contractData.DocumentationDone = TransferContractAfterDocumented;
                    contractData.MDT = request.MDT;

                    string SQLContractsRenewal = @"INSERT INTO dbo.ContractsRenewal
                                    (Serial, EmployeeCode, ContractCodeOld, ContractDateOld, ContractExpireDateOld,
                                     ContractCodeNew, ContractDateNew, ContractExpireDateNew,MDT,DocumentationDone)
                                VALUES
                                    (@Serial, @EmployeeCode, @ContractCode, @ContractFromDateOld, @ContractToDateOld,
                                     @ContractCodeNew, @ContractDateNew, @ContractExpireDateNew,@MDT,@DocumentationDone)";

                    // Execute returns the number of rows inserted, which is checked before the
                    // commit.
                    result = db.Execute(SQLContractsRenewal, contractData);

                    // Update Employee Record  
                    string SQLEmployees = @"UPDATE dbo.Employees
                                SET ContractCode = @ContractCode,
                                    ContractDate = @ContractDate,
                                    ContractExpireDate = @ContractExpireDate,
                                    ContractDateHijri = @ContractDateHijri,
                                    ContractExpireDateHijri = @ContractExpireDateHijri,
                                    MDT = @MDT
                                WHERE EmployeeCode = @EmployeeCode";


                    // The row count of this update is not checked. The Employees row for this code
                    // was found earlier in the same scope.
                    db.Execute(SQLEmployees, new
                    {
                        EmployeeCode = request.EmployeeCode,
                        ContractCode = request.ContractCode,
                        ContractDate = request.ContractFromDate,
                        ContractExpireDate = request.ContractToDate,
                        ContractDateHijri = request.ContractFromDateHijri,
                        ContractExpireDateHijri = request.ContractToDateHijri,
                        MDT = request.MDT
                    });

                    // Leaving without Complete disposes the scope uncommitted, rolling back the
                    // employee update too, and skips the synced mark so the request is picked up
                    // again on a later run.
                    if (result == 0)
                        continue;

                    // Complete only marks the scope; the commit happens when the using block
                    // disposes it.
                    transScope.Complete();
                }

                // Runs after the payroll scope has committed and outside it, on the workflow
                // database; a failure here leaves the payroll change in place with the request
                // still unsynced.
                UpdateMasterRequestIsSync(connectionString, request.MasterRequestCode);
            }




        }

        /// <summary>
        /// Selects the same rows as GetApprovedRequests with the monthly-effect columns, but writes
        /// the type and id into the SQL text. The rows then go through SyncMonthlyEffectsRequests,
        /// the same path as money requests.
        /// </summary>
        private void SaveTimeSheetRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;

            var sql = new StringBuilder();
            sql.AppendLine(" SELECT WF_TimeSheetRequestDetail.MasterRequestCode,EmployeeCode,RequestDate ,RequestDateHijri,");
            sql.AppendLine(" BandCode,CalculatedByCode,Amount,IsFixed as IsFixedType,ClosingNumber,CurrencyCode");
            sql.AppendLine(" FROM dbo.WF_MasterRequests  ");
            sql.AppendLine(" inner join WF_TimeSheetRequestDetail on WF_TimeSheetRequestDetail.MasterRequestCode=WF_MasterRequests.MasterRequestCode  ");
            sql.AppendLine("  where  DepartmentApproval=1  and MainType=0  and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            sql.AppendLine($"  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode={MainRequestType.TimeSheet} ");
            if (requestId > 0)
                sql.AppendLine($" and WF_MasterRequests.MasterRequestCode={requestId} ");

            var requests = DapperDataLayer.Query<MonthlyEffectsRequestModel>(connectionString, sql.ToString()).ToList();
            SyncMonthlyEffectsRequests(connectionString, payrollConnectionString, requests);
        }

        /// <summary>
        /// The web-transaction flag is read once, before the loop, so every non-fixed request in
        /// one call goes to the same table.
        /// </summary>
        private void SyncMonthlyEffectsRequests(string connectionString, string payrollConnectionString, List<MonthlyEffectsRequestModel> requests)
        {
            // An empty list returns before the config value is read.
            if (requests.Count == 0) return;

            bool isWebTransaction = GetIsWebTransaction(connectionString);

            foreach (var request in requests)
            {
                // Each request gets its own scope and connection, so a request that fails its save
                // rolls back alone. Requests before it stay committed.
                using (var transScope = new TransactionScope(TransactionScopeOption.Required))
                using (var db = new SqlConnection(payrollConnectionString))
                {
                    // request.MDT is set for each request. PrepareMonthlyEffectTransactions takes
                    // its own MDT from the clock for the payroll row.
                    request.MDT = DateTime.Now;
                    // Must run before PrepareMonthlyEffectTransactions, which copies Period and
                    // PYear from the request.
                    PrepareTransactionPeriod(request,db);
                    var monthlyEffects = PrepareMonthlyEffectTransactions(request);

                    bool saveSucceeded = false;

                    // Fixed bands go to FixedTransaction; all others go to WebTransactions or
                    // Transactions depending on the config flag.
                    if (request.IsFixedType)
                    {
                        saveSucceeded = SaveFixedTransaction(db, request, monthlyEffects);
                    }
                    else
                    {
                       saveSucceeded = SaveVariableTransaction(db, request, monthlyEffects, isWebTransaction);
                    }

                    // A duplicate or zero-row insert returns false; the scope then rolls back and
                    // the request stays unsynced, so it is selected again on every later run.
                    if (!saveSucceeded)
                        continue;

                    transScope.Complete();

                }
                // Reached only when the scope was completed and disposed, so the payroll row is
                // committed before the request is marked as synced.
                UpdateMasterRequestIsSync(connectionString, request.MasterRequestCode);
            }
        }

        /// <summary>
        /// The select list shared by all money requests. IsFixed is aliased so it maps onto
        /// IsFixedType.
        /// </summary>
        private const string MonthlyEffectsColumns = "BandCode,CalculatedByCode,Amount,IsFixed as IsFixedType,ClosingNumber,CurrencyCode";
        /// <summary>
        /// The overtime detail columns, used by both overtime targets.
        /// </summary>
        private const string OverTimeColumns = "TimeFrom,TimeTo,MinutesCount,OvertimeTypeCode,RequestReason";

        /// <summary>
        /// The approved, unsynced and uncancelled plain requests of one type joined to their detail
        /// table; requestId > 0 narrows them to that request.
        /// </summary>
        private static List<T> GetApprovedRequests<T>(string connectionString, int requestType, string detailTable, string detailColumns, long requestId)
        {
            var sql = new StringBuilder();
            sql.AppendLine($" SELECT WF_MasterRequests.MasterRequestCode,EmployeeCode,RequestDate,RequestDateHijri,{detailColumns}");
            sql.AppendLine(" FROM dbo.WF_MasterRequests  ");
            // detailTable and detailColumns go into the SQL text, so callers pass only fixed
            // names. The type and id are bound as parameters.
            sql.AppendLine($" inner join dbo.{detailTable} on {detailTable}.MasterRequestCode=WF_MasterRequests.MasterRequestCode  ");
            sql.AppendLine("  where  DepartmentApproval=1  and MainType=0  and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            sql.AppendLine("  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode=@RequestType ");
            if (requestId > 0)
                sql.AppendLine(" and WF_MasterRequests.MasterRequestCode=@RequestId ");

            // Dapper maps the result columns by name onto T and ignores any column T does not
            // have.
            return DapperDataLayer.Query<T>(connectionString, sql.ToString(), new { RequestType = requestType, RequestId = requestId }).ToList();
        }

        /// <summary>
        /// Writes each request to payroll in its own scope; the scope completes and the request is
        /// marked synced only when save wrote a row.
        /// </summary>
        private static void SyncEachRequest<T>(string connectionString, string payrollConnectionString, List<T> requests, Func<T, long> masterRequestCode, Func<T, IDbConnection, int> save)
        {
            foreach (var request in requests)
            {
                using (var transScope = new TransactionScope(TransactionScopeOption.Required))
                using (var db = new SqlConnection(payrollConnectionString))
                {
                    // save runs on a new connection created inside the scope, so the connection
                    // enlists in the scope when save first opens it.
                    if (save(request, db) == 0)
                        continue;

                    transScope.Complete();
                }
                // As in the renewal path, the synced mark runs only after the payroll commit.
                UpdateMasterRequestIsSync(connectionString, masterRequestCode(request));
            }
        }

        /// <summary>
        /// payrollSql takes the request's columns by name, @MDT, and the next @Serial of
        /// serialTable when one is given.
        /// </summary>
        private void SyncRecordRequests(string connectionString, string payrollConnectionString, long requestId, int requestType, string detailTable, string detailColumns, string serialTable, string payrollSql)
        {
            // Dapper binds the @names in payrollSql to RecordRequestModel properties, such as
            // @RequestDate or @MasterRequestCode, so every name used must be one of them.
            var requests = GetApprovedRequests<RecordRequestModel>(connectionString, requestType, detailTable, detailColumns, requestId);
            SyncEachRequest(connectionString, payrollConnectionString, requests, request => request.MasterRequestCode, (request, db) =>
            {
                request.MDT = DateTime.Now;
                // Employee updates pass null and need no serial. Inserts read the next serial on
                // the same enlisted connection, just before the write.
                if (serialTable != null)
                    request.Serial = GetNextSerial(db, serialTable);
                return db.Execute(payrollSql, request);
            });
        }

        /// <summary>
        /// Money requests differ only in their type code and detail table. They share the
        /// monthly-effect columns and the save path.
        /// </summary>
        private void SyncMoneyRequests(string connectionString, string payrollConnectionString, int requestType, string detailTable, long requestId)
        {
            var requests = GetApprovedRequests<MonthlyEffectsRequestModel>(connectionString, requestType, detailTable, MonthlyEffectsColumns, requestId);
            SyncMonthlyEffectsRequests(connectionString, payrollConnectionString, requests);
        }

        /// <summary>
        /// Marks one master request as synced on its own workflow connection. A code that matches
        /// no row changes nothing.
        /// </summary>
        private static void UpdateMasterRequestIsSync(string connectionString, long masterRequestCode)
        {
            using (var db = new SqlConnection(connectionString))
                db.Execute("UPDATE dbo.WF_MasterRequests SET IsSynced=1 WHERE MasterRequestCode=@MasterRequestCode",
                    new { MasterRequestCode = masterRequestCode });
        }

        /// <summary>
        /// The caller already checked mainType and a requestId above 0 before this runs.
        /// </summary>
        private void SaveBudgetRequest(long requestId, string connectionString, string payrollConnectionString)
        {
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.Budget, "WF_BudgetRequests", requestId);
        }

        /// <summary>
        /// Reverses the web transaction of the budget request that names this cancel request in its
        /// CancelRequestNumber.
        /// </summary>
        private void CancelBudgetRequest(long requestId, string connectionString, string payrollConnectionString)
        {
            // R is the original budget request and C is the cancel request that R names in
            // CancelRequestNumber. C must be approved and not yet synced. When nothing matches,
            // FirstOrDefault gives 0 and the method returns.
            var cancelledRequestCode = DapperDataLayer.Query<long>(connectionString, @"
        SELECT R.MasterRequestCode
        FROM dbo.WF_MasterRequests R
        inner join dbo.WF_MasterRequests C on C.MasterRequestCode = R.CancelRequestNumber
        WHERE C.MasterRequestCode = @RequestId AND C.DepartmentApproval = 1 AND C.IsSynced = 0",
                new { RequestId = requestId }).FirstOrDefault();
            if (cancelledRequestCode == 0) return;

            // The only item is the cancel request's own code, so only the cancel request is marked
            // as synced after a reversal.
            SyncEachRequest(connectionString, payrollConnectionString, new List<long> { requestId }, cancelRequestCode => cancelRequestCode, (cancelRequestCode, db) =>
            {
                // The original web transaction is found by WebLinkSerial, the master request code
                // stored when the budget request was synced. Only the first match is used.
                var webTransaction = db.Query<WebTransactionInfo>(
                    "SELECT Serial, Amount FROM dbo.WebTransactions WHERE WebLinkSerial = @WebLinkSerial",
                    new { WebLinkSerial = cancelledRequestCode }).FirstOrDefault();
                // Returning 0 leaves the cancel request unsynced, so a later run tries the
                // reversal again.
                if (webTransaction == null) return 0;

                // The reversal copies the original row's other columns, negates the amount, links
                // back to it through LinkSerial, and stores the cancel request's code in
                // WebLinkSerial. For example, an original of 500 at serial 12 gives a new row of
                // -500 with LinkSerial 12.
                return db.Execute(@"
        INSERT INTO dbo.WebTransactions 
        (Serial, EmployeeCode, PYear, Period, Amount, BandCode, PayWay, LinkSerial, 
         TransactionDate, Comment, AddBy, CalculateType, MDT, WebLinkSerial, 
         SpecialCostCenter, CalculateNumber, LinkType, CurrencyCode, CurrencyAmount)
        SELECT @Serial, EmployeeCode, PYear, Period, @Amount, BandCode, PayWay, Serial, 
         TransactionDate, Comment, AddBy, CalculateType, @MDT, @WebLinkSerial, 
         SpecialCostCenter, CalculateNumber, LinkType, CurrencyCode, CurrencyAmount
        FROM dbo.WebTransactions WHERE Serial = @LinkSerial",
                    new
                    {
                        Serial = GetNextSerial(db, "WebTransactions"),
                        Amount = -webTransaction.Amount,
                        MDT = DateTime.Now,
                        WebLinkSerial = cancelRequestCode,
                        LinkSerial = webTransaction.Serial
                    });
            });
        }

        /// <summary>
        /// Only plain requests are synced; a cancellation call returns here.
        /// </summary>
        private void SaveSocialCareRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.SocialCare, "WF_SocialCareRequests", requestId);
        }

        private void SyncOverTimeFinalRequestWithPayRoll(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.OverTimeFinal, "WF_OverTimeFinalRequests", requestId);
        }

        /// <summary>
        /// This method and the penalty, air-ticket and compensation-final methods take no mainType,
        /// so they run for either main type on MainType=0 rows.
        /// </summary>
        private void SyncCompensationRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.Compensation, "WF_CompensationRequests", requestId);
        }

        private void SyncCompensationFinalRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.CompensationFinal, "WF_CompensationFinalRequests", requestId);
        }

        private void SyncPenaltyRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.Penalty, "WF_PenaltyRequests", requestId);
        }

        private void SyncAirTicketRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncMoneyRequests(connectionString, payrollConnectionString, MainRequestType.AirTicket, "WF_AirTicketRequests", requestId);
        }

        /// <summary>
        /// An employee update with no serial. The Employees row for EmployeeCode gets the requested
        /// date.
        /// </summary>
        private void SaveBackToWorkRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.BackToWork, "WF_BackToWorkRequests", "BackToWorkDate", null,
                "UPDATE dbo.Employees SET BackToWorkDate = @BackToWorkDate, MDT = @MDT WHERE EmployeeCode = @EmployeeCode");
        }

        /// <summary>
        /// Inserts a new Assignments row with the next serial. WebLinkSerial holds the master
        /// request code.
        /// </summary>
        private void SaveAssignmentRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.Assignment, "WF_AssignmentRequests", "SectionCode,FromDate,ToDate", "Assignments", @"
        INSERT INTO dbo.Assignments (Serial, EmployeeCode, SectionCode, FromDate, ToDate, WebLinkSerial, MDT)
        VALUES (@Serial, @EmployeeCode, @SectionCode, @FromDate, @ToDate, @MasterRequestCode, @MDT)");
        }

        private void SaveTransferRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.Transfer, "WF_TransferRequests", "SectionCode", null,
                "UPDATE dbo.Employees SET SectionCode = @SectionCode, MDT = @MDT WHERE EmployeeCode = @EmployeeCode");
        }

        /// <summary>
        /// PermissionDate is taken from the request's RequestDate.
        /// </summary>
        private void SyncPermissionRequestWithPayRoll(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.Permission, "WF_PermissionRequests", "TimeFrom,TimeTo,MinutesCount", "Permissions", @"
        INSERT INTO dbo.Permissions (Serial, EmployeeCode, PermissionDate, TimeFrom, TimeTo, MinutesCount, WebLinkSerial, MDT)
        VALUES (@Serial, @EmployeeCode, @RequestDate, @TimeFrom, @TimeTo, @MinutesCount, @MasterRequestCode, @MDT)");
        }

        private void SyncVacationRequestWithPayRoll(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.VacationRequest, "WF_VacationRequests", "VacationTypeCode,FromDate,ToDate", "Vacations", @"
        INSERT INTO dbo.Vacations (Serial, EmployeeCode, VacationTypeCode, FromDate, ToDate, WebLinkSerial, MDT)
        VALUES (@Serial, @EmployeeCode, @VacationTypeCode, @FromDate, @ToDate, @MasterRequestCode, @MDT)");
        }

        /// <summary>
        /// The target used when the config value is "1". OverTimeDate is taken from RequestDate.
        /// </summary>
        private void SyncOverTimeRequestWithPayRoll(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (byte)MainRequestMainType.Request) return;
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.OverTime, "WF_OverTimeRequests", OverTimeColumns, "OverTime", @"
        INSERT INTO dbo.OverTime (Serial, EmployeeCode, OverTimeDate, TimeFrom, TimeTo, MinutesCount, OvertimeTypeCode, WebLinkSerial, MDT)
        VALUES (@Serial, @EmployeeCode, @RequestDate, @TimeFrom, @TimeTo, @MinutesCount, @OvertimeTypeCode, @MasterRequestCode, @MDT)");
        }

        /// <summary>
        /// The target used when the config value is not "1". Serial and RecordAddBy are set here;
        /// the other parameters come from the selected columns and the model's own property values.
        /// </summary>
        private void SyncOverTimeSymphonyRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            var requests = GetApprovedRequests<OverTimeRequestModel>(connectionString, MainRequestType.OverTime, "WF_OverTimeRequests", OverTimeColumns, requestId);
            SyncEachRequest(connectionString, payrollConnectionString, requests, request => request.MasterRequestCode, (request, db) =>
            {
                request.Serial = GetNextSerial(db, "OverTimeRequests");
                request.RecordAddBy = "Web Request";
                return SaveOverTimeSymphonyRequest(request, db);
            });
        }

        /// <summary>
        /// Takes no mainType. FingerPrintDate is taken from RequestDate.
        /// </summary>
        private void SyncFingerPrintRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.FingerPrint, "WF_FingerPrintRequests", "TimeIn,TimeOut", "FingerPrints", @"
        INSERT INTO dbo.FingerPrints (Serial, EmployeeCode, FingerPrintDate, TimeIn, TimeOut, WebLinkSerial, MDT)
        VALUES (@Serial, @EmployeeCode, @RequestDate, @TimeIn, @TimeOut, @MasterRequestCode, @MDT)");
        }

        private void SyncLoanRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.Loan, "WF_LoanRequests", "LoanAmount,InstallmentsCount,StartDate", "Loans", @"
        INSERT INTO dbo.Loans (Serial, EmployeeCode, LoanAmount, InstallmentsCount, StartDate, WebLinkSerial, MDT)
        VALUES (@Serial, @EmployeeCode, @LoanAmount, @InstallmentsCount, @StartDate, @MasterRequestCode, @MDT)");
        }

        private void SyncPromotionRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.Promotion, "WF_PromotionRequests", "GradeCode", null,
                "UPDATE dbo.Employees SET GradeCode = @GradeCode, MDT = @MDT WHERE EmployeeCode = @EmployeeCode");
        }

        /// <summary>
        /// Inserts the employee row itself with no serial. EmployeeCode comes from the master
        /// request and HireDate from RequestDate.
        /// </summary>
        private void SyncNewHireRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.NewHire, "WF_NewHireRequests", "EmployeeName,SectionCode,ContractCode", null, @"
        INSERT INTO dbo.Employees (EmployeeCode, EmployeeName, SectionCode, ContractCode, HireDate, MDT)
        VALUES (@EmployeeCode, @EmployeeName, @SectionCode, @ContractCode, @RequestDate, @MDT)");
        }

        /// <summary>
        /// The requested LastWorkingDate is stored in EndServiceDate.
        /// </summary>
        private void SyncResignationRequestWithPayRoll(string connectionString, string payrollConnectionString, long requestId)
        {
            SyncRecordRequests(connectionString, payrollConnectionString, requestId, MainRequestType.Resignation, "WF_ResignationRequests", "LastWorkingDate", null,
                "UPDATE dbo.Employees SET EndServiceDate = @LastWorkingDate, MDT = @MDT WHERE EmployeeCode = @EmployeeCode");
        }

        private static bool GetIsWebTransaction(string connectionString)
        {
            // Defaults to true only when the lookup throws; a missing config row gives null, which
            // Convert.ToBoolean turns into false.
            var isWebTransaction = true;
            try
            {
                var query = " Select ConfigValue from ConfigParameter where configkey=" + "'" +
                            Convert.ToString(ConfigParametersKeys.SyncUsedWebTransaction) + "'";

                // Convert.ToBoolean accepts "True" or "False" in any letter case. Any other text
                // throws FormatException, which the catch ignores, so the result stays true.
                isWebTransaction = Convert.ToBoolean(DapperDataLayer.Query<string>(connectionString, query).FirstOrDefault());
            }
            catch (Exception)
            {
                // ignored
            }

            return isWebTransaction;
        }

        /// <summary>
        /// Writes a fixed band at most once per employee and band. It returns false when a row
        /// already exists or nothing was inserted.
        /// </summary>
        private bool SaveFixedTransaction(IDbConnection db, MonthlyEffectsRequestModel request, TransactionsModel trans)
        {
            // Check Existing
            var exists = db.QuerySingle<int>(@"
        SELECT COUNT(1) 
        FROM dbo.FixedTransaction 
        WHERE BandCode = @BandCode AND EmployeeCode = @EmployeeCode"
                , new { request.BandCode, request.EmployeeCode }) > 0;

            // Any existing row for this employee and band counts as a duplicate, whatever its
            // amount.
            if (exists)
                return false;

            // Get next Serial
            // The serial is read and used on the same enlisted connection inside the caller's
            // transaction scope.
            trans.Serial = GetNextSerial(db, "FixedTransaction");
            // For example, a request of 150 in a non-zero currency arrives with Amount null and
            // CurrencyAmount 150, and is written with Amount 150.
            trans.Amount = trans.Amount ?? trans.CurrencyAmount;

            // Insert
            var rows = db.Execute(@"
        INSERT INTO dbo.FixedTransaction 
        (Serial, EmployeeCode, Amount, BandCode, PayWay, Comment, AddBy, 
         CalculateType, SpecialCostCenter, MDT, CurrencyCode)
        VALUES 
        (@Serial, @EmployeeCode, @Amount, @BandCode, @PayWay, @Comment, @AddBy, 
         @CalculateType, @SpecialCostCenter, @MDT, @CurrencyCode)"
                , trans);

            return rows > 0;
        }


        /// <summary>
        /// Called only for non-fixed bands. When the request carries a currency, only
        /// CurrencyAmount was filled, so Amount becomes 0 here.
        /// </summary>
        private bool SaveVariableTransaction(
      IDbConnection db,
      MonthlyEffectsRequestModel request,
      TransactionsModel trans,
      bool isWebTransaction)
        {
            // تأكد من أن Amount ليس null
            trans.Amount = trans.Amount ?? 0;

            // اختر الدالة المناسبة للإدخال
            return isWebTransaction
                ? SaveWebTransaction(db, request, trans)
                : SaveStandardTransaction(db, request, trans);
        }

        /// <summary>
        /// A row is a duplicate when the master request code, transaction date, employee and band,
        /// all taken from trans, match an existing row. A duplicate returns false without writing.
        /// </summary>
        private bool SaveWebTransaction(
            IDbConnection db,
            MonthlyEffectsRequestModel request,
            TransactionsModel trans)
        {
            // تحقق إذا موجود مسبقاً
            var exists = db.QuerySingle<int>(@"
        SELECT COUNT(1) 
        FROM dbo.WebTransactions 
        WHERE WebLinkSerial = @WebLinkSerial 
            AND TransactionDate = @TransactionDate 
            AND EmployeeCode = @EmployeeCode 
            AND BandCode = @BandCode",
                new
                {
                    WebLinkSerial = trans.WebLinkSerial,
                    TransactionDate = trans.TransactionDate,
                    EmployeeCode = request.EmployeeCode,
                    BandCode = trans.BandCode
                }) > 0;

            if (exists)
                return false;

            // احصل على Serial جديد
            trans.Serial = GetNextSerial(db, "WebTransactions");

            // LinkType is written as the literal 164 rather than taken from trans. LinkSerial is
            // bound from trans, which PrepareMonthlyEffectTransactions does not set.
            var rows = db.Execute(@"
        INSERT INTO dbo.WebTransactions 
        (Serial, EmployeeCode, PYear, Period, Amount, BandCode, PayWay, LinkSerial, 
         TransactionDate, Comment, AddBy, CalculateType, MDT, WebLinkSerial, 
         SpecialCostCenter, CalculateNumber, LinkType, CurrencyCode, CurrencyAmount)
        VALUES 
        (@Serial, @EmployeeCode, @PYear, @Period, @Amount, @BandCode, @PayWay, @LinkSerial, 
         @TransactionDate, @Comment, @AddBy, @CalculateType, @MDT, @WebLinkSerial, 
         @SpecialCostCenter, @CalculateNumber, 164, @CurrencyCode, @CurrencyAmount)",
                trans);

            return rows > 0;
        }

        private bool SaveStandardTransaction(
            IDbConnection db,
            MonthlyEffectsRequestModel request,
            TransactionsModel trans)
        {
            // The duplicate key uses the request's own fields; these hold the same values that
            // PrepareMonthlyEffectTransactions copied into trans.
            var exists = db.QuerySingle<int>(@"
        SELECT COUNT(1) 
        FROM dbo.Transactions 
        WHERE WebLinkSerial = @WebLinkSerial 
            AND TransactionDate = @TransactionDate 
            AND EmployeeCode = @EmployeeCode 
            AND BandCode = @BandCode",
                new
                {
                    WebLinkSerial = request.MasterRequestCode,
                    TransactionDate = request.RequestDate,
                    EmployeeCode = request.EmployeeCode,
                    BandCode = request.BandCode
                }) > 0;

            if (exists)
                return false;

            trans.Serial = GetNextSerial(db, "Transactions");

            // Unlike the web table, LinkSerial is the literal 0, and the row has no LinkType or
            // SpecialCostCenter column.
            var rows = db.Execute(@"
        INSERT INTO dbo.Transactions 
        (Serial, EmployeeCode, PYear, Period, Amount, BandCode, PayWay, WebLinkSerial, 
         TransactionDate, Comment, AddBy, CalculateType, MDT, CalculateNumber, 
         LinkSerial, CurrencyCode, CurrencyAmount)
        VALUES 
        (@Serial, @EmployeeCode, @PYear, @Period, @Amount, @BandCode, @PayWay, @WebLinkSerial, 
         @TransactionDate, @Comment, @AddBy, @CalculateType, @MDT, @CalculateNumber, 
         0, @CurrencyCode, @CurrencyAmount)",
                trans);

            return rows > 0;
        }

        /// <summary>
        /// The table name is interpolated into the SQL, so only literal names from this class are
        /// passed in. Example: max 41 returns 42, and an empty table returns 1.
        /// </summary>
        private int GetNextSerial(IDbConnection db, string tableName)
        {
            var sql = $"SELECT ISNULL(MAX(Serial), 0) FROM dbo.{tableName}";
            // QuerySingle requires exactly one row, and the aggregate always returns one, even for
            // an empty table.
            return db.QuerySingle<int>(sql) + 1;
        }


        /// <summary>
        /// Fills Period and PYear when the request has none. The start day is read from
        /// MainParameters on the caller's enlisted payroll connection.
        /// </summary>
        private static void PrepareTransactionPeriod(MonthlyEffectsRequestModel timeSheetRequest,IDbConnection db)
        {
            // A missing MainParameters row gives 0, and every day of the month is >= 0, so the
            // period then always moves to the next month.
            var startDay =
           db.Query<int>(
               "SELECT ParameterValue  from MainParameters where ParameterName=@name",
               new {  name = "Start Period Transaction" }).FirstOrDefault();

            //If period = 0 ,That means the employee is in the working period, so calculate the comming working period
            var requestDate = timeSheetRequest.RequestDate;
            // A non-zero Period is kept as given.
            if (timeSheetRequest.Period == 0)
            {
                // From the start day onward the request belongs to the next month. For example,
                // with a start day of 25, 26 March gives Period 4, while 26 December gives Period
                // 1 and PYear one higher, because AddMonths rolls the year.
                if (requestDate.Day >= startDay)
                {
                    requestDate = requestDate.AddMonths(1);
                    // A month (1 to 12) always fits in a byte and a DateTime year always fits in a
                    // short, so these conversions cannot overflow.
                    timeSheetRequest.Period = Convert.ToByte(requestDate.Month);
                    timeSheetRequest.PYear = Convert.ToInt16(requestDate.Year);
                }
                else
                {
                    // Before the start day the request stays in its own month. For example, 10
                    // March with a start day of 25 gives Period 3.
                    timeSheetRequest.Period = Convert.ToByte(requestDate.Month);
                    timeSheetRequest.PYear = Convert.ToInt16(requestDate.Year);
                }

            }
        }

        /// <summary>
        /// Builds a TransactionsModel row from a request, ready for any of the three transaction
        /// tables. Serial is left for the save method to fill.
        /// </summary>
        private static TransactionsModel PrepareMonthlyEffectTransactions(MonthlyEffectsRequestModel timeSheetRequest)
        {
            var monthlyEffects = new TransactionsModel();
            monthlyEffects.PYear = timeSheetRequest.PYear;
            monthlyEffects.Period = timeSheetRequest.Period;
            monthlyEffects.TransactionDate = timeSheetRequest.RequestDate;
            monthlyEffects.EmployeeCode = timeSheetRequest.EmployeeCode;
            // A non-zero currency fills only CurrencyAmount and leaves Amount unset; the
            // fixed-transaction path moves it into Amount, as that table has no CurrencyAmount.
            if(timeSheetRequest.CurrencyCode != 0)
                monthlyEffects.CurrencyAmount = (double)timeSheetRequest.Amount;
            else
                monthlyEffects.Amount = (double)timeSheetRequest.Amount;
            monthlyEffects.BandCode = timeSheetRequest.BandCode;
            // CostCenter is not among the selected money columns, so SpecialCostCenter gets
            // whatever value the model holds.
            monthlyEffects.SpecialCostCenter = timeSheetRequest.CostCenter;
            // CalculatedByCode fills both CalculateType and PayWay.
            monthlyEffects.CalculateType = timeSheetRequest.CalculatedByCode;
            // Convert.ToByte throws OverflowException for codes above 255.
            monthlyEffects.PayWay = Convert.ToByte(timeSheetRequest.CalculatedByCode);
            // WebLinkSerial ties the payroll row back to its master request and is part of the
            // duplicate checks.
            monthlyEffects.WebLinkSerial = timeSheetRequest.MasterRequestCode;
            // The date is formatted with the current culture, so the comment text depends on the
            // server's locale.
            monthlyEffects.Comment = "This Amount For :" + timeSheetRequest.RequestDate.Date;
            monthlyEffects.AddBy = "Web Request";
            monthlyEffects.MDT = DateTime.Now;
            monthlyEffects.CalculateNumber = timeSheetRequest.ClosingNumber;
            monthlyEffects.CurrencyCode = timeSheetRequest.CurrencyCode;
            return monthlyEffects;
        }
    }
}
