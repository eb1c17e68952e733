/*
 * Exposes four actions under api/Aip/{action}; each runs CheckApiKey on the query-string apiKey
 * with the policy-lookup permission, then wraps the IApiAipService result with ResponseSuccess
 * inside BaseController's CreateResponseAsync. The value CheckApiKey returns is not kept here,
 * unlike in the file jobs. DownloadAipInfo is the only POST.
 */
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Aip.Service.Controllers
{
    /// <summary>
    /// The tenant's labels, policies and templates, and their sync into the database.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class AipController : BaseController
    {
        private readonly IApiAuthService _apiAuthService;
        private readonly IApiAipService _apiAipService;

        public AipController(IApiAuthService apiAuthService, IApiAipService apiAipService)
        {
            _apiAuthService = apiAuthService;
            _apiAipService = apiAipService;
        }

        [HttpPost]
        public Task<IResult> DownloadAipInfo([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                // CheckApiKey runs inside the same lambda, before the download is started, so the
                // download begins only once the check returns.
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiAipService.DownloadAipInfo()));
            });
        }

        /// <summary>
        /// Same pattern as above; the three reads differ only in the service method they call.
        /// </summary>
        [HttpGet]
        public Task<IResult> GetLabels([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiAipService.GetLabels()));
            });
        }

        [HttpGet]
        public Task<IResult> GetPolicies([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiAipService.GetPolicies()));
            });
        }

        [HttpGet]
        public Task<IResult> GetProtections([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiAipService.GetProtections()));
            });
        }
    }
}
