using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Del request carrying one inline stream, which must be set at construction.
/// </summary>
public class RequestStreamDel : RequestBaseDel
{
    [Required] public required RequestStream stream { get; set; }
}
