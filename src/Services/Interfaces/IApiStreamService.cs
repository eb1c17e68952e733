using Microsoft.AspNetCore.Http;
using Aip.Service.Models.Request;
using Aip.Service.Models.Response;
using System.Threading.Tasks;

namespace Aip.Service.Services.Interfaces
{
    /// <summary>
    /// Interface for api service.
    /// </summary>
    public interface IApiStreamService
    {
        /// <summary>
        /// Get File Information.
        /// </summary>
        Task<ResponseInfo> GetInfo(RequestStreamInfo req);

        /// <summary>
        /// Stream Label 속성 변경.
        /// </summary>
        Task<ResponseStream> SetLabel(RequestStreamSet req);

        /// <summary>
        /// Stream Label 속성 해제.
        /// </summary>
        Task<ResponseStream> DelLabel(RequestStreamDel req);

        /// <summary>
        /// Stream Protection 속성 변경.
        /// </summary>
        Task<ResponseStream> SetProtection(RequestStreamSet req);

        /// <summary>
        /// Stream Protection 속성 해제.
        /// </summary>
        Task<ResponseStream> RemoveProtection(RequestStreamDel req);

        /// <summary>
        /// Stream Label & Protection 속성 변경.
        /// </summary>
        Task<ResponseStream> SetLabelProtection(RequestStreamAllSet req);

        /// <summary>
        /// Stream Label & Protection 속성 해제.
        /// </summary>
        Task<ResponseStream> RemoveLabelProtection(RequestStreamDel req);

        /// <summary>
        /// Encrypt File.
        /// </summary>
        Task<ResponseStream> EncryptFile(IFormFile file, RequestBase baseReq);

        /// <summary>
        /// Decrypt File.
        /// </summary>
        Task<ResponseStream> DecryptFile(IFormFile file, RequestBase baseReq);


    }
}
