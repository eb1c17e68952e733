using System.Text.Json.Serialization;

namespace Aip.Service.Models.Response;

/// <summary>
/// Returns file content in fileData, while outputFileName is kept out of the JSON output.
/// </summary>
public class ResponseStream : ResponseBase
{
    public string fileData { get; set; } = string.Empty;
    [JsonIgnore]
    public string outputFileName { get; set; } = string.Empty;
}
