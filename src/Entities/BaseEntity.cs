/*
 * Audit and status columns for entities to inherit; new instances start active and not deleted,
 * with null timestamps.
 */
namespace Aip.Service.Entities;

public class BaseEntity
{
    public DateTime? CreatedAt { get; set; }
    public int? CreatedBy {get;set;}
    public DateTime? ModifiedAt {get;set;}
    public int? ModifiedBy {get;set;}
    public bool? IsActive {get;set;} = true;
    public bool? IsDeleted {get;set;} = false;
}
