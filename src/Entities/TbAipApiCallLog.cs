using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

/// <summary>
/// MS AIP API 호출 로그
/// </summary>
[Table("TB_AIP_API_CALL_LOG")]
public class TbAipApiCallLog
{
    /// <summary>
    /// 사용자 IP 주소
    /// </summary>
    public string? IPAddress { get; set; }

    /// <summary>
    /// 호출 요청 시간
    /// </summary>
    public DateTime RequestAt { get; set; }

    /// <summary>
    /// 호출 응답 시간
    /// </summary>
    public DateTime ResponseAt { get; set; }

    /// <summary>
    /// 호출 응답 코드(HTTP Status Code)
    /// </summary>
    public int ResponseStatusCode { get; set; }

    /// <summary>
    /// 전체 시간(mSec)
    /// </summary>
    public int ResponseTime { get; set; }

    /// <summary>
    /// AIP 에러 코드
    /// </summary>
    public int ErrorCode { get; set; }

    /// <summary>
    /// AIP 오류 메시지
    /// </summary>
    public string? ErrorMessage { get; set; }

    /// <summary>
    /// 호출 Api EndPoint
    /// </summary>
    [Key]
    public string ApiEndPoint { get; set; } = string.Empty;

    /// <summary>
    /// Api 호출 Guid
    /// </summary>
    public string ApiGuid { get; set; } = string.Empty;
}
