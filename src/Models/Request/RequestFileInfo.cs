using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Base request naming one file, which must be set at construction.
/// </summary>
public class RequestFileInfo : RequestBase
{
    [Required] public required RequestFile file { get; set; }
}
