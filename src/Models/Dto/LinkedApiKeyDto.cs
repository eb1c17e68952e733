/*
 * Plain copy of an API key row; ServerId must be set at construction, UseYn starts false and
 * DeletedAt null.
 */
namespace Aip.Service.Models.Dto;

public class LinkedApiKeyDto
{
    public int Id { get; set; }
    public required int ServerId { get; set; }
    public string ApiKey { get; set; } = string.Empty;
    public DateTime ExpiredAt { get; set; }
    public DateTime CreatedAt { get; set; }
    public bool UseYn { get; set; } = false;
    public DateTime? DeletedAt { get; set; } = null;
}
