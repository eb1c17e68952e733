/*
 * Plain copy of a linked system row; only SystemDesc may be null, and UseYn starts false.
 */
namespace Aip.Service.Models.Dto;

public class LinkedSystemDto
{
    public int SystemId { get; set; }
    public string SystemName { get; set; } = string.Empty;
    public string? SystemDesc { get; set; }
    public DateTime CreatedAt { get; set; }
    public bool UseYn { get; set; } = false;
    public DateTime? DeletedAt { get; set; } = null;
}
