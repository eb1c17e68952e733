using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Set request with a list of files; [Required] rejects null but not empty.
/// </summary>
public class RequestMultiFileSet : RequestBaseSet
{
    [Required]
    public required List<RequestFile> files { get; set; }
}
