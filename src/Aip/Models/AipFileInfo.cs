using Microsoft.InformationProtection;
using Microsoft.InformationProtection.Protection;

namespace Aip.Service.Aip.Models
{
    /// <summary>
    /// A file's size, label and protection as the MIP file handler reads them; Content and
    /// Protection are null on a file that has none.
    /// </summary>
    public class AipFileInfo
    {
        public long FileSize { get; set; }
        public ContentLabel? Content { get; set; }
        public Label? Label { get; set; }
        public IProtectionHandler? Protection { get; set; }
    }
}
