/*
 * Base class for the API controllers, giving them one exception-to-response path and helpers that
 * build the ApiResponseModel JSON envelope. Most helpers also write the result code and message
 * into HttpContext.Items under the GlobalConstants keys, so these stay on the request after the
 * action returns. The ApiException catch in CreateResponseAsync is the exception, since that
 * exception carries values recorded before it was thrown. A typical action wraps its body in
 * CreateResponseAsync, calls CheckApiKey first, and returns a ResponseSuccess overload. A failed
 * key check throws an ApiException, which CreateResponseAsync turns into a 400 response.
 */
using Aip.Service.Aip.Exceptions;
using Microsoft.AspNetCore.Mvc;
using Aip.Service.Aip.Models;
using Aip.Service.Exceptions;
using Aip.Service.Models.Response;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;

namespace Aip.Service.Controllers
{
    public class BaseController : ControllerBase
    {
        /// <summary>
        /// Runs the action and turns its exceptions into a BadRequest whose body has success false.
        /// The HTTP status is 400 even when the body's errorCode is 500.
        /// </summary>
        protected async Task<IResult> CreateResponseAsync(Func<Task<IResult>> function)
        {
            IResult response;
            try
            {
                response = await function.Invoke();
            }
            catch (ApiException aipEx)
            {
                // Writes nothing to HttpContext.Items; when the exception comes from
                // ResponseApiKeyValidationError, the code and message were already recorded before
                // it was thrown.
                response = Results.BadRequest(new ApiResponseModel<ApiException> { success = false, errorCode = aipEx.errorCode, errorMessage = aipEx.errorMessage, result = null }); // 예외 형이 일치해야함. => ApiResponseModel<ApiException>
            }
            catch (AipFileException aipFileEx)
            {
                HttpContext.Items[GlobalConstants.API_RESULT_CODE] = aipFileEx.ErrorCode;
                HttpContext.Items[GlobalConstants.API_RESULT_MESSAGE] = aipFileEx.Message;
                response = Results.BadRequest(new ApiResponseModel<AipFileException> { success = false, errorCode = aipFileEx.ErrorCode, errorMessage = aipFileEx.Message, result = null }); // 예외 형이 일치해야함. => ApiResponseModel<AipFileException>
            }
            catch (Exception ex)
            {
                // Any other exception is reported as code 500, with the inner exception's message
                // when there is one, else its own message.
                HttpContext.Items[GlobalConstants.API_RESULT_CODE] = 500;
                HttpContext.Items[GlobalConstants.API_RESULT_MESSAGE] = ex.InnerException?.Message ?? ex.Message;
                response = Results.BadRequest(new ApiResponseModel<Exception> { success = false, errorCode = 500, errorMessage = ex.InnerException?.Message ?? ex.Message, result = null }); // 예외 형이 일치해야함. => ApiResponseModel<Exception>
            }
            return response;
        }

        /// <summary>
        /// Maps the validation result to a Korean message: 0 is success, 1 through 4 are specific
        /// key problems, and any other number, such as 7, gets a generic message prefixed with "7,
        /// ". Records code and message in Items and returns the exception without throwing it; the
        /// caller throws.
        /// </summary>
        protected ApiException ResponseApiKeyValidationError(HttpContext httpContext, int errorNo)
        {
            string message;
            switch (errorNo)
            {
                case 0:
                    message = GlobalConstants.API_RESULT_SUCCESS;
                    break;
                case 1:
                    message = "등록되어 있지 않은 API KEY 입니다.";
                    break;
                case 2:
                    message = "등록되어 있지 않은 IP Address에서 호출된 API KEY 입니다.";
                    break;
                case 3:
                    message = "API KEY 유효기간이 지났습니다.";
                    break;
                case 4:
                    message = "API 사용 권한이 없습니다.";
                    break;
                default:
                    message = errorNo + ", API KEY 유효성 검사 중 알수 없는 오류가 발생하였습니다.";
                    break;
            }
            httpContext.Items[GlobalConstants.API_RESULT_CODE] = errorNo;
            httpContext.Items[GlobalConstants.API_RESULT_MESSAGE] = message;

            return new ApiException(errorNo, message);
        }

        /// <summary>
        /// Checks the API key for the permission that apiId stands for, throws the validation error
        /// when it fails, and returns a new apiGuid for the request.
        /// </summary>
        protected string CheckApiKey(IApiAuthService apiAuthService, string apiKey, int apiId)
        {
            // Any nonzero result aborts the action by throwing; inside CreateResponseAsync this
            // becomes a 400 carrying the same code and message.
            int errorNo = apiAuthService.CheckApiKeyValidation(HttpContext, apiKey, apiId);
            if (errorNo != 0)
            {
                throw ResponseApiKeyValidationError(HttpContext, errorNo);
            }
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// HttpContext에 API응답결과를 설정하고 Json포멧의 응답 데이터를 반환함
        /// </summary>
        /// <param name="context">HttpContext</param>
        /// <param name="response">GeneralResponse를 상속한 응답 객체, IsSuccess값에 따라 API 응답결과를 설정함</param>
        /// <returns>Json포멧의 응답 데이터</returns>
        protected ApiResponseModel<GeneralResponse> ResponseSuccess(HttpContext context, GeneralResponse response)
        {
            context.Items[GlobalConstants.API_RESULT_CODE] = response.errorCode;
            context.Items[GlobalConstants.API_RESULT_MESSAGE] = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage;

            // errorCode 0 gives success true and the success constant as message. Any other code,
            // e.g. 3, gives success false and response.errorMessage. This returns a model, not an
            // IResult, so the HTTP status is left to the caller.
            return new ApiResponseModel<GeneralResponse> { success = (response.errorCode != 0) ? false : true, errorCode = response.errorCode, errorMessage = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage, result = response };
        }

        /// <summary>
        /// List results always succeed; the list is the result.
        /// </summary>
        protected ApiResponseModel<List<T>> ResponseSuccess<T>(HttpContext context, List<T> response)
        {
            // Code and message are written with the indexer, so values set earlier in the same
            // request are overwritten rather than rejected.
            context.Items[GlobalConstants.API_RESULT_CODE] = 0;
            context.Items[GlobalConstants.API_RESULT_MESSAGE] = GlobalConstants.API_RESULT_SUCCESS;

            return new ApiResponseModel<List<T>> { success = true, errorCode = 0, errorMessage = GlobalConstants.API_RESULT_SUCCESS, result = response };
        }

        protected ApiResponseModel<ResponseInfo> ResponseSuccess(HttpContext context, ResponseInfo response)
        {
            context.Items[GlobalConstants.API_RESULT_CODE] = response.errorCode;
            context.Items[GlobalConstants.API_RESULT_MESSAGE] = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage;

            // Items.Add throws if API_RESULT is already present, so only one of the ResponseInfo,
            // ResponseFile and ResponseStream overloads can run per request. The code and message
            // above use the indexer and simply overwrite.
            context.Items.Add(GlobalConstants.API_RESULT, response);

            return new ApiResponseModel<ResponseInfo> { success = (response.errorCode != 0) ? false : true, errorCode = response.errorCode, errorMessage = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage, result = response };
        }

        protected ApiResponseModel<ResponseFile> ResponseSuccess(HttpContext context, ResponseFile response)
        {
            context.Items[GlobalConstants.API_RESULT_CODE] = response.errorCode;
            context.Items[GlobalConstants.API_RESULT_MESSAGE] = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage;

            // Same envelope rules as the ResponseInfo overload, with the file response stored
            // under API_RESULT.
            context.Items.Add(GlobalConstants.API_RESULT, response);

            return new ApiResponseModel<ResponseFile> { success = (response.errorCode != 0) ? false : true, errorCode = response.errorCode, errorMessage = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage, result = response };
        }

        protected ApiResponseModel<ResponseStream> ResponseSuccess(HttpContext context, ResponseStream response)
        {
            context.Items[GlobalConstants.API_RESULT_CODE] = response.errorCode;
            context.Items[GlobalConstants.API_RESULT_MESSAGE] = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage;

            // Same rules again; the stream response object itself is placed in Items, so it stays
            // reachable for the rest of the request.
            context.Items.Add(GlobalConstants.API_RESULT, response);

            return new ApiResponseModel<ResponseStream> { success = (response.errorCode != 0) ? false : true, errorCode = response.errorCode, errorMessage = response.errorCode == 0 ? GlobalConstants.API_RESULT_SUCCESS : response.errorMessage, result = response };
        }
    }
}
