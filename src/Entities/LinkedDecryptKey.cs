using System.Collections;

namespace Aip.Service.Entities;

/// <summary>
/// 암호화 키를 관리하는 객체
/// </summary>
public class LinkedDecryptKey
{
    /// <summary>
    /// 암호화 키 Sequence
    /// </summary>
    public int DecryptKeyId { get; set; }

    /// <summary>
    /// 사용 암호화 키 
    /// </summary>
    public string DecryptKey { get; set; } = string.Empty;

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
