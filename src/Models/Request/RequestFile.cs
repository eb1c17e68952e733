using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Names one file twice, with a display name and a real name; both are required.
/// </summary>
public class RequestFile
{
    [Required] public string dispFileName { get; set; } = string.Empty;
    [Required] public string realFileName { get; set; } = string.Empty;
}
