/*
 * Builds the paged overtime-request grid: IndexAll supplies the request query for the given
 * filter, Index projects each request into a grid row with text-formatted dates and times and a
 * localized status, then pages the result using the filter's paging parameters.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using SharedKernel.Global;
using SST.ExtensionMethods.Paging;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public partial class OverTimeRequestAppService :
    WFCommonRequestFunctions,
    IOverTimeRequestAppService,
    ILogData,
    ISendMailData
    {
        public OverTimeRequestAppService(WorkflowContext context) : base(context)
        {
        }

        public async Task<PagingResult<OverTimeRequestGridDto>> Index(OverTimeRequestGridFilterDto model)
        {
            // The projection and paging below are added on top of the query IndexAll returns.
            var query = await IndexAll(model);

            // Dates become day-month-year with dashes and hour spans become hours:minutes such as
            // 08:30; status shows the workflow state until it is Completed, then the workflow
            // result instead.
            var result = query
                .Select(x => new OverTimeRequestGridDto()
                {
                    Id = x.Id,
                    OverTimeRequestTypes = x.OverTimeRequestType,
                    FromDate = x.FromDate.ToString("dd-MM-yyyy"),
                    ToDate = x.ToDate.ToString("dd-MM-yyyy"),
                    FromNumberHours = x.FromNumberHours.ToString(@"hh\:mm"),
                    ToNumberHours = x.ToNumberHours.ToString(@"hh\:mm"),
                    Status = x.WFStatus != WFStatus.Completed ? x.WFStatus.ToResourceLang() : x.WFResult.ToResourceLang(),
                    CreatorUser = x.mySuspendedWFTask.TechTask.ReceiverUser.FullName,
                    CreateDate = x.mySuspendedWFTask.TechTask.CompleteDate,
                    IsCancel = x.IsCancel
                });

            // Paging is applied to the projected query, and ToPagedListAsync runs it
            // asynchronously.
            return await result.PageBy(model.pagingParam).ToPagedListAsync();
        }
    }
}
