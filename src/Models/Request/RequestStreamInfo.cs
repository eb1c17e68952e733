using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Base request carrying one stream, which must be set at construction.
/// </summary>
public class RequestStreamInfo : RequestBase
{
    [Required] public required RequestStream stream { get; set; }
}
