namespace Aip.Service.Models.Response;

/// <summary>
/// Error reply body: a numeric code and a message that defaults to empty.
/// </summary>
public class ResponseError
{
    public int errorCode { get; set; }

    public string errorMessage { get; set; } = string.Empty;
}
