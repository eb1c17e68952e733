/*
 * Answers every SDK consent request with Accept, whatever URL is passed.
 */
using Microsoft.InformationProtection;

namespace Aip.Service.Aip
{

    public class ConsentDelegateImplementation : IConsentDelegate
    {
        public Consent GetUserConsent(string url)
        {
            return Consent.Accept;
        }
    }
}
