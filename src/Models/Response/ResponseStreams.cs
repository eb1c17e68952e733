using System.Text.Json.Serialization;

namespace Aip.Service.Models.Response;

/// <summary>
/// Same shape as ResponseStream: fileData is serialized, but outputFileName is left out of JSON.
/// </summary>
public class ResponseStreams : ResponseBase
{
    public string fileData { get; set; } = string.Empty;
    [JsonIgnore]
    public string outputFileName { get; set; } = string.Empty;
}
