/*
 * Follows FileController's permission scheme for nine POST actions under api/Stream/{action},
 * calling IApiStreamService instead and offering no batch SetLabels. Each action writes what
 * CheckApiKey returns into req.apiGuid before the service call runs inside CreateResponseAsync.
 * GetInfo needs file info lookup, SetLabel apply label and DelLabel release label; the three
 * setting actions need the encryption permission and the three removing actions the decryption
 * permission.
 */
using Aip.Service.Models.Request;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Aip.Service.Controllers
{
    /// <summary>
    /// Jobs on a file sent as base64; the answer carries the result as base64.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class StreamController : BaseController
    {
        private readonly IApiAuthService _apiAuthService;
        private readonly IApiStreamService _apiStreamService;

        public StreamController(IApiAuthService apiAuthService, IApiStreamService apiStreamService)
        {
            _apiAuthService = apiAuthService;
            _apiStreamService = apiStreamService;
        }

        /// <summary>
        /// Bodies bind to the RequestStream* models rather than the RequestFile* ones.
        /// </summary>
        [HttpPost]
        public Task<IResult> GetInfo(RequestStreamInfo req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_FILE_INFO_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.GetInfo(req)));
            });
        }

        [HttpPost]
        public Task<IResult> SetLabel(RequestStreamSet req)
        {
            return CreateResponseAsync(async () =>
            {
                // apiGuid is assigned after binding, replacing anything the body carried in that
                // field.
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_APPLY_LABEL);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.SetLabel(req)));
            });
        }

        [HttpPost]
        public Task<IResult> DelLabel(RequestStreamDel req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_RELEASE_LABEL);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.DelLabel(req)));
            });
        }

        /// <summary>
        /// Reuses RequestStreamSet, the same body type as SetLabel, and differs only in permission
        /// and service call.
        /// </summary>
        [HttpPost]
        public Task<IResult> SetProtection(RequestStreamSet req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_ENCRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.SetProtection(req)));
            });
        }

        [HttpPost]
        public Task<IResult> RemoveProtection(RequestStreamDel req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_DECRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.RemoveProtection(req)));
            });
        }

        /// <summary>
        /// Label and protection together: encryption permission only.
        /// </summary>
        [HttpPost]
        public Task<IResult> SetLabelProtection(RequestStreamAllSet req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_ENCRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.SetLabelProtection(req)));
            });
        }

        /// <summary>
        /// Removing both: decryption permission only, with no separate release-label check.
        /// </summary>
        [HttpPost]
        public Task<IResult> RemoveLabelProtection(RequestStreamDel req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_DECRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.RemoveLabelProtection(req)));
            });
        }

        /// <summary>
        /// Takes a multipart upload like the FileController counterpart, yet routes to the stream
        /// service.
        /// </summary>
        [HttpPost]
        public Task<IResult> EncryptFile(IFormFile file, [FromForm] RequestBase req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_ENCRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.EncryptFile(file, req)));
            });
        }

        [HttpPost]
        public Task<IResult> DecryptFile(IFormFile file, [FromForm] RequestBase req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_DECRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiStreamService.DecryptFile(file, req)));
            });
        }
    }
}
