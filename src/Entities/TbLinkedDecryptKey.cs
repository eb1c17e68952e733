using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

/// <summary>
/// ASP.NET Core(C#)를 사용하여 데이터베이스의 TB_LINKED_DECRYPT_KEY 테이블을 조회하는 Entity 정의
/// </summary>
[Table("TB_LINKED_DECRYPT_KEY")]
public class TbLinkedDecryptKey
{
    /// <summary>
    /// 복호화 키 식별 일련번호
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public required int Id { get; set; }

    /// <summary>
    /// 서버 식별 일련번호
    /// </summary>
    public required int ServerId { get; set; }

    /// <summary>
    /// 복호화 KEY
    /// </summary>
    [StringLength(64)]
    public required string DecryptKey { get; set; }

    /// <summary>
    /// 만료 일시
    /// </summary>
    public required DateTime ExpiredAt { get; set; }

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
