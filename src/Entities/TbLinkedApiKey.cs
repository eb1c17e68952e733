using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

/// <summary>
/// ASP.NET Core(C#)를 사용하여 데이터베이스의 TB_LINKED_API_KEY 테이블을 조회하는 Entity 정의
/// </summary>
[Table("TB_LINKED_API_KEY")]
public class TbLinkedApiKey
{
    /// <summary>
    /// API KEY 식별 일련번호
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public required int Id { get; set; }

    /// <summary>
    /// 서버 식별 일련번호
    /// </summary>
    public required int ServerId { get; set; }

    /// <summary>
    /// API KEY
    /// </summary>
    [StringLength(64)]
    public required string ApiKey { get; set; }

    /// <summary>
    /// 정책 조회 여부
    /// </summary>
    public required bool policyLookupYn { get; set; }

    /// <summary>
    /// 파일 정보 조회 여부
    /// </summary>
    public required bool fileInfoLookupYn { get; set; }

    /// <summary>
    /// 라벨 지정 여부
    /// </summary>
    public required bool applyLabelYn { get; set; }

    /// <summary>
    /// 라벨 해제 여부
    /// </summary>
    public required bool releaseLabelYn { get; set; }

    /// <summary>
    /// 암호화 적용 여부
    /// </summary>
    public required bool encryptionFileYn { get; set; }

    /// <summary>
    /// 복호화 적용 여부
    /// </summary>
    public required bool decryptionFileYn { get; set; }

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
