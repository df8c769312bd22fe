/*
 * EF entity reached through WorkflowContext.OverTimeRequests: a date range, start and end times as
 * TimeSpan, workflow status and result, a cancel flag and an optional suspended task.
 */
using System;

namespace DAL.Workflow.Tables.WorkFlow.AdministrativeRequests
{
    public class OverTimeRequest
    {
        public int Id { get; set; }
        public int OverTimeRequestType { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public TimeSpan FromNumberHours { get; set; }
        public TimeSpan ToNumberHours { get; set; }
        public WFStatus WFStatus { get; set; }
        public WFResult WFResult { get; set; }
        public bool IsCancel { get; set; }
        public SuspendedWFTask mySuspendedWFTask { get; set; }
    }
}
