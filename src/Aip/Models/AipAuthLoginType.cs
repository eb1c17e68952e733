/*
 * Names three login kinds for user credentials, valued 0 through 2.
 */
namespace Aip.Service.Aip.Models
{
    #region API_AIP_UserCredentialsType

    public enum AipAuthLoginType
    {
        authLoginId,
        authLoginPassword,
        authLoginCert
    }
    #endregion
}
