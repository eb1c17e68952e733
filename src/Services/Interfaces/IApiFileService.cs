using Microsoft.AspNetCore.Http;
using System.Threading.Tasks;
using Aip.Service.Models.Request;
using Aip.Service.Models.Response;
using Aip.Service.Aip.Models;
using System.Collections.Generic;

namespace Aip.Service.Services.Interfaces
{
    /// <summary>
    /// Interface for api service.
    /// </summary>
    public interface IApiFileService
    {
        /// <summary>
        /// Get File Information.
        /// </summary>
        Task<ResponseInfo> GetInfo(RequestFileInfo req);

        /// <summary>
        /// File의 Label 속성 변경.
        /// </summary>
        Task<ResponseFile> SetLabel(RequestFileSet req);

        /// <summary>
        /// Both multi-file methods take the same RequestMultiFileSet. This one reports results as
        /// SetFileInfo, which carries errorNo and errorMsg for each item. SetFileInfo is
        /// IDisposable, so callers may dispose the returned items.
        /// </summary>
        Task<List<SetFileInfo>> SetAipFileLabels(RequestMultiFileSet reqSet);
        
        /// <summary>
        /// This one takes the same input and returns ResponseFile items instead.
        /// </summary>
        Task<List<ResponseFile>> SetLabels(RequestMultiFileSet reqSet);

        /// <summary>
        /// File의 Label 속성 해제.
        /// </summary>
        Task<ResponseFile> DelLabel(RequestFileDel req);
        
        /// <summary>
        /// File의 Protection 속성 변경.
        /// </summary>
        Task<ResponseFile> SetProtection(RequestFileSet req);

        /// <summary>
        /// File의 Protection 속성 해제.
        /// </summary>
        Task<ResponseFile> RemoveProtection(RequestFileDel req);

        /// <summary>
        /// File의 Label & Protection 속성 변경.
        /// </summary>
        Task<ResponseFile> SetLabelProtection(RequestFileAllSet req);

        /// <summary>
        /// File의 Label & Protection 속성 해제.
        /// </summary>
        Task<ResponseFile> RemoveLabelProtection(RequestFileDel req);

        /// <summary>
        /// Encrypt File.
        /// </summary>
        Task<ResponseFile> EncryptFile(IFormFile file, RequestBase baseReq);
        
        /// <summary>
        /// Decrypt File.
        /// </summary>
        Task<ResponseFile> DecryptFile(IFormFile file, RequestBase baseReq);
    }
}
