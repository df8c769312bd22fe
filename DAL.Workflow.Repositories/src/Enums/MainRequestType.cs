/*
 * Int codes for each kind of workflow request, kept as constants so they pass straight to int
 * parameters such as SyncRequestWithPayRoll's requestType.
 */
namespace SharedKernel.Workflow.Enums
{
    /// <summary>
    /// The RequestTypeCode of WF_MasterRequests.
    /// </summary>
    public static class MainRequestType
    {
        public const int BackToWork = 1;
        public const int SocialCare = 2;
        public const int Assignment = 3;
        public const int Transfer = 4;
        public const int TimeSheet = 5;
        public const int RenewContract = 6;
        public const int Permission = 7;
        public const int VacationRequest = 8;
        public const int OverTime = 9;
        public const int OverTimeFinal = 10;
        public const int FingerPrint = 11;
        public const int Compensation = 12;
        public const int CompensationFinal = 13;
        public const int Loan = 14;
        public const int Penalty = 15;
        public const int Promotion = 16;
        public const int AirTicket = 17;
        public const int NewHire = 18;
        public const int Resignation = 19;
        /// <summary>
        /// The codes run 1 to 19 and then jump to 66, so no loop or array over them can assume a
        /// dense range.
        /// </summary>
        public const int Budget = 66;
    }
}
