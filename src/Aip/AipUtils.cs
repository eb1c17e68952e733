/*
 * Static helpers for the AIP layer. One looks up a certificate in the current user's personal
 * store by thumbprint, and one makes a string end in a slash. Two copy Information Protection SDK
 * label and template objects into the service's own AipLabel and AipTemplate models. None of them
 * keep state between calls, and the two converters return null for a null input, so callers
 * mapping SDK results must expect null entries.
 */
using Aip.Service.Aip.Models;
using Microsoft.InformationProtection;
using Microsoft.InformationProtection.Protection;
using System.Security.Cryptography.X509Certificates;

namespace Aip.Service.Aip
{
    public static class AipUtils
    {
        /// <summary>
        /// Narrows the thumbprint matches to those valid at the local current time and returns the
        /// one with the latest NotBefore. It returns null when nothing matches or when every match
        /// is outside its validity window. The store is opened read-only and closed before
        /// returning.
        /// </summary>
        public static X509Certificate2? ReadCertificateFromStore(string thumbprint)
        {
            X509Certificate2? certResult = null;
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);

            store.Open(OpenFlags.ReadOnly);

            X509Certificate2Collection certCollection = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
            // 만료 될 경우를 대비해서 유효한 인증서 중에 제일 최근것으로 시작
            X509Certificate2Collection validCollection = certCollection.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
            X509Certificate2Collection resultCollection = validCollection.Find(X509FindType.FindByThumbprint, thumbprint, false);

            certResult = resultCollection.OfType<X509Certificate2>().OrderByDescending(c => c.NotBefore).FirstOrDefault(); // NotBefore 기준 내림차순 정렬하고 제일 처음 날짜를 가져옴(최신 날짜 인증서를 가져옴);
            store.Close();

            return certResult;
        }

        /// <summary>
        /// A null value yields "/", "abc" yields "abc/", and "abc/" comes back unchanged; the check
        /// is ordinal, so only a forward slash counts.
        /// </summary>
        public static string EnsureTrailingSlash(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }
            if (!value.EndsWith("/", StringComparison.Ordinal))
            {
                return value + "/";
            }
            return value;
        }

        /// <summary>
        /// Copies only the scalar label fields; Children always starts as an empty list, and the
        /// source label's child labels are not copied here.
        /// </summary>
        public static AipLabel LabelToAip(Label label)
        {
            if (label == null) return null;

            return new AipLabel
            {
                Id = label.Id,
                Name = label.Name,
                Sensitivity = label.Sensitivity,
                Description = label.Description,
                IsActive = label.IsActive,
                ActionSource = label.ActionSource,
                Children = new List<AipLabel>()                
            };
        }

        public static AipTemplate TemplateToAip(TemplateDescriptor template)
        {
            if (template == null) return null;

            var aipTemplate = new AipTemplate
            {
                Id = template.Id,
                Name = template.Name,
                Description = template.Description
            };
            return aipTemplate;
        }
    }
}
