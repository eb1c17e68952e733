/*
 * Maps one file job to a row of TB_AIP_FILE_JOB_LOG keyed by ApiId. The File* columns hold the
 * file's state before the job and the NewFile* columns its state after, alongside the caller's
 * key, the server address and the job's result, time and message.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Aip.Service.Entities;

[Table("TB_AIP_FILE_JOB_LOG")]
public class TbAipFileJobLog
{
    [Key]
    public int ApiId { get; set; }
    /// <summary>
    /// FileId and FileName start as empty strings; every other text column may be null.
    /// </summary>
    public string FileId { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string? FileExt { get; set; }
    public string? FileOwner { get; set; }
    public string? FileLabelGuid { get; set; }
    public string? FileProtectionGuid { get; set; }
    public long? FileSize { get; set; }
    public string? NewFileName { get; set; }
    public string? NewFileExt { get; set; }
    public string? NewFileOwner { get; set; }
    public string? NewFileLabelGuid { get; set; }
    public string? NewFileProtectionGuid { get; set; }
    public long? NewFileSize { get; set; }
    public string? ApiGuid { get; set; }
    public string? JobOwner { get; set; }
    public string? ServerIpAddr { get; set; }
    public string? ApiKey { get; set; }
    public string? DecryptKey { get; set; }
    public int JobResult { get; set; }
    public int JobTime { get; set; }
    public string? JobMessage { get; set; }
}
