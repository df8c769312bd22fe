/*
 * Test helpers over two PostgreSQL databases reached over Npgsql. Reset creates the workflow
 * context's tables once per process, then truncates every dbo table in both databases and seeds
 * the one payroll parameter row the sync reads. Exec and Scalar run raw SQL through Dapper, and
 * Sync runs SyncWithPayRollRepo against both databases. Tests run one at a time through the
 * assembly attribute because they all share these databases and the static _tablesMade flag.
 */
using System.Data.SqlClient;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Repositories;
using Dapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Workflow.Tests
{
    /// <summary>
    /// The stand-in databases that stubs/start-db.sh makes, emptied before each test.
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// Search Path=dbo makes unqualified table names resolve to the dbo schema, which is the
        /// schema truncateAll empties.
        /// </summary>
        public const string Workflow = "Host=localhost;Username=workflow;Password=workflow;Database=workflow;Search Path=dbo";
        public const string Payroll = "Host=localhost;Username=workflow;Password=workflow;Database=payroll;Search Path=dbo";
        /// <summary>
        /// Static and unlocked, so it depends on the assembly attribute running tests one at a
        /// time.
        /// </summary>
        private static bool _tablesMade;

        public static WorkflowContext NewContext(string connectionString = Workflow) =>
            new WorkflowContext(new DbContextOptionsBuilder<WorkflowContext>().UseNpgsql(connectionString).Options);

        public static void Reset()
        {
            if (!_tablesMade)
            {
                using var context = NewContext();
                try
                {
                    // When an earlier run already made the tables this throws DuplicateTable,
                    // which is swallowed so a reused database still works; any other error
                    // surfaces.
                    context.GetService<IRelationalDatabaseCreator>().CreateTables();
                }
                catch (PostgresException e) when (e.SqlState == PostgresErrorCodes.DuplicateTable)
                {
                }
                _tablesMade = true;
            }
            // Truncates every table in dbo; CASCADE also empties tables whose foreign keys point
            // at them, so the loop's order does not matter.
            const string truncateAll = @"DO $$ DECLARE t text; BEGIN
                FOR t IN SELECT format('%I.%I', schemaname, tablename) FROM pg_tables WHERE schemaname = 'dbo'
                LOOP EXECUTE 'TRUNCATE ' || t || ' CASCADE'; END LOOP; END $$";
            Exec(Workflow, truncateAll);
            Exec(Payroll, truncateAll);
            // Puts back the row that truncation removed; the insert is by position, so it relies
            // on the column order of MainParameters.
            Exec(Payroll, "INSERT INTO MainParameters VALUES ('Start Period Transaction', 25)");
        }

        public static void Exec(string connectionString, string sql, object param = null)
        {
            using var db = new SqlConnection(connectionString);
            db.Execute(sql, param);
        }

        public static T Scalar<T>(string connectionString, string sql, object param = null)
        {
            using var db = new SqlConnection(connectionString);
            // FirstOrDefault returns default(T) when no row comes back, e.g. 0 for int or null for
            // string.
            return db.Query<T>(sql, param).FirstOrDefault();
        }

        /// <summary>
        /// mainType 0 matches MainRequestMainType.Request, and requestId 0 is passed on unchanged
        /// to the repository.
        /// </summary>
        public static void Sync(int requestType, long requestId = 0, byte mainType = 0)
        {
            using var repo = new SyncWithPayRollRepo(NewContext());
            repo.SyncRequestWithPayRoll(requestType, Workflow, Payroll, mainType, requestId);
        }
    }
}
