/*
 * Maps ten POST actions under api/File/{action} onto IApiFileService. Each action checks the
 * request's apiKey against one permission id and stores what CheckApiKey returns in req.apiGuid
 * before the service call. Permissions pair up as: file info lookup for GetInfo, apply label for
 * SetLabel and SetLabels, release label for DelLabel, encryption for SetProtection,
 * SetLabelProtection and EncryptFile, and decryption for RemoveProtection, RemoveLabelProtection
 * and DecryptFile.
 */
using Aip.Service.Models.Request;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace Aip.Service.Controllers
{
    /// <summary>
    /// Jobs on a file in the shared source folder; the result stays in the target folder.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class FileController : BaseController
    {
        private readonly IApiAuthService _apiAuthService;
        private readonly IApiFileService _apiFileService;

        public FileController(IApiAuthService apiAuthService, IApiFileService apiFileService)
        {
            _apiAuthService = apiAuthService;
            _apiFileService = apiFileService;
        }

        /// <summary>
        /// The body binds as RequestFileInfo; apiGuid is then overwritten, so any value the client
        /// sent in that field is replaced before the service sees it.
        /// </summary>
        [HttpPost]
        public Task<IResult> GetInfo(RequestFileInfo req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_FILE_INFO_LOOKUP);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.GetInfo(req)));
            });
        }

        /// <summary>
        /// SetLabel and SetProtection share the RequestFileSet body but check different
        /// permissions.
        /// </summary>
        [HttpPost]
        public Task<IResult> SetLabel(RequestFileSet req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_APPLY_LABEL);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.SetLabel(req)));
            });
        }

        /// <summary>
        /// Batch form of SetLabel: one key check with the apply-label permission covers every file
        /// in the request.
        /// </summary>
        [HttpPost]
        public Task<IResult> SetLabels(RequestMultiFileSet req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_APPLY_LABEL);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.SetLabels(req)));
            });
        }

        /// <summary>
        /// Releasing a label uses its own permission; removing protection needs the decryption
        /// permission instead.
        /// </summary>
        [HttpPost]
        public Task<IResult> DelLabel(RequestFileDel req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_RELEASE_LABEL);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.DelLabel(req)));
            });
        }

        [HttpPost]
        public Task<IResult> SetProtection(RequestFileSet req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_ENCRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.SetProtection(req)));
            });
        }

        [HttpPost]
        public Task<IResult> RemoveProtection(RequestFileDel req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_DECRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.RemoveProtection(req)));
            });
        }

        /// <summary>
        /// Setting label and protection together needs only the encryption permission, not
        /// apply-label.
        /// </summary>
        [HttpPost]
        public Task<IResult> SetLabelProtection(RequestFileAllSet req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_ENCRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.SetLabelProtection(req)));
            });
        }

        /// <summary>
        /// Likewise, removing both needs only the decryption permission.
        /// </summary>
        [HttpPost]
        public Task<IResult> RemoveLabelProtection(RequestFileDel req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_DECRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.RemoveLabelProtection(req)));
            });
        }

        /// <summary>
        /// Multipart upload: the file part binds to IFormFile and the other form fields bind to
        /// RequestBase through [FromForm].
        /// </summary>
        [HttpPost]
        public Task<IResult> EncryptFile(IFormFile file, [FromForm] RequestBase req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_ENCRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.EncryptFile(file, req)));
            });
        }

        /// <summary>
        /// Same form shape as EncryptFile, checked with the decryption permission.
        /// </summary>
        [HttpPost]
        public Task<IResult> DecryptFile(IFormFile file, [FromForm] RequestBase req)
        {
            return CreateResponseAsync(async () =>
            {
                req.apiGuid = CheckApiKey(_apiAuthService, req.apiKey, GlobalConstants.API_ID_DECRYPTION_FILE);
                return Results.Ok(ResponseSuccess(HttpContext, await _apiFileService.DecryptFile(file, req)));
            });
        }
    }
}
