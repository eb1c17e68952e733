using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Base request fields plus a required aipGuid and an optional comment, both empty by default.
/// </summary>
public class RequestBaseSet : RequestBase
{
    [Required] public string aipGuid { get; set; } = string.Empty;
    public string comment { get; set; } = string.Empty;
}
