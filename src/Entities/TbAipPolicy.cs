using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

/// <summary>
/// ASP.NET Core(C#)를 사용하여 데이터베이스의 TB_AIP_POLICY 테이블을 조회하는 Entity 정의
/// </summary>
[Table("TB_AIP_POLICY")]
public class TbAipPolicy
{
    /// <summary>
    /// 정책 식별 일련번호
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public int PolicyId { get; set; }

    /// <summary>
    /// 정책 GUID 값(앱 레지스트리<Registry>에 등록해야하는 GUID 값)
    /// </summary>
    [StringLength(255)]
    public string PolicyGuid { get; set; } = string.Empty;

    /// <summary>
    /// 정책 이름
    /// </summary>
    [StringLength(255)]
    public string PolicyName { get; set; } = string.Empty;

    /// <summary>
    /// 사용 여부
    /// </summary>
    public bool UseYn { get; set; } = false;

    /// <summary>
    /// 정책 설명
    /// </summary>
    [StringLength(512)]
    public string? PolicyDesc { get; set; }

    /// <summary>
    /// 생성 일시(자동생성정보)
    /// </summary>
    [DatabaseGenerated(DatabaseGeneratedOption.Computed)]
    public DateTime CreatedAt { get; set; } = DateTime.Now;

    /// <summary>
    /// 삭제 일시(자동수정정보)
    /// </summary>
    public DateTime? DeletedAt { get; set; } = null;
}
