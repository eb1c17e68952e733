using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Del request naming one file, which must be set at construction.
/// </summary>
public class RequestFileDel : RequestBaseDel
{
    [Required] public required RequestFile file { get; set; }
}
