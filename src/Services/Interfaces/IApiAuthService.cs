using Microsoft.AspNetCore.Http;

namespace Aip.Service.Services.Interfaces
{
    /// <summary>
    /// Interface for api service.
    /// </summary>
    public interface IApiAuthService
    {
        /// <summary>
        /// Returns an int code rather than a bool, so callers must check its value.
        /// </summary>
        int CheckApiKeyValidation(HttpContext httpContext, string apiKey, int apiId);

        int LoadAuthInformation();
    }
}
