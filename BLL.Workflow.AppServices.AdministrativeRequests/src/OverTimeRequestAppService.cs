/*
 * Reads overtime requests for display: Get runs a hand-built SQL query through Dapper and returns
 * one sorted page together with the total row count, while IndexAll composes an Entity Framework
 * query narrowed by a date range. In Get, the request's sort and direction are checked first
 * because they are written into the SQL text rather than bound, then placeholders are filled, and
 * only request type, skip and take travel as parameters.
 */
using System;
using System.Text.RegularExpressions;
using SST.ExtensionMethods.Paging;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using System.Threading.Tasks;
using AutoMapper;
using System.Linq;
using SST.ArchitectureBase;
using Microsoft.EntityFrameworkCore;
using System.Data;
using Dapper;
using SST.Global;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using SST.ExtensionMethods;
using DAL.Workflow.Tables.WorkFlow;
using DAL.Workflow.Tables.WorkFlow.AdministrativeRequests;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public partial class OverTimeRequestAppService : WFCommonRequestFunctions, IOverTimeRequestAppService, ILogData, ISendMailData
    {

        public async Task<PagingResult<OverTimeRequestGridDto>> Get(RequestSearchDto search, string sort = "id", string dir = "ASC", int skip = 0, int take = 20)
        {


            using var logRepository = GetLogDBRepository<OverTimeRequestGridDto>(out IDbConnection dbConnection);

            // Authentication is checked before any query runs.
            logRepository.Context.CheckAuthentication();

            using var table_names = new TableNames().CreateDisposable();


            // The creator's user name is added only for this one application name.
            bool displayUserName = GlobalSettings.ApplicationName == ApplicationNameEnum.Calvadex_food_company;

            // Sort and direction are pasted into ORDER BY, so sort must look like an identifier,
            // optionally dotted or bracketed, or it falls back to "id"; for example "name desc"
            // becomes "id".
            if (string.IsNullOrWhiteSpace(sort) || !Regex.IsMatch(sort, @"^[A-Za-z_][A-Za-z0-9_\.\[\]]*$"))
                sort = "id";
            // Any direction other than a case-insensitive "DESC" becomes "ASC".
            dir = string.Equals(dir, "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";

            // COUNT(...) OVER() is computed before OFFSET/FETCH, so every returned row carries the
            // full match count.
            var query = $@"SELECT DefT.DefinitionTypeName,RD.ID ,RD.RequesterPositionId,RD.RequestDate,RD.CreatedByUserId AS CreatedBySystemUserId,RD.Note,
                                    RD.RequestLocationId, L.RequestLocationName,RD.NumberOfHours, RD.WithDelegation, RD.ApplicationRequestId, 
                                    DEF.DefinitionName, RD.BeginTime, RD.EndTime,RD.OverTimeDate,
                                    WR.RoleTypeEnum, WS.StatusEnum, WS.RequestNumber, WS.CurrentPositionId, WR.CurrentRelatedEntityId, WS.Id AS WorkFlowStatusDataId,  
                                    RD.DefinitionId,WS.LastModifiedStatusDatTimeUtc,  COUNT(RD.ID) OVER()TOTALROWS  
                                    {{SystemUser}}
                                    FROM TableNames_Admin_Requests RD  JOIN TableNames_WorkFlow_InstanceStatusData WS ON WS.Id = RD.WorkFlowStatusDataId
                                    join TableNames_WorkFlow_DefinitionInstance DEF on DEF.Id=RD.DefinitionId
                                    join TableNames_WorkFlow_DefinitionType DefT on DefT.Id=DEF.DefinitionTypeId
                                    JOIN TableNames_WorkFlow_RoleInstance WR   ON RD.Id = WR.RelatedEntityId
                                    left join TableNames_RequestsLocations L on L.Id=RD.RequestLocationId   
                                    {{SystemUser.Join}}
                                    WHERE WR.RelatedEntityTypeEnum =@RequestTypeEnum {{AND}}  
                                    ORDER BY {sort} {dir}  OFFSET @skip ROWS FETCH NEXT @Take ROWS ONLY ;";




            if (displayUserName)
            {
                query = query.Replace("{SystemUser}", @",Sys.UserName as CreatedByUserName");
                // This is an inner join, so requests whose creator has no matching user row drop
                // out of the result.
                query = query.Replace("{SystemUser.Join}", @"JOIN [TableNames_Systems_SystemsUsers] Sys on Sys.Id=RD.CreatedByUserId");
            }
            else
            {
                // Replacing with null deletes the placeholder text.
                query = query.Replace("{SystemUser}", null);
                query = query.Replace("{SystemUser.Join}", null);

            }
            // Get binds no filter beyond the request type, so the marker for more is removed too.
            query = query.Replace("{AND}", null);


            var Parameters = new
            {
                search.RequestTypeEnum,
                skip,
                take,
            };

            TableNames table = new TableNames(true);

            var data = await dbConnection.QueryAsync<OverTimeRequestGridDto>(query, Parameters);

            // The total is read from the first row; an empty page, such as skip 40 over 30
            // matches, reports 0.
            return new PagingResult<OverTimeRequestGridDto>(data, data.Select(x => x.TotalRows).FirstOrDefault());
        }

        /// <summary>
        /// The overtime requests within the filter's dates, in Id order.
        /// </summary>
        private Task<IQueryable<OverTimeRequest>> IndexAll(OverTimeRequestGridFilterDto model)
        {
            // AsNoTracking returns entities that the context will not track, so edits to them are
            // not saved.
            var query = Context.OverTimeRequests.AsNoTracking();
            // A null date leaves that side of the range open.
            if (model.FromDate != null)
                query = query.Where(x => x.FromDate >= model.FromDate);
            if (model.ToDate != null)
                query = query.Where(x => x.ToDate <= model.ToDate);
            // The query is only built, not run; callers execute it when they enumerate it.
            return Task.FromResult<IQueryable<OverTimeRequest>>(query.OrderBy(x => x.Id));
        }
    }
}
