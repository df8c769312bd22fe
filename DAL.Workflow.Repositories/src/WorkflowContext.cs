using DAL.Workflow.Tables.WorkFlow.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;

namespace DAL.Workflow.ApplicationContext
{
    public class WorkflowContext : DbContext
    {
        public WorkflowContext(DbContextOptions<WorkflowContext> options) : base(options)
        {
        }

        public DbSet<OverTimeRequest> OverTimeRequests { get; set; }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            // The workflow dates carry no time zone, as the SQL Server columns did.
            configurationBuilder.Properties<System.DateTime>().HaveColumnType("timestamp without time zone");
        }
    }
}
