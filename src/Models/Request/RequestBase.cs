/*
 * Fields shared by every request: apiKey and email are required in the JSON body, while apiGuid
 * and decryptKey are never read from or written to JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Aip.Service.Models.Request;

public class RequestBase
{
    [Required] public string apiKey { get; set; } = string.Empty;
    [Required] public string email { get; set; } = string.Empty;
    [JsonIgnore] public string apiGuid { get; set; } = string.Empty;
    [JsonIgnore] public string decryptKey { get; set; } = string.Empty;
}
