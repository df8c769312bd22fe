/*
 * Contract for copying one or all workflow requests of a type into the payroll database.
 */
namespace DAL.Workflow.IRepositories
{
    public interface ISyncWithPayRollRepo
    {
        void SyncRequestWithPayRoll(int requestType, string connectionString, string payrollConnectionString, byte mainType, long requestId = 0);
    }
}
