using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

/// <summary>
/// ASP.NET Core(C#)를 사용하여 데이터베이스의 TB_LINKED_SERVER 테이블을 조회하는 Entity 정의
/// </summary>
[Table("TB_LINKED_SERVER")]
public class TbLinkedServer
{
    /// <summary>
    /// 서버 식별 일련번호
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public required int ServerId { get; set; }

    /// <summary>
    /// 시스템 식별 일련번호
    /// </summary>
    public required int SystemId { get; set; }

    /// <summary>
    /// 서버 IP 주소
    /// </summary>
    [StringLength(30)]
    public required string ServerIpAddr { get; set; }

    /// <summary>
    /// 서버 설명
    /// </summary>
    [StringLength(255)]
    public required string ServerDesc { get; set; }

    /// <summary>
    /// 생성 일시(자동생성정보)
    /// </summary>
    public required DateTime CreatedAt { get; set; }

    /// <summary>
    /// 사용 여부
    /// </summary>
    public required bool UseYn { get; set; }

    /// <summary>
    /// 삭제 일시(자동수정정보)
    /// </summary>
    public DateTime? DeletedAt { get; set; }
}
