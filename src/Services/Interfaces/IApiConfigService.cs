/*
 * Declares the configuration service, which exposes AipSettings and maps display, request and
 * actual file names and supported types.
 */
using Aip.Service.Configurations;

namespace Aip.Service.Services.Interfaces
{
    public interface IApiConfigService
    {
        AipSettings aipSetting { get; }

        string GetDispFileName(string dispFileName, string outputFileName);

        string GetRequestFileName(string realFileName);

        string GetActualFileName(string fileName);

        string GetSupportedFileType(string fileName);

        AipSettings GetAipSettings();

        /// <summary>
        /// Returns a plain int, so it runs synchronously.
        /// </summary>
        int DownloadAipFileInformations();
    }
}
