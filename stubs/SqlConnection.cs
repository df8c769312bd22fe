// Stand-in for System.Data.SqlClient.SqlConnection: SQL Server can't run here, so every statement
// goes to PostgreSQL through Npgsql. Only the [ ] around identifiers are dropped from command text.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace System.Data.SqlClient
{
    public class SqlConnection : DbConnection
    {
        private readonly NpgsqlConnection _connection;

        public SqlConnection(string connectionString)
        {
            _connection = new NpgsqlConnection(connectionString);
        }

        public override string ConnectionString
        {
            get => _connection.ConnectionString;
            set => _connection.ConnectionString = value;
        }

        public override string Database => _connection.Database;

        public override string DataSource => _connection.DataSource;

        public override string ServerVersion => _connection.ServerVersion;

        public override ConnectionState State => _connection.State;

        public override void ChangeDatabase(string databaseName) => _connection.ChangeDatabase(databaseName);

        public override void Open() => _connection.Open();

        public override void Close() => _connection.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _connection.BeginTransaction(isolationLevel);

        /// <summary>
        /// Unlike SqlClient, a command's Connection is the inner Npgsql one, not this object.
        /// </summary>
        protected override DbCommand CreateDbCommand() => new SqlCommand { Connection = _connection };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _connection.Dispose();
            base.Dispose(disposing);
        }

        private class SqlCommand : NpgsqlCommand
        {
            public override string CommandText
            {
                get => base.CommandText;
                // Unlike SqlClient, which sends text as given, this strips every bracket, even
                // inside string literals.
                set => base.CommandText = value?.Replace("[", "").Replace("]", "");
            }
        }
    }
}
