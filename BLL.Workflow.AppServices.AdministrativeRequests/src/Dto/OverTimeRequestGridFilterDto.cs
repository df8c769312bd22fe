/*
 * Filter for Index: a nullable request date range and the page of rows to return.
 */
using System;
using SST.ExtensionMethods.Paging;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class OverTimeRequestGridFilterDto
    {
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public PagingParam pagingParam { get; set; } = new PagingParam();
    }
}
