/*
 * Plain copy of a decrypt key row; unlike the API key form, ServerId is optional and may stay
 * zero.
 */
namespace Aip.Service.Models.Dto;

public class LinkedDecryptKeyDto
{
    public int Id { get; set; }
    public int ServerId { get; set; }
    public string DecryptKey { get; set; } = string.Empty;
    public DateTime ExpiredAt { get; set; }
    public DateTime CreatedAt { get; set; }
    public bool UseYn { get; set; } = false;
    public DateTime? DeletedAt { get; set; } = null;
}
