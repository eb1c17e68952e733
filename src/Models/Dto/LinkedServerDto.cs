/*
 * Plain copy of a linked server row, tied to a system by SystemId; UseYn starts false and
 * DeletedAt null.
 */
namespace Aip.Service.Models.Dto;

public class LinkedServerDto
{
    public int ServerId { get; set; }
    public int SystemId { get; set; }
    public string ServerIpAddr { get; set; } = string.Empty;
    public string ServerDesc { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
    public bool UseYn { get; set; } = false;
    public DateTime? DeletedAt { get; set; } = null;
}
