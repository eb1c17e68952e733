/*
 * Declares database operations: reloading data and listing linked systems, servers, API keys and
 * decrypt keys as DTOs.
 */
using Aip.Service.Models.Dto;
using Aip.Service.Models.Response;
using System.Threading.Tasks;

namespace Aip.Service.Services.Interfaces
{
    /// <summary>
    /// Interface for api service.
    /// </summary>
    public interface IApiDbService
    {
        /// <summary>
        /// Same signature as IAipDbRepository.ReloadDatabase, as are the four list methods below.
        /// </summary>
        Task<GeneralResponse> ReloadDatabase();

        Task<List<LinkedSystemDto>> GetLinkedSystems();
        Task<List<LinkedServerDto>> GetLinkedServers();
        Task<List<LinkedApiKeyDto>> GetLinkedApiKeys();
        Task<List<LinkedDecryptKeyDto>> GetLinkedDecryptKeys();
    }
}
