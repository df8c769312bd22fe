/*
 * Reads overtime requests as pages of grid rows: Get by request type with sort, direction, skip
 * and take, and Index by the filter DTO's dates and page.
 */
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using SST.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IOverTimeRequestAppService
    {
        Task<PagingResult<OverTimeRequestGridDto>> Get(RequestSearchDto search, string sort = "id", string dir = "ASC", int skip = 0, int take = 20);

        Task<PagingResult<OverTimeRequestGridDto>> Index(OverTimeRequestGridFilterDto model);
    }
}
