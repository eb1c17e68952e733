namespace Aip.Service.Repositories
{
    /// <summary>
    /// HttpContext.Items keys of the API result, the success message and the API ids that
    /// IApiAuthService.CheckApiKeyValidation checks.
    /// </summary>
    public static class GlobalConstants
    {
        public const string API_RESULT_CODE = "API_RESULT_CODE";
        public const string API_RESULT_MESSAGE = "API_RESULT_MESSAGE";
        public const string API_RESULT = "API_RESULT";
        public const string API_RESULT_SUCCESS = "정상 처리 되었습니다.";

        /// <summary>
        /// API 권한 ID (LinkedApiKey의 권한 항목)
        /// </summary>
        public const int API_ID_POLICY_LOOKUP = 1;
        public const int API_ID_FILE_INFO_LOOKUP = 2;
        public const int API_ID_APPLY_LABEL = 3;
        public const int API_ID_RELEASE_LABEL = 4;
        public const int API_ID_ENCRYPTION_FILE = 5;
        public const int API_ID_DECRYPTION_FILE = 6;
    }
}
