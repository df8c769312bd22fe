/*
 * Row shape for an overtime request: the master request and employee, the requested time span and
 * minutes, two approval stages, and the minutes, hours and cost computed after a factor.
 */
using System;

namespace DAL.Workflow.Models
{
    public class OverTimeRequestModel
    {
        public long MasterRequestCode { get; set; }
        public DateTime MDT { get; set; }
        public int Serial { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime RequestDate { get; set; }
        /// <summary>
        /// Hijri dates are held as text; DateUtilities.ConvertDateToHijri gives such text as
        /// yyyy/MM/dd.
        /// </summary>
        public string RequestDateHijri { get; set; }
        public string RequestReason { get; set; }
        public int MinutesCount { get; set; }
        public int? RequesStatus { get; set; }
        public int? StepNumber { get; set; }
        public int? TrackCode { get; set; }
        public string RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public string RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }
        public string AddDateHijri { get; set; }
        /// <summary>
        /// Each approval stage keeps its own flag, approver name, date, Hijri date text and
        /// comment; stage 1 and stage 2 are not tied together by the model.
        /// </summary>
        public bool? Approved1 { get; set; }
        public string Approved1UserFullName { get; set; }
        public DateTime? Approved1Date { get; set; }
        public string Approved1DateHijri { get; set; }
        public string Approved1Comment { get; set; }
        public bool? Approved2 { get; set; }
        public string Approved2UserFullName { get; set; }
        public DateTime? Approved2Date { get; set; }
        public string Approved2DateHijri { get; set; }
        public string Approved2Comment { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public int? OvertimeTypeCode { get; set; }
        /// <summary>
        /// Minutes and hours after the factor are separate columns with no rule linking them, so
        /// whoever writes one must set the other as well.
        /// </summary>
        public int? MinutesCountAfterFactor { get; set; }
        public decimal? Cost { get; set; }
        public decimal? HoursCountAfterFactor { get; set; }
        public int? SectionCode { get; set; }
        public int? SectionCodeRequest { get; set; }
    }
}
