using System.ComponentModel.DataAnnotations;

namespace Aip.Service.Models.Request;

/// <summary>
/// Set request carrying one required stream along with aipGuid.
/// </summary>
public class RequestStreamSet : RequestBaseSet
{
    [Required] public required RequestStream stream { get; set; }
}
