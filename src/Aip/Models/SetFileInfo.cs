namespace Aip.Service.Aip.Models
{
    /// <summary>
    /// Each item of the list returned by IApiFileService.SetAipFileLabels. Plain fields with the
    /// new* prefix sit beside ones without it, so both sets can be reported for one entry.
    /// </summary>
    public class SetFileInfo : IDisposable
    {
        #region Variable

        private bool disposedValue;

        #endregion


        #region Propoerty

        /// <summary>
        /// errorNo defaults to zero and every string defaults to empty, so a new instance never
        /// holds null strings.
        /// </summary>
        public int errorNo { get; set; }

        public string errorMsg { get; set; } = string.Empty;

        public string labelGuid { get; set; } = string.Empty;

        public string templateGuid { get; set; } = string.Empty;

        public long fileSize { get; set; }

        public string fileOwner { get; set; } = string.Empty;

        public string newFileName { get; set; } = string.Empty;

        public string newFileOwner { get; set; } = string.Empty;

        public string newFileLabelGuid { get; set; } = string.Empty;

        public string newFileTemplateGuid { get; set; } = string.Empty;

        public long newFileSize { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Normal constructor.
        /// </summary>
        public SetFileInfo()
        {
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// <param name="disposing">
        /// Value indicating whether the object is disposing.
        /// </param>
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The disposedValue flag makes any call after the first do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Dispose pattern implementation.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // The class declares no finalizer, so this only matters for a subclass that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

}
