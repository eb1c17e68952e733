namespace Aip.Service.Models.Response;

/// <summary>
/// The JSON envelope of every API response.
/// </summary>
public class ApiResponseModel<T>
{
    public bool success { get; set; }

    public int errorCode { get; set; }

    public string errorMessage { get; set; } = string.Empty;

    public T? result { get; set; }
}
