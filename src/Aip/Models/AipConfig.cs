/*
 * Holds the sign-in and SDK values as plain properties, each string defaulting to empty rather
 * than null. AipFileService uses ClientId, AppName, AppVersion, MipData and EMail itself and
 * passes the whole object to its auth delegate.
 */
namespace Aip.Service.Aip.Models
{
    /// <summary>
    /// The sign-in and MIP SDK settings that AipSettings.GetConfig copies.
    /// </summary>
    public class AipConfig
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
        public AipAuthLoginType LoginType { get; set; }
    }
}
