/*
 * xUnit tests for the two reads of OverTimeRequestAppService. The constructor gives each test a
 * freshly emptied database through Db.Reset, a new context and service, a signed-in principal and
 * the Default application name. Get is checked against rows seeded by raw SQL into the
 * TableNames_* tables, and Index against entities saved through the context. The tests pin paging
 * totals, sorting and its fallback, the per-application user-name column, the sign-in check, and
 * Index's date filtering and text formatting.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using BLL.Workflow.AppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Tables.WorkFlow;
using DAL.Workflow.Tables.WorkFlow.AdministrativeRequests;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using SST.Global;
using Xunit;

namespace Workflow.Tests
{
    public class OverTimeRequestAppServiceTests : IDisposable
    {
        private readonly WorkflowContext _context;
        private readonly OverTimeRequestAppService _service;

        public OverTimeRequestAppServiceTests()
        {
            // Reset must run before the context is built, because it creates the tables that the
            // context maps.
            Db.Reset();
            _context = Db.NewContext();
            _service = new OverTimeRequestAppService(_context);
            // An identity built with an authentication type string counts as authenticated, which
            // the sign-in check requires; the refusal test builds one without it.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity("test"));
            // ApplicationName is static, so each test resets it to Default after the user-name
            // test changes it.
            GlobalSettings.ApplicationName = ApplicationNameEnum.Default;
        }

        /// <summary>
        /// Only the context is disposed here; the databases are emptied by the next test's Reset
        /// instead.
        /// </summary>
        public void Dispose() => _context.Dispose();

        // Requests 1 to 3 of type 4, dated in reverse order of their ids, and request 4 of type 9.
        private static void SeedRequests() => Db.Exec(Db.Workflow, @"
            INSERT INTO TableNames_WorkFlow_DefinitionType VALUES (1, 'Overtime');
            INSERT INTO TableNames_WorkFlow_DefinitionInstance VALUES (1, 'Overtime flow', 1);
            INSERT INTO TableNames_Systems_SystemsUsers VALUES (7, 'jdoe');
            INSERT INTO TableNames_WorkFlow_InstanceStatusData SELECT i, 2, 'R-' || i, 5, now() FROM generate_series(1, 4) i;
            INSERT INTO TableNames_Admin_Requests (Id, WorkFlowStatusDataId, DefinitionId, RequestDate, CreatedByUserId)
                SELECT i, i, 1, date '2026-01-10' - i, 7 FROM generate_series(1, 4) i;
            INSERT INTO TableNames_WorkFlow_RoleInstance SELECT i, i, CASE WHEN i = 4 THEN 9 ELSE 4 END, 1, i FROM generate_series(1, 4) i;");

        [Fact]
        public async Task GetReturnsThePageAndTheTotalOfAllMatches()
        {
            SeedRequests();

            // Sorted by id descending, the three type-4 matches are 3, 2, 1; skip 1 and take 1
            // leave only 2, while TotalCount still counts all 3.
            var page = await _service.Get(new RequestSearchDto { RequestTypeEnum = 4 }, "id", "DESC", 1, 1);

            Assert.Equal(new[] { 2 }, page.Data.Select(x => x.Id));
            Assert.Equal(3, page.TotalCount);
            // The name comes from the definition instance seeded with id 1, which every request's
            // DefinitionId points to.
            Assert.Equal("Overtime flow", page.Data[0].DefinitionName);
        }

        /// <summary>
        /// Request i is dated 10 January minus i days, so RequestDate ascending gives 3, 2, 1, and
        /// the lowercase asc in that row is accepted as a direction.
        /// </summary>
        [Theory]
        [InlineData("RequestDate", "asc", new[] { 3, 2, 1 })]
        [InlineData("RequestDate desc", "ASC", new[] { 1, 2, 3 })]
        [InlineData("id", "sideways", new[] { 1, 2, 3 })]
        public async Task GetSortsByAPlainColumnAndFallsBackToIdAscending(string sort, string dir, int[] ids)
        {
            SeedRequests();

            // The default skip 0 and take 20 cover all three matches, so the whole order is
            // checked.
            var page = await _service.Get(new RequestSearchDto { RequestTypeEnum = 4 }, sort, dir);

            Assert.Equal(ids, page.Data.Select(x => x.Id));
        }

        /// <summary>
        /// Only Calvadex_food_company gets the creator's name, jdoe from system user 7; under
        /// Default every row's CreatedByUserName stays null.
        /// </summary>
        [Theory]
        [InlineData(ApplicationNameEnum.Calvadex_food_company, "jdoe")]
        [InlineData(ApplicationNameEnum.Default, null)]
        public async Task TheUserNameColumnIsOnlyForOneApplication(ApplicationNameEnum application, string userName)
        {
            SeedRequests();
            GlobalSettings.ApplicationName = application;

            var page = await _service.Get(new RequestSearchDto { RequestTypeEnum = 4 });

            Assert.All(page.Data, x => Assert.Equal(userName, x.CreatedByUserName));
        }

        [Fact]
        public async Task GetWithoutASignedInUserIsRefusedBeforeAnyQuery()
        {
            // An identity built without an authentication type is not authenticated.
            Thread.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity());
            // Any query on this missing database would fail with a database error instead.
            using var context = Db.NewContext(Db.Workflow.Replace("Database=workflow", "Database=missing"));

            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => new OverTimeRequestAppService(context).Get(new RequestSearchDto()));
        }

        [Fact]
        public async Task IndexFiltersProjectsAndPagesWithTheFullTotal()
        {
            // One shared task is attached only to the month-2 request; its receiver's name and
            // CompleteDate are what the first row expects as CreatorUser and CreateDate.
            var task = new SuspendedWFTask { TechTask = new TechTask { ReceiverUser = new User { FullName = "Jane Doe" }, CompleteDate = new DateTime(2026, 2, 3) } };
            // Months 2 and 3 fall inside the 15 January to 31 March filter, but month 4's request
            // starts 1 April and is left out, so the total is 2.
            foreach (var month in new[] { 2, 3, 4 })
                _context.OverTimeRequests.Add(new OverTimeRequest
                {
                    Id = month,
                    FromDate = new DateTime(2026, month, 1),
                    ToDate = new DateTime(2026, month, 2),
                    FromNumberHours = new TimeSpan(17, 5, 0),
                    ToNumberHours = new TimeSpan(19, 30, 0),
                    WFStatus = month == 2 ? WFStatus.Completed : WFStatus.InProgress,
                    WFResult = WFResult.Approved,
                    mySuspendedWFTask = month == 2 ? task : null
                });
            _context.SaveChanges();
            var filter = new OverTimeRequestGridFilterDto { FromDate = new DateTime(2026, 1, 15), ToDate = new DateTime(2026, 3, 31) };
            // Take 1, with skip 0 and then skip 1, reads the two matches one page at a time, and
            // both pages report the full total of 2.
            filter.pagingParam.Take = 1;

            var first = await _service.Index(filter);
            filter.pagingParam.Skip = 1;
            var second = await _service.Index(filter);

            Assert.Equal((2, 2), (first.TotalCount, second.TotalCount));
            var row = Assert.Single(first.Data);
            Assert.Equal(("01-02-2026", "02-02-2026", "17:05", "19:30"), (row.FromDate, row.ToDate, row.FromNumberHours, row.ToNumberHours));
            // The month-2 request is Completed, so its Status is its WFResult name.
            Assert.Equal(("Approved", "Jane Doe", new DateTime(2026, 2, 3)), (row.Status, row.CreatorUser, row.CreateDate));
            // The second page holds request 3, still in progress, so it shows its WFStatus name;
            // this order agrees with both id and date.
            Assert.Equal((3, "InProgress"), (second.Data.Single().Id, second.Data.Single().Status));
        }
    }
}
