using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

/// <summary>
/// Del request with a list of files; [Required] rejects a null list, but an empty one passes.
/// </summary>
public class RequestMultiFileDel : RequestBaseDel
{
    [Required]
    public required List<RequestFile> files { get; set; }
}
