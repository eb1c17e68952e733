using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Base request fields plus an optional comment that defaults to empty.
/// </summary>
public class RequestBaseDel : RequestBase
{
    public string comment { get; set; } = string.Empty;
}
