using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Del request with a list of inline streams; [Required] rejects a null list, but an empty one
/// still passes.
/// </summary>
public class RequestMultiStreamDel : RequestBaseDel
{
    [Required]
    public required List<RequestStream> streams { get; set; }
}
