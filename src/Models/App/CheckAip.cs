/*
 * Result of checking a file: an error code, a message and the display name. The constructor sets
 * the other three names to empty strings, so they are not null until a caller assigns them.
 */
namespace Aip.Service.Models.App;

public class CheckAip
{
    public int errorCode { get; set; }
    public string errorMessage { get; set; }
    public string dispFileName { get; set; }
    public string reqFileName { get; set; }
    public string newFileExt { get; set; }
    public string actualFileName { get; set; }

    public CheckAip(int errorCode, string errorMessage, string dispFileName)
    {
        this.errorCode = errorCode;
        this.errorMessage = errorMessage;
        this.dispFileName = dispFileName;
        this.reqFileName = "";
        this.newFileExt = "";
        this.actualFileName = "";
    }
}
