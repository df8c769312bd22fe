using System.Data;
using System.Data.SqlClient;
using DAL.Workflow.ApplicationContext;
using Microsoft.EntityFrameworkCore;
using SST.ArchitectureBase;

namespace BLL.Workflow.AppServices
{
    public abstract class WFCommonRequestFunctions
    {
        protected WFCommonRequestFunctions(WorkflowContext context)
        {
            Context = context;
        }

        protected WorkflowContext Context { get; }

        /// <summary>
        /// A repository on the service's context, and a connection to the same database that the
        /// repository closes when disposed.
        /// </summary>
        protected Repository<T> GetLogDBRepository<T>(out IDbConnection dbConnection)
        {
            dbConnection = new SqlConnection(Context.Database.GetConnectionString());
            return new Repository<T>(Context, dbConnection);
        }
    }

    /// <summary>
    /// The tables that Get reads are named as its TableNames_* tokens.
    /// </summary>
    public class TableNames
    {
        public TableNames()
        {
        }

        public TableNames(bool includeSystemTables)
        {
        }
    }
}
