namespace Aip.Service.Aip.Exceptions
{
    /// <summary>
    /// A failed MIP file job, with the error code that the API answers with.
    /// </summary>
    public class AipFileException : Exception
    {
        public int ErrorCode { get; set; }

        public AipFileException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
