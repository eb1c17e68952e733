/*
 * Exception that carries a numeric error code; the message is kept both in errorMessage and in the
 * base Message.
 */
namespace Aip.Service.Exceptions;

public class ApiException : Exception
{
    public int errorCode { get; set; }
    public string errorMessage { get; set; }
    
    public ApiException(int errorNo, string errorMsg) : base(errorMsg)
    {
        errorCode = errorNo;
        errorMessage = errorMsg;
    }
}
