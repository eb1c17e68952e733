using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Set request with a list of streams; [Required] rejects null but not empty.
/// </summary>
public class RequestMultiStreamSet : RequestBaseSet
{
    [Required]
    public required List<RequestStream> streams { get; set; }
}
