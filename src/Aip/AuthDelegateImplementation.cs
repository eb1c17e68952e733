/*
 * Supplies access tokens to the Information Protection SDK through its IAuthDelegate callback. The
 * constructor builds one MSAL confidential client from the configured client id, tenant and client
 * secret, and attaches a token cache persisted to a file next to the executing assembly.
 * AcquireToken then asks that client for an app-only token for the requested resource. Failures do
 * not throw: they set LastErrNo and LastErrMsg, log, and return an empty token, so callers check
 * those properties after an empty result and call ResetError before retrying.
 */
using Aip.Service.Aip.Models;
using Microsoft.Identity.Client;
using Microsoft.Identity.Client.Extensions.Msal;
using Microsoft.InformationProtection;
using Serilog;
using System.Reflection;

namespace Aip.Service.Aip
{
    public class AuthDelegateImplementation : IAuthDelegate
    {
        /// <summary>
        /// Stays 0 until SetError records a failure; both token failure paths record 1.
        /// </summary>
        public int LastErrNo { get; set; } = 0;
        public string LastErrMsg { get; set; } = string.Empty;

        private readonly Serilog.ILogger _log;
        private readonly AipConfig _aipConfig;
        private readonly IConfidentialClientApplication _confidentialApp;

        public AuthDelegateImplementation(Serilog.Core.Logger logger, AipConfig aipConfig)
        {
            _log = logger.ForContext<AuthDelegateImplementation>();
            _aipConfig = aipConfig;

            LastErrNo = 0;
            LastErrMsg = string.Empty;

            // The cache file AIPGateway.Cache sits in the executing assembly's folder and is
            // stored as an unprotected file on Linux. CreateAsync is waited on synchronously, so
            // the constructor blocks until the helper is ready.
            var storageProperties = new StorageCreationPropertiesBuilder("AIPGateway.Cache", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).WithLinuxUnprotectedFile().Build();
            var msalCacheHelper = MsalCacheHelper.CreateAsync(storageProperties).GetAwaiter().GetResult();

            var options = new ConfidentialClientApplicationOptions
            {
                ClientId = _aipConfig.ClientId,
                TenantId = _aipConfig.TenantId,
                RedirectUri = "https://login.microsoftonline.com/common/oauth2/nativeclient",
                ClientSecret = _aipConfig.SecretValue,
                Instance = "https://login.microsoftonline.com/"
            };

            _confidentialApp = ConfidentialClientApplicationBuilder
                .CreateWithApplicationOptions(options)
                .WithRedirectUri(options.RedirectUri)
                .Build();

            // Hooks the file-backed cache to the app's user token cache so its contents are
            // written to and read from that file.
            msalCacheHelper.RegisterCache(_confidentialApp.UserTokenCache);
        }

        public void ResetError()
        {
            LastErrNo = 0;
            LastErrMsg = string.Empty;
        }

        /// <summary>
        /// Joins both messages with CRLF, so a call with only errMsg1 "x" stores "x\r\nNo Exception
        /// Message." in LastErrMsg.
        /// </summary>
        private void SetError(int errNo, string errMsg1, string errMsg2 = "No Exception Message.")
        {
            LastErrNo = errNo;
            LastErrMsg = errMsg1 + "\r\n" + errMsg2;

            _log.Error("AuthDelegateImplementation::SetError ==> {0}, {1}, {2}", errNo, errMsg1, errMsg2);
        }

        /// <summary>
        /// The identity, authority and claim arguments are ignored; every request goes through the
        /// same app-only flow.
        /// </summary>
        public string AcquireToken(Identity identity, string authority, string resource, string claim)
        {
            return AcquireTokenByCertificate(identity, authority, resource, claim);
        }

        private string AcquireTokenByCertificate(Identity identity, string authority, string resource, string claims)
        {
            // Builds the single .default scope: "abc" and "abc/" both become "abc/.default". An
            // empty resource makes the index throw before the try, so that error reaches the
            // caller instead of LastErrMsg.
            string[] scopes =
            [
                resource[^1].Equals('/') ? resource + ".default" : resource + "/.default"
            ];
            try
            {
                AuthenticationResult? result = null;
                // Blocks the calling thread on the async call; MSAL can answer from its cache when
                // it already holds a token for this scope.
                result = _confidentialApp.AcquireTokenForClient(scopes).ExecuteAsync(CancellationToken.None).ConfigureAwait(false).GetAwaiter().GetResult();
                return result.AccessToken;
            }
            catch (MsalUiRequiredException ex) when (ex.Message.Contains("AADSTS70011"))
            {
                // Reached only when the MsalUiRequiredException message contains AADSTS70011; any
                // other MsalUiRequiredException falls through to the general catch below.
                SetError(1, "AcquireTokenByCertificate::AcquireTokenByCertificate, Scope provided is not supported.", ex.Message);
            }
            catch (Exception ex)
            {
                SetError(1, "AcquireTokenByCertificate::AcquireTokenByCertificate Failed.", ex.Message);
            }
            return "";
        }
    }
}
