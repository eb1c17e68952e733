using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Set request carrying one required file along with aipGuid.
/// </summary>
public class RequestFileSet : RequestBaseSet
{
    [Required] public required RequestFile file { get; set; }
}
