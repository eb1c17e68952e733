using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Set request for one file that requires a templateGuid in addition to aipGuid.
/// </summary>
public class RequestFileAllSet : RequestBaseSet
{
    [Required] public required RequestFile file { get; set; }
    [Required] public string templateGuid { get; set; } = string.Empty;
}
