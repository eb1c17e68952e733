using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

/// <summary>
/// ASP.NET Core(C#)를 사용하여 데이터베이스의 TB_AIP_SERVER 테이블을 조회하는 Entity 정의
/// </summary>
[Table("TB_AIP_SERVER")]
public class TbAipServer
{
    /// <summary>
    /// AIP 서버 시퀀스
    /// </summary>
    [Key]
    [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
    public required int AipServerId { get; set; }

    /// <summary>
    /// AIP 서버 이름
    /// </summary>
    [StringLength(255)]
    public required string AipServerName { get; set; }

    /// <summary>
    /// AIP 서버 IP 주소(NULL 인 경우 "127.0.0.1", "localhost" 사용하는 것으로 판단)
    /// </summary>
    public string? IpAddr { get; set; }

    /// <summary>
    /// AIP 서버 포트 번호(NULL 인 경우 HTTP 기본 포트 사용하는 것으로 판단)
    /// </summary>
    public int? Port { get; set; }

    /// <summary>
    /// 생성 일시(자동생성정보)
    /// </summary>
    public required DateTime CreatedAt { get; set; }
}
