// Stand-in for the MIP SDK (Microsoft.InformationProtection) and its cloud service, which NuGet
// does not serve. It carries only the SDK names that the service calls. The tenant's labels and
// templates come from policy.json in the MIP data folder; no sign-in service is ever contacted.
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.InformationProtection.File;
using Microsoft.InformationProtection.Protection;

namespace Microsoft.InformationProtection
{
    public enum MipComponent { File, Protection }

    public enum LogLevel { Trace, Info, Warning, Error }

    public enum CacheStorageType { InMemory, OnDisk, OnDiskEncrypted }

    public enum Consent { Accept, AcceptAlways, Reject }

    public enum ActionSource { Manual, Automatic, Recommended, Default }

    public enum AssignmentMethod { Standard, Privileged, Auto }

    public interface IAuthDelegate
    {
        string AcquireToken(Identity identity, string authority, string resource, string claims);
    }

    public interface IConsentDelegate
    {
        Consent GetUserConsent(string url);
    }

    public class Identity
    {
        public Identity(string email)
        {
            Email = email;
        }

        public string Email { get; }
    }

    public class ApplicationInfo
    {
        public string ApplicationId { get; set; } = string.Empty;
        public string ApplicationName { get; set; } = string.Empty;
        public string ApplicationVersion { get; set; } = string.Empty;
    }

    public class MipConfiguration
    {
        /// <summary>
        /// logLevel and isOfflineOnly are dropped in this stub. The real SDK uses them for its
        /// logging and for working without the service.
        /// </summary>
        public MipConfiguration(ApplicationInfo applicationInfo, string location, LogLevel logLevel, bool isOfflineOnly)
        {
            ApplicationInfo = applicationInfo;
            Location = location;
        }

        public ApplicationInfo ApplicationInfo { get; }
        public string Location { get; }
    }

    public class MipContext
    {
        internal MipContext(MipConfiguration configuration)
        {
            Configuration = configuration;
        }

        internal MipConfiguration Configuration { get; }
    }

    public class Label
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int Sensitivity { get; set; }
        public bool IsActive { get; set; } = true;
        public ActionSource ActionSource { get; set; }
        public List<Label> Children { get; set; } = new();

        /// <summary>The template this label protects with, if any (stand-in only).</summary>
        [JsonInclude]
        internal string? TemplateId { get; set; }
    }

    public class ContentLabel
    {
        internal ContentLabel(Label label, DateTime creationTime, bool isProtectionAppliedFromLabel)
        {
            Label = label;
            CreationTime = creationTime;
            IsProtectionAppliedFromLabel = isProtectionAppliedFromLabel;
        }

        public Label Label { get; }
        public DateTime CreationTime { get; }
        public bool IsProtectionAppliedFromLabel { get; }
    }

    public class LabelingOptions
    {
        public AssignmentMethod AssignmentMethod { get; set; }
        public string JustificationMessage { get; set; } = string.Empty;
    }

    public class ProtectionSettings
    {
        public string DelegatedUserEmail { get; set; } = string.Empty;
    }

    public static class MIP
    {
        /// <summary>
        /// Does nothing in this stub, whereas the real call loads the SDK's native components for
        /// the given component.
        /// </summary>
        public static void Initialize(MipComponent component)
        {
        }

        public static MipContext CreateMipContext(MipConfiguration configuration)
        {
            return new MipContext(configuration);
        }

        public static Task<IFileProfile> LoadFileProfileAsync(FileProfileSettings settings)
        {
            return Task.FromResult<IFileProfile>(new FileProfile(Policy.Load(settings.MipContext, settings.ConsentDelegate)));
        }

        public static Task<IProtectionProfile> LoadProtectionProfileAsync(ProtectionProfileSettings settings)
        {
            return Task.FromResult<IProtectionProfile>(new ProtectionProfile(Policy.Load(settings.MipContext, settings.ConsentDelegate)));
        }
    }

    /// <summary>The tenant's policy as policy.json in the MIP data folder holds it.</summary>
    internal class Policy
    {
        public List<Label> Labels { get; set; } = new();
        public List<TemplateDescriptor> Templates { get; set; } = new();

        internal static Policy Load(MipContext context, IConsentDelegate consentDelegate)
        {
            string path = Path.Combine(context.Configuration.Location, "policy.json");
            // The consent delegate is asked with the policy file's path. The real SDK passes the
            // service URL it is about to contact.
            if (consentDelegate.GetUserConsent(path) == Consent.Reject)
            {
                throw new UnauthorizedAccessException("Consent was rejected for " + path);
            }
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() } };
            return JsonSerializer.Deserialize<Policy>(System.IO.File.ReadAllText(path), options) ?? new Policy();
        }

        internal IEnumerable<Label> AllLabels()
        {
            return Labels.SelectMany(label => label.Children.Prepend(label));
        }
    }
}
