/*
 * Declares the asynchronous AIP service contract: a download step reporting a GeneralResponse, and
 * lists of labels, policies and protection templates.
 */
using Aip.Service.Models.Request;
using Aip.Service.Models.Response;
using System.Threading.Tasks;
using Aip.Service.Aip.Models;

namespace Aip.Service.Services.Interfaces
{
    public interface IApiAipService
    {
        Task<GeneralResponse> DownloadAipInfo();

        Task<List<AipLabel>> GetLabels();

        /// <summary>
        /// Policies come back as AipLabel objects.
        /// </summary>
        Task<List<AipLabel>> GetPolicies();

        Task<List<AipTemplate>> GetProtections();
    }
}
