/*
 * Plain data for one overtime-request grid row with no logic of its own; most columns are
 * nullable, and any column its reader does not fill keeps its default.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    /// <summary>
    /// One grid row: Index fills the first group, Get the columns of its SQL.
    /// </summary>
    public class OverTimeRequestGridDto
    {
        public int Id { get; set; }
        public int OverTimeRequestTypes { get; set; }
        /// <summary>
        /// Text, not a date: the tests expect Index to write 1 February 2026 as 01-02-2026.
        /// </summary>
        public string FromDate { get; set; }
        public string ToDate { get; set; }
        /// <summary>
        /// Also text; the tests expect a TimeSpan of 17 h 5 min to appear as 17:05.
        /// </summary>
        public string FromNumberHours { get; set; }
        public string ToNumberHours { get; set; }
        /// <summary>
        /// In the tests, a Completed request shows its WFResult name, e.g. Approved, and an
        /// in-progress one shows its WFStatus name.
        /// </summary>
        public string Status { get; set; }
        public string CreatorUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public bool IsCancel { get; set; }

        public string DefinitionTypeName { get; set; }
        public int? RequesterPositionId { get; set; }
        public DateTime? RequestDate { get; set; }
        public int? CreatedBySystemUserId { get; set; }
        /// <summary>
        /// The tests expect this filled only under the Calvadex_food_company application name, and
        /// null otherwise.
        /// </summary>
        public string CreatedByUserName { get; set; }
        public string Note { get; set; }
        public int? RequestLocationId { get; set; }
        public string RequestLocationName { get; set; }
        public decimal? NumberOfHours { get; set; }
        public bool? WithDelegation { get; set; }
        public int? ApplicationRequestId { get; set; }
        public string DefinitionName { get; set; }
        public TimeSpan? BeginTime { get; set; }
        public TimeSpan? EndTime { get; set; }
        public DateTime? OverTimeDate { get; set; }
        public int? RoleTypeEnum { get; set; }
        public int? StatusEnum { get; set; }
        public string RequestNumber { get; set; }
        public int? CurrentPositionId { get; set; }
        public int? CurrentRelatedEntityId { get; set; }
        public int WorkFlowStatusDataId { get; set; }
        public int DefinitionId { get; set; }
        public DateTime? LastModifiedStatusDatTimeUtc { get; set; }
        public int TotalRows { get; set; }
    }
}
