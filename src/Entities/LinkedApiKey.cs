using System.Collections;
using Microsoft.InformationProtection;

namespace Aip.Service.Entities;

/// <summary>
/// API KEY 정책을 관리하는 객체
/// </summary>
public class LinkedApiKey
{
    /// <summary>
    /// API KEY Sequence
    /// </summary>
    public int ApiKeyId { get; set; }

    /// <summary>
    /// 사용하는 API KEY 값
    /// </summary>
    public string ApiKey { get; set; } = string.Empty;

    /// <summary>
    /// 정책 조회 여부
    /// </summary>
    public bool policyLookupYn { get; set; }

    /// <summary>
    /// 파일 정보 조회 여부
    /// </summary>
    public bool fileInfoLookupYn { get; set; }
    
    /// <summary>
    /// 라벨 지정 여부
    /// </summary>
    public bool applyLabelYn { get; set; }

    /// <summary>
    /// 라벨 해제 여부
    /// </summary>
    public bool releaseLabelYn { get; set; }
    
    /// <summary>
    /// True, False 암호화 여부
    /// </summary>
    public bool encryptionFileYn { get; set; }

    /// <summary>
    /// True, False 복호화 여부
    /// </summary>
    public bool decryptionFileYn { get; set; }
    

    /// <summary>
    /// SERVER 시퀀스
    /// </summary>
    public int ServerId { get; set; }

    /// <summary>
    /// 시스템 시퀀스
    /// </summary>
    public int SystemId { get; set; }

    /// <summary>
    /// API 키 만료,
    /// </summary>
    public DateTime ExpiredAt { get; set; } = DateTime.Now;

    /// <summary>
    /// 서버 IP 주소
    /// </summary>
    public string ServerIpAddr { get; set; } = string.Empty;

    /// <summary>
    /// 서버 설명
    /// </summary>
    public string ServerDesc { get; set; } = string.Empty;

    /// <summary>
    /// 시스템 이름
    /// </summary>
    public string SystemName { get; set; } = string.Empty;

    /// <summary>
    /// API 키와 하위 검색하여 사용하는 APIKey, 암호화키, 복호화키 Serverinfo 반환 
    /// </summary>
    public Hashtable serverMap = new();
}
