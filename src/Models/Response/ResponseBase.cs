/*
 * Adds the file names and the file's state on both sides of a job to GeneralResponse's code,
 * message and effectCount. Every string defaults to empty, so an unfilled side serializes as empty
 * text, and the sizes default to 0.
 */
namespace Aip.Service.Models.Response;

/// <summary>
/// File job response: the file's state before (File*) and after (NewFile*) the job, as
/// TbAipFileJobLog records it.
/// </summary>
public class ResponseBase : GeneralResponse
{
    public string dispFileName { get; set; } = string.Empty;
    public string realFileName { get; set; } = string.Empty;

    public string FileId { get; set; } = string.Empty;
    public string FileName { get; set; } = string.Empty;
    public string FileExt { get; set; } = string.Empty;
    public string FileOwner { get; set; } = string.Empty;
    public string FileLabelGuid { get; set; } = string.Empty;
    public string FileProtectionGuid { get; set; } = string.Empty;
    public long FileSize { get; set; }

    /// <summary>
    /// The NewFile* group has no Id field; only the source side carries FileId.
    /// </summary>
    public string NewFileName { get; set; } = string.Empty;
    public string NewFileExt { get; set; } = string.Empty;
    public string NewFileOwner { get; set; } = string.Empty;
    public string NewFileLabelGuid { get; set; } = string.Empty;
    public string NewFileProtectionGuid { get; set; } = string.Empty;
    public long NewFileSize { get; set; }
}
