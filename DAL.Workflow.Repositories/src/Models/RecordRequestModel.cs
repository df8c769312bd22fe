using System;

namespace DAL.Workflow.Models
{
    /// <summary>
    /// A record request (back to work, assignment, transfer, permission, vacation, overtime,
    /// finger print, loan, promotion, new hire or resignation) with its detail columns; each
    /// type fills only its own.
    /// </summary>
    public class RecordRequestModel
    {
        public long MasterRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime RequestDate { get; set; }
        public int Serial { get; set; }
        public DateTime MDT { get; set; }
        public DateTime? BackToWorkDate { get; set; }
        public int? SectionCode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public int? MinutesCount { get; set; }
        public int? VacationTypeCode { get; set; }
        public int? OvertimeTypeCode { get; set; }
        public TimeSpan? TimeIn { get; set; }
        public TimeSpan? TimeOut { get; set; }
        public decimal? LoanAmount { get; set; }
        public int? InstallmentsCount { get; set; }
        public DateTime? StartDate { get; set; }
        public int? GradeCode { get; set; }
        public string EmployeeName { get; set; }
        public int? ContractCode { get; set; }
        public DateTime? LastWorkingDate { get; set; }
    }
}
