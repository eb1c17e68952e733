using System.Data;


namespace Aip.Service.Infrastructures
{
    /// <summary>
    /// Interface for database service.
    /// </summary>
    public interface IDatabaseFactory
    {
        /// <summary>
        /// Returns the provider-neutral IDbConnection, so repositories don't depend on one database
        /// engine.
        /// </summary>
        IDbConnection GetDbConnection();
    }
}
