/*
 * Runs AIP label and protection jobs for API requests. Each call first passes the request through
 * the base class's CheckAipRequest, then opens the checked source file and hands the stream to
 * AipFileService on a pool thread. The returned SetFileInfo becomes a ResponseFile or
 * ResponseInfo, and both failed checks and exceptions come back as error responses rather than
 * throws. Single-file jobs share RunFileJob. The batch SetAipFileLabels keeps going past failed
 * files, and SetLabels maps its results back onto the request's files by position. EncryptFile and
 * DecryptFile go through RunUploadJob, which saves the upload, reuses SetLabel or DelLabel on the
 * saved name, and deletes the saved copy afterwards.
 */
using Aip.Service.Aip.Models;
using Aip.Service.Aip.Serivces;
using Aip.Service.Models.App;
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
    /// The jobs of ApiStreamService on files that already lie in SourceFileDir. The output stays in
    /// TargetFileDir for the caller to fetch; only a saved upload is deleted.
    /// </summary>
    public class ApiFileService : BaseService, IApiFileService
    {
        private readonly Microsoft.Extensions.Logging.ILogger<ApiFileService> _log;
        protected readonly AipFileService _aipFileService;

        /// <summary>
        /// 생성자
        /// </summary>
        public ApiFileService(Microsoft.Extensions.Logging.ILogger<ApiFileService> log, IApiConfigService aipConfigService, AipFileService aipFileService) : base(aipConfigService)
        {
            _log = log;
            _aipFileService = aipFileService;
        }

        /// <summary>
        /// 파일의 AIP 정보(레이블, 보호)를 조회 한다.
        /// </summary>
        public async Task<ResponseInfo> GetInfo(RequestFileInfo req)
        {
            // The job type passed here is 0. The file jobs pass 1 for SetLabel and the batch, 2
            // for DelLabel, 3 for SetProtection and SetLabelProtection, and 4 for both removal
            // calls.
            var check = CheckAipRequest(req.apiGuid, req.file.dispFileName, req.file.realFileName, false, 0);
            if (check.errorCode != 0)
            {
                return new ResponseInfo { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                // Task.Run moves the blocking file open and the AipFileService work off the
                // request thread. Anything thrown inside surfaces at the await and is caught
                // below.
                return await Task.Run(() =>
                {
                    // The stream stays open until ResponseGetFileInfo has been built, since both
                    // calls sit inside the using.
                    using (var stream = File.OpenRead(check.reqFileName))
                    {
                        return ResponseGetFileInfo(_aipFileService.GetFileInfo(stream, check.reqFileName), req.file.dispFileName);
                    }
                });
            }
            catch (Exception e)
            {
                return ResponseInfoException(e);
            }
        }

        /// <summary>
        /// Checks the request, runs the job on the source file and answers with the committed
        /// output. A failed check or a throw becomes the response's error.
        /// </summary>
        private async Task<ResponseFile> RunFileJob(RequestBase req, RequestFile file, int aipJobType, Func<Stream, CheckAip, SetFileInfo> job)
        {
            var check = CheckAipRequest(req.apiGuid, file.dispFileName, file.realFileName, false, aipJobType);
            if (check.errorCode != 0)
            {
                return new ResponseFile { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
            }

            try
            {
                return await Task.Run(() =>
                {
                    using (var stream = File.OpenRead(check.reqFileName))
                    {
                        // The job receives the check as well, so each lambda can pass
                        // check.actualFileName, the name CheckAipRequest settled on, rather than a
                        // name from the request.
                        var info = job(stream, check);
                        // Only the file-name part of info.newFileName is sent back as
                        // actualFileName, so any folder path in the job's output stays out of the
                        // response.
                        return ResponseSetFile(fileInfo: info, displayFileName: file.dispFileName, realFileName: file.realFileName, actualFileName: Path.GetFileName(info.newFileName));
                    }
                });
            }
            catch (Exception e)
            {
                // A failed check never reaches here. Only exceptions from opening the file,
                // running the job or building the response do, and they are reported under the
                // display name.
                return ResponseFileException(e, file.dispFileName);
            }
        }

        /// <summary>
        /// AIP에 설정된 정보(Meta, Protection)를 파일에 입력 한다.
        /// </summary>
        public Task<ResponseFile> SetLabel(RequestFileSet req)
        {
            // An empty template id is passed here. SetLabelProtection makes the same
            // AipFileService.SetLabel call with req.templateGuid instead.
            return RunFileJob(req, req.file, 1, (stream, check) => _aipFileService.SetLabel(stream, check.actualFileName, req.email, req.aipGuid, "", req.comment));
        }

        /// <summary>
        /// 여러 파일에 레이블을 설정 한다. 실패한 파일은 해당 항목의 errorNo, errorMsg로 반환 한다.
        /// </summary>
        public async Task<List<SetFileInfo>> SetAipFileLabels(RequestMultiFileSet reqSet)
        {
            return await Task.Run(() =>
            {
                var result = new List<SetFileInfo>();
                foreach (var file in reqSet.files)
                {
                    // Each file is checked on its own with job type 1. A failed check adds an
                    // error entry and the loop moves on, so the result always holds exactly one
                    // entry per input file, in input order.
                    var check = CheckAipRequest(reqSet.apiGuid, file.dispFileName, file.realFileName, false, 1);
                    if (check.errorCode != 0)
                    {
                        result.Add(new SetFileInfo { errorNo = check.errorCode, errorMsg = check.errorMessage });
                        continue;
                    }
                    try
                    {
                        using (var stream = File.OpenRead(check.reqFileName))
                        {
                            // A stream is opened per file and closed before the next file starts.
                            result.Add(_aipFileService.SetLabel(stream, check.actualFileName, reqSet.email, reqSet.aipGuid, "", reqSet.comment));
                        }
                    }
                    catch (Exception e)
                    {
                        // ResponseFileException yields the same code and message a single-file
                        // call would return; they are then copied into errorNo and errorMsg.
                        var error = ResponseFileException(e, file.dispFileName);
                        result.Add(new SetFileInfo { errorNo = error.errorCode, errorMsg = error.errorMessage });
                    }
                }
                return result;
            });
        }

        public async Task<List<ResponseFile>> SetLabels(RequestMultiFileSet reqSet)
        {
            var infos = await SetAipFileLabels(reqSet);
            // Index i pairs each result with reqSet.files[i]. This works only because
            // SetAipFileLabels adds one entry per file even on failure. For example, with files a,
            // b and c where b fails its check, the second response carries b's names and b's
            // error.
            return infos.Select((info, i) => ResponseSetFile(info, reqSet.files[i].dispFileName, reqSet.files[i].realFileName, Path.GetFileName(info.newFileName))).ToList();
        }

        /// <summary>
        /// 파일의 레이블을 삭제 한다.
        /// </summary>
        public Task<ResponseFile> DelLabel(RequestFileDel req)
        {
            // Passes false as DeleteLabel's last argument. RemoveProtection and
            // RemoveLabelProtection pass true and make an identical call.
            return RunFileJob(req, req.file, 2, (stream, check) => _aipFileService.DeleteLabel(stream, check.actualFileName, req.email, req.comment, false));
        }

        /// <summary>
        /// 파일에 보호를 설정 한다.
        /// </summary>
        public Task<ResponseFile> SetProtection(RequestFileSet req)
        {
            return RunFileJob(req, req.file, 3, (stream, check) => _aipFileService.SetProtection(stream, check.actualFileName, req.email, req.aipGuid, req.comment));
        }

        /// <summary>
        /// 파일의 보호를 해제 한다.
        /// </summary>
        public Task<ResponseFile> RemoveProtection(RequestFileDel req)
        {
            return RunFileJob(req, req.file, 4, (stream, check) => _aipFileService.DeleteLabel(stream, check.actualFileName, req.email, req.comment, true));
        }

        /// <summary>
        /// 파일에 레이블과 보호를 설정 한다.
        /// </summary>
        public Task<ResponseFile> SetLabelProtection(RequestFileAllSet req)
        {
            // Uses job type 3 like SetProtection, but runs through AipFileService.SetLabel with
            // both the label id and the template id.
            return RunFileJob(req, req.file, 3, (stream, check) => _aipFileService.SetLabel(stream, check.actualFileName, req.email, req.aipGuid, req.templateGuid, req.comment));
        }

        /// <summary>
        /// 파일의 레이블과 보호를 해제 한다.
        /// </summary>
        public Task<ResponseFile> RemoveLabelProtection(RequestFileDel req)
        {
            return RunFileJob(req, req.file, 4, (stream, check) => _aipFileService.DeleteLabel(stream, check.actualFileName, req.email, req.comment, true));
        }

        /// <summary>
        /// Saves the upload into SourceFileDir, runs the job on it and deletes the saved upload,
        /// whatever the outcome.
        /// </summary>
        private async Task<ResponseFile> RunUploadJob(IFormFile file, RequestBase baseReq, Func<RequestFile, Task<ResponseFile>> job)
        {
            // Validation runs outside the try, so an exception from ValidateMultipartFile reaches
            // the caller as a throw instead of an error response. The finally below still relies
            // on check.saveFileName.
            var check = ValidateMultipartFile(file, baseReq.apiGuid);
            try
            {
                if (check.errorCode != 0)
                {
                    return new ResponseFile { errorCode = check.errorCode, errorMessage = check.errorMessage, dispFileName = check.dispFileName };
                }

                // The saved file name becomes realFileName, so the inner SetLabel or DelLabel runs
                // its own CheckAipRequest against the saved copy, while the display name comes
                // from the validation.
                return await job(new RequestFile { dispFileName = check.dispFileName, realFileName = check.saveFileName });
            }
            catch (Exception e)
            {
                // Reports the error under the upload's own file name, since the saved name may not
                // exist yet.
                return ResponseFileException(e, file.FileName);
            }
            finally
            {
                // Runs on every path, including a failed validation. DeleteFile does nothing when
                // the path GetRequestFileName builds is not an existing file.
                FileUtils.DeleteFile(_aipConfigService.GetRequestFileName(check.saveFileName));
            }
        }

        /// <summary>
        /// MultipartFile을 암호화 한다.
        /// </summary>
        public Task<ResponseFile> EncryptFile(IFormFile file, RequestBase baseReq)
        {
            // Labels the upload with the configured SetLabelId. The caller's key, email and
            // apiGuid are carried over, and decryptKey is left empty.
            return RunUploadJob(file, baseReq, requestFile => SetLabel(new RequestFileSet
            {
                apiKey = baseReq.apiKey,
                email = baseReq.email,
                apiGuid = baseReq.apiGuid,
                decryptKey = string.Empty,
                file = requestFile,
                aipGuid = _aipConfigService.aipSetting.SetLabelId,
                comment = "EncryptFile"
            }));
        }

        /// <summary>
        /// MultipartFile을 복호화 한다.
        /// </summary>
        public Task<ResponseFile> DecryptFile(IFormFile file, RequestBase baseReq)
        {
            // Goes through DelLabel, so it takes the job-type-2 check and passes false as
            // DeleteLabel's last argument.
            return RunUploadJob(file, baseReq, requestFile => DelLabel(new RequestFileDel
            {
                apiKey = baseReq.apiKey,
                email = baseReq.email,
                apiGuid = baseReq.apiGuid,
                decryptKey = string.Empty,
                file = requestFile,
                comment = "DecryptFile"
            }));
        }
    }
}
