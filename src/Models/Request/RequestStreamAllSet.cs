using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Set request for one inline stream that requires a templateGuid in addition to aipGuid.
/// </summary>
public class RequestStreamAllSet : RequestBaseSet
{
    [Required] public required RequestStream stream { get; set; }
    [Required] public string templateGuid { get; set; } = string.Empty;
}
