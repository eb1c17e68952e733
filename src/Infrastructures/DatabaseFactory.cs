using System.Data;
using Npgsql;

namespace Aip.Service.Infrastructures
{
    /// <summary>
    /// PostgreSQL connections from the connection string "AipDatabase" of the configuration.
    /// </summary>
    public class DatabaseFactory : IDatabaseFactory
    {
        private readonly string? _connectionString;

        public DatabaseFactory(IConfiguration configuration)
        {
            _connectionString = configuration.GetConnectionString("AipDatabase");
        }

        public IDbConnection GetDbConnection()
        {
            return new NpgsqlConnection(_connectionString);
        }
    }
}
