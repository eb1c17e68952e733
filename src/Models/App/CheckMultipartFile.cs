namespace Aip.Service.Models.App;

/// <summary>
/// Result of saving an uploaded file: error details, the client's name and the saved name.
/// </summary>
public class CheckMultipartFile
{
    public int errorCode { get; set; }
    public string errorMessage { get; set; } = string.Empty;
    public string dispFileName { get; set; } = string.Empty;
    public string saveFileName { get; set; } = string.Empty;
}
