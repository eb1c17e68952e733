/*
 * Holds the service settings as plain properties, fills them one key at a time through SetValue,
 * and hands the authentication subset to the AIP layer as an AipConfig. SetValue matches trimmed
 * keys case-insensitively and drops any key it does not recognize. GetConfig copies only the app,
 * tenant, credential and login fields. The directories, label and template ids and file extensions
 * stay on this object. Because GetConfig parses LoginType, LoginType must hold a valid
 * AipAuthLoginType name before GetConfig is called.
 */
using Aip.Service.Aip.Models;

namespace Aip.Service.Configurations
{
    public class AipSettings
    {
        public string AppName { get; set; } = string.Empty;
        public string AppVersion { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string TenantId { get; set; } = string.Empty;
        public string MipData { get; set; } = string.Empty;
        public string Domain { get; set; } = string.Empty;
        public string EMail { get; set; } = string.Empty;
        public string SecretValue { get; set; } = string.Empty;
        public string CertThumbPrint { get; set; } = string.Empty;
        public string LoginType { get; set; } = string.Empty;
        public int ProcessId { get; set; }
        public int AipServerId { get; set; }
        public int Port { get; set; }
        public int Bindings { get; set; }
        public string SourceFileDir { get; set; } = string.Empty;
        public string TargetFileDir { get; set; } = string.Empty;
        public string SetLabelId { get; set; } = string.Empty;
        public string DeleteLabelId { get; set; } = string.Empty;
        public string SetTemplateId { get; set; } = string.Empty;
        public string DeleteTemplateId { get; set; } = string.Empty;
        /// <summary>
        /// SetValue stores these two lowercased, so any extension compared against them has to be
        /// lowercased first.
        /// </summary>
        public string SupportedFileExt { get; set; } = string.Empty;
        public string ProtectedFileExt { get; set; } = string.Empty;

        /// <summary>
        /// Throws whatever GetLoginType throws, so an empty or unrecognized LoginType makes
        /// building the config fail.
        /// </summary>
        public AipConfig GetConfig()
        {
            AipConfig aipConfig = new AipConfig
            {
                AppName = AppName,
                AppVersion = AppVersion,
                ClientId = ClientId,
                TenantId = TenantId,
                MipData = MipData,
                Domain = Domain,
                EMail = EMail,
                SecretValue = SecretValue,
                CertThumbPrint = CertThumbPrint,
                LoginType = GetLoginType()
            };
            return aipConfig;
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException for an empty string or an unknown name. A numeric
        /// string such as "1" is accepted even when no member has that value.
        /// </summary>
        public AipAuthLoginType GetLoginType()
        {
            // LoginType을 AipAuthLoginType으로 변환 (대소문자 무시)
            AipAuthLoginType loginType = (AipAuthLoginType)Enum.Parse(typeof(AipAuthLoginType), LoginType, true);
            return loginType;
        }

        /// <summary>
        /// A null or empty Key returns with nothing changed, and a whitespace-only Key trims to
        /// empty and matches no case. Value is trimmed as well, so it must not be null. Matching
        /// uses OrdinalIgnoreCase, so "clientid" sets ClientId.
        /// </summary>
        public void SetValue(string Key, string Value)
        {
            if (string.IsNullOrEmpty(Key))
            {
                return;
            }
            Key = Key.Trim();
            Value = Value.Trim();

            // Each case compares the trimmed key against one property name. With no default case,
            // an unrecognized key leaves every property as it was.
            switch (Key)
            {
                case string k when k.Equals("AppName", StringComparison.OrdinalIgnoreCase):
                    AppName = Value;
                    break;
                case string k when k.Equals("AppVersion", StringComparison.OrdinalIgnoreCase):
                    AppVersion = Value;
                    break;
                case string k when k.Equals("ClientId", StringComparison.OrdinalIgnoreCase):
                    ClientId = Value;
                    break;
                case string k when k.Equals("TenantId", StringComparison.OrdinalIgnoreCase):
                    TenantId = Value;
                    break;
                case string k when k.Equals("MipData", StringComparison.OrdinalIgnoreCase):
                    MipData = Value;
                    break;
                case string k when k.Equals("LoginType", StringComparison.OrdinalIgnoreCase):
                    LoginType = Value;
                    break;
                case string k when k.Equals("Domain", StringComparison.OrdinalIgnoreCase):
                    Domain = Value;
                    break;
                case string k when k.Equals("EMail", StringComparison.OrdinalIgnoreCase):
                    EMail = Value;
                    break;
                case string k when k.Equals("SecretValue", StringComparison.OrdinalIgnoreCase):
                    SecretValue = Value;
                    break;
                case string k when k.Equals("CertThumbPrint", StringComparison.OrdinalIgnoreCase):
                    CertThumbPrint = Value;
                    break;
                case string k when k.Equals("SourceFileDir", StringComparison.OrdinalIgnoreCase):
                    SourceFileDir = Value;
                    break;
                case string k when k.Equals("TargetFileDir", StringComparison.OrdinalIgnoreCase):
                    TargetFileDir = Value;
                    break;
                case string k when k.Equals("SetLabelId", StringComparison.OrdinalIgnoreCase):
                    SetLabelId = Value;
                    break;
                case string k when k.Equals("DeleteLabelId", StringComparison.OrdinalIgnoreCase):
                    DeleteLabelId = Value;
                    break;
                case string k when k.Equals("SetTemplateId", StringComparison.OrdinalIgnoreCase):
                    SetTemplateId = Value;
                    break;
                case string k when k.Equals("DeleteTemplateId", StringComparison.OrdinalIgnoreCase):
                    DeleteTemplateId = Value;
                    break;
                case string k when k.Equals("SupportedFileExt", StringComparison.OrdinalIgnoreCase):
                    // Value is already trimmed above; ToLower uses the current culture, so " .PDF
                    // " is stored as ".pdf".
                    SupportedFileExt = Value.Trim().ToLower();
                    break;
                case string k when k.Equals("ProtectedFileExt", StringComparison.OrdinalIgnoreCase):
                    ProtectedFileExt = Value.Trim().ToLower();
                    break;

            }
        }
    }
}
