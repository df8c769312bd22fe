// Stand-in for the maker's DALTATO.Dapper helper: opens a (stand-in) SqlConnection and runs Dapper's Query.
using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;

namespace DALTATO.Dapper
{
    public static class DapperDataLayer
    {
        public static IEnumerable<T> Query<T>(string connectionString, string sql, object param = null)
        {
            using (var db = new SqlConnection(connectionString))
                return db.Query<T>(sql, param);
        }
    }
}
