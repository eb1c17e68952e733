/*
 * Exposes the AIP label and protection operations for files sent either as Base64 text or as
 * multipart uploads. Each stream method checks the request and decodes the Base64 payload into a
 * MemoryStream. It then runs the matching AipFileService call on a thread-pool task and builds the
 * reply through BaseService helpers, and the reply includes the output file's data. Working file
 * names come from the request's apiGuid plus the extension of the display name. Each method
 * deletes its working file in a finally block on success, on an error return and on an exception.
 * EncryptFile and DecryptFile first save the upload to disk, read it back into a stream request,
 * and then reuse SetLabel and DelLabel.
 */
using Aip.Service.Aip.Exceptions;
using Aip.Service.Aip.Serivces;
using Aip.Service.Models.Request;
using Aip.Service.Models.Response;
using Aip.Service.Services.Interfaces;
using Aip.Service.Utils;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Aip.Service.Services
{
    /// <summary>
    /// Inherits _aipConfigService, the name checks and the response builders from BaseService. The
    /// public methods return failures as errorCode and errorMessage on the response, turning caught
    /// exceptions into codes through the BaseService exception helpers.
    /// </summary>
    public class ApiStreamService : BaseService, IApiStreamService
    {
        private readonly Microsoft.Extensions.Logging.ILogger<ApiStreamService> _log;
        /// <summary>
        /// Does the label, protection and info work on an in-memory stream plus a target file name.
        /// Its results go to ResponseSetStream or ResponseGetFileInfo.
        /// </summary>
        protected readonly AipFileService _aipFileService;



        /// <summary>
        /// 생성자
        /// </summary>
        public ApiStreamService(Microsoft.Extensions.Logging.ILogger<ApiStreamService> log, IApiConfigService aipConfigService, AipFileService aipFileService) : base(aipConfigService)
        {
            _log = log;
            _aipFileService = aipFileService;
        }

        /// <summary>
        /// Accepts only a bare file name. It rejects null or empty, '.' and '..', and any character
        /// in Path.GetInvalidFileNameChars. It also rejects both slash kinds explicitly, because on
        /// Linux and macOS that list holds only '/' and the null character, so a backslash would
        /// otherwise get through. BaseService has an identical private copy, which this class
        /// cannot call.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName != "." && fileName != ".."
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName.IndexOfAny(new[] { '/', '\\' }) < 0;
        }

        /// <summary>
        /// 파일의 AIP 정보(레이블, 보호)를 조회 한다.
        /// </summary>
        public async Task<ResponseInfo> GetInfo(RequestStreamInfo req)
        {
            // The client's base name never reaches the file system; only its extension is kept.
            // For example, apiGuid 'abc' with a returned extension '.docx' gives 'abc.docx'.
            var requestFileName = req.apiGuid + FileUtils.GetExtension(req.stream.dispFileName);
            // Returns code 82 before the try, so nothing has been written and no cleanup runs.
            if (!IsPlainFileName(requestFileName))
            {
                return new ResponseInfo { errorCode = 82, errorMessage = "파일 이름에 유효 하지 않은 경로가 포함 되어 있습니다." };
            }
            // Unlike the other stream methods, this one resolves the working path itself instead
            // of through CheckAipRequest, passing the apiGuid-based name straight to
            // GetActualFileName.
            var actualFileName = _aipConfigService.GetActualFileName(requestFileName);

            try
            {
                // The supported-type check uses the client's display name, and a null result means
                // the type is unsupported (code 102). This return is inside the try, so the
                // finally block still deletes actualFileName.
                string newFileExt = _aipConfigService.GetSupportedFileType(req.stream.dispFileName);
                if (newFileExt == null)
                {
                    return new ResponseInfo { errorCode = 102, errorMessage = "지원하지 않는 파일형식 입니다." };
                }

                // Decoding and the AIP call are synchronous, so they run on an awaited thread-pool
                // task. Invalid Base64 throws FormatException inside the task, and await rethrows
                // it into the catch below.
                Task<ResponseInfo> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // ResponseGetFileInfo turns a null file info into a success with default
                        // values, not into an error.
                        return ResponseGetFileInfo(_aipFileService.GetFileInfo(stream, actualFileName), req.stream.dispFileName);
                    }
                });
                ResponseInfo response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                // An AipFileException keeps its own code and message; any other exception becomes
                // code 109.
                return ResponseInfoException(e);
            }
            finally
            {
                // Runs after every path through the try, including the 102 return and any
                // exception.
                FileUtils.DeleteFile(actualFileName);
            }
        }
        /// <summary>
        /// AIP에 설정된 정보(Meta, Protection)를 파일에 입력 한다.
        /// </summary>
        public async Task<ResponseStream> SetLabel(RequestStreamSet req)
        {
            // For a stream request the real file name is empty and no existing file is needed. The
            // check yields check.actualFileName, the path that is later deleted. A failure (82 or
            // 102) returns before the try, so no cleanup runs.
            var check = CheckAipRequest(req.apiGuid, req.stream.dispFileName, "", true, 1);
            if (check.errorCode != 0)
            {
                return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                // ResponseSetStream is called inside the task, so the reply, including the output
                // file's data, is complete before the finally block's cleanup runs.
                Task<ResponseStream> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // Passes an empty string in the template position; SetLabelProtection
                        // passes req.templateGuid there instead.
                        var info = _aipFileService.SetLabel(stream, check.actualFileName, req.email, req.aipGuid, "", req.comment);
                        // Only the name part of info.newFileName is passed. ResponseSetStream
                        // resolves it back to a full path with GetActualFileName to read the data
                        // and reports it as outputFileName.
                        return ResponseSetStream(fileInfo: info, displayFileName: req.stream.dispFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
                ResponseStream response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                // Echoes the client's display name so the error can be matched to its file.
                return ResponseStreamException(e, req.stream.dispFileName);
            }
            finally
            {
                // Removes the working file whether labelling succeeded, failed or threw.
                FileUtils.DeleteFile(check.actualFileName);
            }
        }
        /// <summary>
        /// 파일의 레이블을 삭제 한다.
        /// </summary>
        public async Task<ResponseStream> DelLabel(RequestStreamDel req)
        {
            // Same check as SetLabel; a failure returns 82 or 102 before any file work.
            var check = CheckAipRequest(req.apiGuid, req.stream.dispFileName, "", true, 2);
            if (check.errorCode != 0)
            {
                return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                Task<ResponseStream> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // Passes false as the last DeleteLabel argument, where RemoveProtection
                        // and RemoveLabelProtection pass true.
                        var info = _aipFileService.DeleteLabel(stream, check.actualFileName, req.email, req.comment, false);
                        return ResponseSetStream(fileInfo: info, displayFileName: req.stream.dispFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
                ResponseStream response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                return ResponseStreamException(e, req.stream.dispFileName);
            }
            finally
            {
                // Cleanup runs after the response has already been built inside the task.
                FileUtils.DeleteFile(check.actualFileName);
            }
        }
        /// <summary>
        /// 파일에 보호를 설정 한다.
        /// </summary>
        public async Task<ResponseStream> SetProtection(RequestStreamSet req)
        {
            var check = CheckAipRequest(req.apiGuid, req.stream.dispFileName, "", true, 3);
            if (check.errorCode != 0)
            {
                return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                Task<ResponseStream> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // Calls SetProtection with aipGuid and comment only; no template argument
                        // is given here.
                        var info = _aipFileService.SetProtection(stream, check.actualFileName, req.email, req.aipGuid, req.comment);
                        return ResponseSetStream(fileInfo: info, displayFileName: req.stream.dispFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
                ResponseStream response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                return ResponseStreamException(e, req.stream.dispFileName);
            }
            finally
            {
                // Deletes check.actualFileName on every exit from the try.
                FileUtils.DeleteFile(check.actualFileName);
            }
        }
        /// <summary>
        /// 파일의 보호를 해제 한다.
        /// </summary>
        public async Task<ResponseStream> RemoveProtection(RequestStreamDel req)
        {
            var check = CheckAipRequest(req.apiGuid, req.stream.dispFileName, "", true, 4);
            if (check.errorCode != 0)
            {
                return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                Task<ResponseStream> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // Same DeleteLabel call as DelLabel, but with true as the last argument.
                        var info = _aipFileService.DeleteLabel(stream, check.actualFileName, req.email, req.comment, true);
                        return ResponseSetStream(fileInfo: info, displayFileName: req.stream.dispFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
                ResponseStream response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                return ResponseStreamException(e, req.stream.dispFileName);
            }
            finally
            {
                FileUtils.DeleteFile(check.actualFileName);
            }
        }
        /// <summary>
        /// 파일에 레이블과 보호를 설정 한다.
        /// </summary>
        public async Task<ResponseStream> SetLabelProtection(RequestStreamAllSet req)
        {
            var check = CheckAipRequest(req.apiGuid, req.stream.dispFileName, "", true, 3);
            if (check.errorCode != 0)
            {
                return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                Task<ResponseStream> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // Passes both req.aipGuid and req.templateGuid to SetLabel, while the
                        // SetLabel method passes an empty template.
                        var info = _aipFileService.SetLabel(stream, check.actualFileName, req.email, req.aipGuid, req.templateGuid, req.comment);
                        return ResponseSetStream(fileInfo: info, displayFileName: req.stream.dispFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
                ResponseStream response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                return ResponseStreamException(e, req.stream.dispFileName);
            }
            finally
            {
                // Deletes the working file on every exit from the try.
                FileUtils.DeleteFile(check.actualFileName);
            }
        }
        /// <summary>
        /// 파일의 레이블과 보호를 해제 한다.
        /// </summary>
        public async Task<ResponseStream> RemoveLabelProtection(RequestStreamDel req)
        {
            var check = CheckAipRequest(req.apiGuid, req.stream.dispFileName, "", true, 4);
            if (check.errorCode != 0)
            {
                return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                Task<ResponseStream> responseTask = Task.Run(() =>
                {
                    using (var stream = new MemoryStream(Convert.FromBase64String(req.stream.fileData)))
                    {
                        // Passes true as the last DeleteLabel argument, matching RemoveProtection.
                        var info = _aipFileService.DeleteLabel(stream, check.actualFileName, req.email, req.comment, true);
                        return ResponseSetStream(fileInfo: info, displayFileName: req.stream.dispFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
                ResponseStream response = await responseTask;

                return response;
            }
            catch (Exception e)
            {
                return ResponseStreamException(e, req.stream.dispFileName);
            }
            finally
            {
                FileUtils.DeleteFile(check.actualFileName);
            }
        }
        /// <summary>
        /// MultipartFile을 암호화 한다.
        /// </summary>
        public async Task<ResponseStream> EncryptFile(IFormFile file, RequestBase baseReq)
        {
            // Saves the upload to the request folder as apiGuid plus its extension before anything
            // else. It runs before the try, so an exception it throws reaches the caller instead
            // of becoming a ResponseStream.
            var check = ValidateMultipartFile(file, baseReq.apiGuid);
            try
            {
                // The error check is inside the try so the finally still removes a file left by a
                // failed save (code 84), since saveFileName is already set by then.
                if (check.errorCode != 0)
                {
                    return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
                }

                // Resolves to the same path that ValidateMultipartFile wrote the upload to.
                var savedFileName = _aipConfigService.GetRequestFileName(check.saveFileName);
                // Rebuilds the upload as a stream request. fileData comes from
                // FileUtils.GetFileData, and SetLabel decodes it with Convert.FromBase64String.
                // The label id is the configured SetLabelId, not a value from the client.
                var req = new RequestStreamSet
                {
                    apiKey= baseReq.apiKey,
                    email = baseReq.email,
                    apiGuid = baseReq.apiGuid,
                    decryptKey = string.Empty,
                    stream = new RequestStream
                    {
                        dispFileName = check.dispFileName,
                        fileData = FileUtils.GetFileData(savedFileName),
                    },
                    aipGuid = _aipConfigService.aipSetting.SetLabelId,
                    comment = "EncryptFile"
                };

                // SetLabel does its own checks, cleanup and exception mapping, so its result is
                // returned unchanged.
                var result = await SetLabel(req);
                return result;
            }
            catch (Exception e)
            {
                // Uses the upload's own name, since check may not hold a display name.
                return ResponseStreamException(e, file.FileName);
            }
            finally
            {
                // Removes the saved upload; SetLabel's finally removes only its actual file.
                FileUtils.DeleteFile(_aipConfigService.GetRequestFileName(check.saveFileName));
            }
        }
        /// <summary>
        /// MultipartFile을 복호화 한다.
        /// </summary>
        public async Task<ResponseStream> DecryptFile(IFormFile file, RequestBase baseReq)
        {
            // Same save-first validation as EncryptFile, also outside the try.
            var check = ValidateMultipartFile(file, baseReq.apiGuid);
            try
            {
                if (check.errorCode != 0)
                {
                    return new ResponseStream { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
                }

                var savedFileName = _aipConfigService.GetRequestFileName(check.saveFileName);
                // Builds a removal request from the saved upload; no label id is needed because
                // DelLabel only removes.
                var req = new RequestStreamDel
                {
                    apiKey = baseReq.apiKey,
                    email = baseReq.email,
                    apiGuid = baseReq.apiGuid,
                    decryptKey = string.Empty,
                    stream = new RequestStream
                    {
                        dispFileName = check.dispFileName,
                        fileData = FileUtils.GetFileData(savedFileName),
                    },
                    comment = "DecryptFile"
                };

                // DelLabel passes false as the last DeleteLabel argument, so this path does not
                // take the remove-protection branch that RemoveProtection uses.
                var result = await DelLabel(req);
                return result;
            }
            catch (Exception e)
            {
                return ResponseStreamException(e, file.FileName);
            }
            finally
            {
                // Deletes the saved upload whatever DelLabel returned.
                FileUtils.DeleteFile(_aipConfigService.GetRequestFileName(check.saveFileName));
            }
        }

    }
}
