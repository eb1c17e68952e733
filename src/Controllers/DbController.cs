/*
 * Serves five actions under api/Db/{action}; every one runs CheckApiKey on the query-string apiKey
 * with the policy-lookup permission before calling IApiDbService. ReloadDatabase is the only POST;
 * the four Get actions return the linked systems, servers, API keys and decrypt keys as the
 * service gives them. Each body runs inside BaseController's CreateResponseAsync and is wrapped by
 * ResponseSuccess with the HttpContext.
 */
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Aip.Service.Controllers
{
    /// <summary>
    /// The linked systems, servers and keys, and the reload of the API keys.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class DbController : BaseController
    {
        private readonly IApiAuthService _apiAuthService;
        private readonly IApiDbService _apiDbService;

        public DbController(IApiAuthService apiAuthService, IApiDbService apiDbService)
        {
            _apiAuthService = apiAuthService;
            _apiDbService = apiDbService;
        }

        [HttpPost]
        public Task<IResult> ReloadDatabase([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                // Because the check uses API_ID_POLICY_LOOKUP, any key allowed to read policies
                // can also call this reload.
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiDbService.ReloadDatabase()));
            });
        }

        /// <summary>
        /// The four reads below take no paging or filter parameters besides apiKey and return whole
        /// lists.
        /// </summary>
        [HttpGet]
        public Task<IResult> GetLinkedSystems([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiDbService.GetLinkedSystems()));
            });
        }

        [HttpGet]
        public Task<IResult> GetLinkedServers([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiDbService.GetLinkedServers()));
            });
        }

        /// <summary>
        /// The permission that lists the API keys here is the same one every action in this
        /// controller checks.
        /// </summary>
        [HttpGet]
        public Task<IResult> GetLinkedApiKeys([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiDbService.GetLinkedApiKeys()));
            });
        }

        [HttpGet]
        public Task<IResult> GetLinkedDecryptKeys([FromQuery] string apiKey)
        {
            return CreateResponseAsync(async () =>
            {
                CheckApiKey(_apiAuthService, apiKey, GlobalConstants.API_ID_POLICY_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiDbService.GetLinkedDecryptKeys()));
            });
        }
    }
}
