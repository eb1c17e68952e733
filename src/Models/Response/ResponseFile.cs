namespace Aip.Service.Models.Response;

/// <summary>
/// Adds actualFileName, empty until set, to the ResponseBase fields.
/// </summary>
public class ResponseFile : ResponseBase
{
    public string actualFileName { get; set; } = string.Empty;
}
