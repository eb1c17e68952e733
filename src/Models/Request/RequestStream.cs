using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// One file sent inline: a display name and its content as a string in fileData, both required.
/// </summary>
public class RequestStream
{
    [Required] public string dispFileName { get; set; } = string.Empty;
    [Required] public string fileData { get; set; } = string.Empty;
}
