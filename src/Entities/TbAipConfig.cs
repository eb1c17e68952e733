using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;
/// <summary>
/// AIP 서비스 구성 및 설정 테이블
/// </summary>
[Table("TB_AIP_CONFIG")]
public class TbAipConfig
{
    /// <summary>
    /// 구성 시퀀스
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public required int Id { get; set; }

    /// <summary>
    /// AIP 서버 시퀀스(TB_AIP_SERVER의 연결키)
    /// </summary>
    public required int AipServerId { get; set; }

    /// <summary>
    /// 설정 키(AIP 서비스의 구동 매개변수의 이름)
    /// </summary>
    [StringLength(1023)]
    public required string ConfigKey { get; set; }

    /// <summary>
    /// 설정 값(AIP 서비스의 구동 매개변수의 값)
    /// </summary>
    public required string ConfigValue { get; set; }

    /// <summary>
    /// 생성 일시(자동생성정보)
    /// </summary>
    public required DateTime CreatedAt { get; set; }
}
