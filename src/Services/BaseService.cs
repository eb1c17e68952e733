/*
 * Holds the shared request checks and response builders used by the AIP services. CheckAipRequest
 * and ValidateMultipartFile turn a client file name into paths under the configured folders,
 * building the stored base name from apiGuid and rejecting anything that is not a bare file name.
 * The Response*Exception helpers map exceptions to error codes. ResponseGetFileInfo,
 * ResponseSetFile and ResponseSetStream copy AIP results into the API reply types, and
 * ResponseSetStream also loads the output file's data. The checks report expected failures through
 * an error code and message instead of throwing.
 */
using Aip.Service.Aip.Exceptions;
using Aip.Service.Aip.Models;
using Aip.Service.Models.App;
using Aip.Service.Models.Request;
using Aip.Service.Models.Response;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using Aip.Service.Utils;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;

namespace Aip.Service.Services
{
    public class BaseService
    {
        /// <summary>
        /// Resolves request and actual file paths, supported file types, display names and the AIP
        /// settings for both this class and derived services.
        /// </summary>
        protected readonly IApiConfigService _aipConfigService;

        /// <summary>
        /// 생성자
        /// </summary>
        public BaseService(IApiConfigService aipConfigService)
        {
            _aipConfigService = aipConfigService;
        }

        /// <summary>
        /// Bare-name test: rejects null or empty, '.' and '..', invalid file-name characters, and
        /// both slash kinds. '\' is listed explicitly because non-Windows invalid-character lists
        /// lack it.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName != "." && fileName != ".."
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName.IndexOfAny(new[] { '/', '\\' }) < 0;
        }

        /// <summary>
        /// Checks a request and returns the file paths to use. A stream request's name is built
        /// from apiGuid and needs no existing file. Otherwise realFileName must be a plain name in
        /// SourceFileDir and already exist. Failures return codes 82, 101 or 102.
        /// </summary>
        protected CheckAip CheckAipRequest(string apiGuid, string dispFileName, string realFileName, bool isStream, int aipJobType)
        {
            string reqFileName = "";
            // A Base64 request has no file on disk yet, so only its generated name is checked, not
            // whether it exists.
            if (isStream) // base64
            {
                // Only the extension of the client's name is kept. For example, apiGuid 'abc' and
                // 'report.docx' give 'abc' plus whatever extension FileUtils.GetExtension returns.
                var streamFileName = apiGuid + FileUtils.GetExtension(dispFileName);
                if (!IsPlainFileName(streamFileName))
                {
                    return new CheckAip(82, "파일 이름에 유효 하지 않은 경로가 포함 되어 있습니다.", dispFileName);
                }
                reqFileName = _aipConfigService.GetRequestFileName(streamFileName);
            }
            else
            {
                // A named-file request must give a bare name that already exists in the request
                // folder, or the check returns 82 or 101.
                if (!IsPlainFileName(realFileName))
                {
                    return new CheckAip(82, "파일 이름에 유효 하지 않은 경로가 포함 되어 있습니다.", dispFileName);
                }
                reqFileName = _aipConfigService.GetRequestFileName(realFileName);
                if (!FileUtils.IsExists(reqFileName)) // exist
                {
                    return new CheckAip(101, "파일이 존재하지 않습니다.", dispFileName);
                }
            }

            // The type is checked on the resolved request path, and a null result means it is
            // unsupported (102). The returned extension replaces the original in both names built
            // below.
            string newFileExt = _aipConfigService.GetSupportedFileType(reqFileName);
            if (newFileExt == null)
            {
                return new CheckAip(102, "지원하지 않는 파일형식 입니다.", dispFileName);
            }

            var check = new CheckAip(0, GlobalConstants.API_RESULT_SUCCESS, dispFileName);
            check.reqFileName = reqFileName;
            check.newFileExt = newFileExt;
            if (isStream)
            {
                // Keeps the client's base name with the supported extension. For example,
                // 'report.docx' with newFileExt '.pdf' becomes 'report.pdf'.
                check.dispFileName = FileUtils.GetFileNameWithoutExtension(dispFileName) + newFileExt;
            }
            else
            {
                check.dispFileName = FileUtils.GetFileNameWithoutExtension(realFileName) + newFileExt;
            }
            // The actual path uses the apiGuid-based base for streams but the real file's base
            // otherwise, always with newFileExt.
            check.actualFileName = _aipConfigService.GetActualFileName(FileUtils.GetFileNameWithoutExtension(isStream ? reqFileName : realFileName) + newFileExt);

            return check;
        }
        /// <summary>
        /// An AipFileException passes its own code and message through; anything else becomes code
        /// 109. The Korean fallback text is used if Message is null.
        /// </summary>
        protected ResponseFile ResponseFileException(Exception exception, string displayFileName)
        {
            if (exception is AipFileException localException)
            {
                return new ResponseFile
                {
                    errorCode = localException.ErrorCode,
                    errorMessage = localException.Message,
                    dispFileName = displayFileName,
                };
            }
            else
            {
                return new ResponseFile
                {
                    errorCode = 109,
                    errorMessage = exception.Message ?? "파일 작업 중에 시스템 오류가 발생했습니다.",
                    dispFileName = displayFileName,
                };
            }
        }
        /// <summary>
        /// Same mapping as ResponseFileException, but producing a ResponseStream for the stream
        /// methods.
        /// </summary>
        protected ResponseStream ResponseStreamException(Exception exception, string displayFileName)
        {
            if (exception is AipFileException localException)
            {
                return new ResponseStream
                {
                    errorCode = localException.ErrorCode,
                    errorMessage = localException.Message,
                    dispFileName = displayFileName,
                };
            }
            else
            {
                return new ResponseStream
                {
                    errorCode = 109,
                    errorMessage = exception.Message ?? "파일 스트림 작업 중에 시스템 오류가 발생했습니다.",
                    dispFileName = displayFileName,
                };
            }
        }
        /// <summary>
        /// Same mapping without a display name, for info queries.
        /// </summary>
        protected ResponseInfo ResponseInfoException(Exception exception)
        {
            if (exception is AipFileException localException)
            {
                return new ResponseInfo
                {
                    errorCode = localException.ErrorCode,
                    errorMessage = localException.Message,
                };
            }
            else
            {
                return new ResponseInfo
                {
                    errorCode = 109,
                    errorMessage = exception.Message ?? "작업 중에 시스템 오류가 발생했습니다.",
                };
            }
        }
        /// <summary>
        /// A null fileInfo still yields a success reply, with both flags false, creationTime set to
        /// now, empty strings and size 0.
        /// </summary>
        protected ResponseInfo ResponseGetFileInfo(AipFileInfo? fileInfo, string displayFileName)
        {
            bool isLabled = false;
            bool isProtected = false;

            // Default used when no content info is present, so the reply never carries an empty
            // date.
            DateTime creationTime = DateTime.Now;
            string contentId = "";
            string owner = "";
            string labelId = "";
            string labelName = "";
            string templateId = "";
            string templateName = "";
            long fileSize = 0;

            if (fileInfo != null)
            {
                fileSize = fileInfo.FileSize;
                if (fileInfo.Content != null)
                {
                    creationTime = fileInfo.Content.CreationTime;
                }

                if (fileInfo.Label != null)
                {
                    isLabled = true;
                    labelId = fileInfo.Label.Id;
                    labelName = fileInfo.Label.Name;
                }

                // Owner and contentId are copied whenever Protection exists, but isProtected
                // becomes true only when a ProtectionDescriptor is also present.
                if (fileInfo.Protection != null)
                {
                    owner = fileInfo.Protection.Owner;
                    contentId = fileInfo.Protection.ContentId;

                    if (fileInfo.Protection.ProtectionDescriptor != null)
                    {
                        isProtected = true;
                        templateId = fileInfo.Protection.ProtectionDescriptor.TemplateId;
                        templateName = fileInfo.Protection.ProtectionDescriptor.Name;
                    }
                }
            }

            // The File* fields repeat labelId, templateId and owner under a second set of names.
            // FileExt is the display name's extension, for example '.docx' for 'a.docx'.
            return new ResponseInfo
            {
                errorCode = 0,
                errorMessage = GlobalConstants.API_RESULT_SUCCESS,
                isLabled = isLabled,
                isProtected = isProtected,
                creationTime = creationTime,
                contentId = contentId,
                owner = owner,
                labelId = labelId,
                labelName = labelName,
                templateId = templateId,
                templateName = templateName,
                dispFileName = displayFileName,

                FileLabelGuid = labelId,
                FileProtectionGuid = templateId,
                FileOwner = owner,
                FileExt = Path.GetExtension(displayFileName),
                FileSize = fileSize
            };
        }
        /// <summary>
        /// Copies errorNo and errorMsg from the AIP result into the reply's error fields. The File*
        /// fields describe the input file and the NewFile* fields describe the output file.
        /// </summary>
        protected ResponseBase ResponseBase(SetFileInfo fileInfo, string displayFileName, string realFileName, string actualFileName)
        {
            var resp = new ResponseBase
            {
                errorCode = fileInfo.errorNo,
                errorMessage = fileInfo.errorMsg,
                dispFileName = displayFileName,
                realFileName = realFileName,
            };

            resp.FileExt = FileUtils.GetExtension(displayFileName);
            resp.FileOwner = fileInfo.fileOwner;
            resp.FileSize = fileInfo.fileSize;
            resp.FileLabelGuid = fileInfo.labelGuid;
            resp.FileProtectionGuid = fileInfo.templateGuid;

            // NewFileName is the display name, while NewFileExt comes from actualFileName, so the
            // two can differ.
            resp.NewFileName = displayFileName;
            resp.NewFileOwner = fileInfo.newFileOwner;
            resp.NewFileExt = FileUtils.GetExtension(actualFileName);
            resp.NewFileSize = fileInfo.newFileSize;
            resp.NewFileLabelGuid = fileInfo.newFileLabelGuid;
            resp.NewFileProtectionGuid = fileInfo.newFileTemplateGuid;

            return resp;
        }
        protected ResponseFile ResponseSetFile(SetFileInfo fileInfo, string displayFileName, string realFileName, string actualFileName)
        {
            var baseResp = ResponseBase(fileInfo, displayFileName, realFileName, actualFileName);

            // The display name is passed through GetDispFileName together with actualFileName
            // before it is returned.
            var resp = new ResponseFile()
            {
                errorCode = baseResp.errorCode,
                errorMessage = baseResp.errorMessage,
                dispFileName = _aipConfigService.GetDispFileName(baseResp.dispFileName, actualFileName),

                FileId = baseResp.FileId,
                FileName = baseResp.FileName,
                FileLabelGuid = baseResp.FileLabelGuid,
                FileProtectionGuid = baseResp.FileProtectionGuid,
                FileOwner = baseResp.FileOwner,
                FileExt = baseResp.FileExt,
                FileSize = baseResp.FileSize,

                NewFileName = baseResp.NewFileName,
                NewFileLabelGuid = baseResp.NewFileLabelGuid,
                NewFileProtectionGuid = baseResp.NewFileProtectionGuid,
                NewFileOwner = baseResp.NewFileOwner,
                NewFileExt = baseResp.NewFileExt,
                NewFileSize = baseResp.NewFileSize
            };

            resp.realFileName = realFileName;
            // Only the name part of the actual path is exposed, not the folder.
            resp.actualFileName = FileUtils.GetFileName(actualFileName);

            return resp;
        }
        /// <summary>
        /// Stream requests have no real file, so an empty realFileName is passed.
        /// </summary>
        protected ResponseStream ResponseSetStream(SetFileInfo fileInfo, string displayFileName, string actualFileName)
        {
            var baseResp = ResponseBase(fileInfo, displayFileName, "", actualFileName);

            var resp = new ResponseStream()
            {
                errorCode = baseResp.errorCode,
                errorMessage = baseResp.errorMessage,
                dispFileName = _aipConfigService.GetDispFileName(baseResp.dispFileName, actualFileName),

                FileId = baseResp.FileId,
                FileName = baseResp.FileName,
                FileLabelGuid = baseResp.FileLabelGuid,
                FileProtectionGuid = baseResp.FileProtectionGuid,
                FileOwner = baseResp.FileOwner,
                FileExt = baseResp.FileExt,
                FileSize = baseResp.FileSize,

                NewFileName = baseResp.NewFileName,
                NewFileLabelGuid = baseResp.NewFileLabelGuid,
                NewFileProtectionGuid = baseResp.NewFileProtectionGuid,
                NewFileOwner = baseResp.NewFileOwner,
                NewFileExt = baseResp.NewFileExt,
                NewFileSize = baseResp.NewFileSize
            };

            resp.outputFileName = FileUtils.GetFileName(actualFileName);
            // Reads the output file back from the actual folder. It must run before any caller
            // deletes that file, which is why the stream methods call it inside their tasks.
            resp.fileData = FileUtils.GetFileData(_aipConfigService.GetActualFileName(actualFileName));

            return resp;
        }
        /// <summary>
        /// Returns code 81 for a missing name, 82 for a path in the name, 83 for empty content and
        /// 84 for a failed save. On success the upload is saved as apiGuid plus its extension. The
        /// caller is responsible for deleting the saved file.
        /// </summary>
        public CheckMultipartFile ValidateMultipartFile(IFormFile file, string apiGuid)
        {
            CheckMultipartFile check = new CheckMultipartFile() { errorCode = 0 };

            var fileName = file.FileName;
            if (fileName == null)
            {
                check.errorCode = 81;
                check.errorMessage = "작업 할 파일 이름을 알 수가 없습니다.";
                check.dispFileName = "UnknownFileName";
                return check;
            }

            // Quick rejection of '..' anywhere in the client name; the stored name is checked
            // again below.
            if (fileName.Contains(".."))
            {
                check.errorCode = 82;
                check.errorMessage = "파일 이름에 유효 하지 않은 경로가 포함 되어 있습니다.";
                return check;
            }

            // Zero-length uploads are refused before anything is written.
            if (file.Length <= 0)
            {
                check.errorCode = 83;
                check.errorMessage = "파일의 내용이 없습니다.";
                return check;
            }

            // The stored name comes from apiGuid plus the upload's extension, so the client's base
            // name is never used on disk.
            var saveFileName = apiGuid + FileUtils.GetExtension(fileName);
            if (!IsPlainFileName(saveFileName))
            {
                check.errorCode = 82;
                check.errorMessage = "파일 이름에 유효 하지 않은 경로가 포함 되어 있습니다.";
                return check;
            }
            var savedFileName = _aipConfigService.GetRequestFileName(saveFileName);

            // Set before saving, so after a code 84 failure the caller can still find and delete a
            // partly written file. For codes 82 and 83, dispFileName is left unset.
            check.dispFileName = fileName;
            check.saveFileName = saveFileName;

            try
            {
                // File.Create overwrites any existing file with the same apiGuid-based name.
                using (var fileStream = File.Create(savedFileName))
                {
                    file.CopyTo(fileStream);
                }
            }
            catch (IOException)
            {
                // Only IOException is mapped to code 84; other exceptions propagate to the caller.
                check.errorCode = 84;
                check.errorMessage = "파일 저장 중에 오류가 발생하였습니다.";
                return check;
            }

            return check;
        }
    }
}
