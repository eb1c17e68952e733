namespace Aip.Service.Models.Response;

/// <summary>
/// Result code, message and the number of items the call affected.
/// </summary>
public class GeneralResponse
{
    public int errorCode { get; set; }

    public string errorMessage { get; set; } = string.Empty;

    public int effectCount { get; set; }
}
