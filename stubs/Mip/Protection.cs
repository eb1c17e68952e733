// Stand-in for the MIP SDK's Protection API (Microsoft.InformationProtection.Protection): the
// tenant's templates come from policy.json in the MIP data folder, and no service is contacted.
namespace Microsoft.InformationProtection.Protection
{
    public class TemplateDescriptor
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }

    public class ProtectionDescriptor
    {
        public ProtectionDescriptor(string templateId)
        {
            TemplateId = templateId;
        }

        public string TemplateId { get; }
        public string Name { get; internal set; } = string.Empty;
    }

    public interface IProtectionHandler
    {
        string Owner { get; }
        string ContentId { get; }
        ProtectionDescriptor ProtectionDescriptor { get; }
    }

    internal record ProtectionHandler(string Owner, string ContentId, ProtectionDescriptor ProtectionDescriptor) : IProtectionHandler;

    public class ProtectionProfileSettings
    {
        public ProtectionProfileSettings(MipContext mipContext, CacheStorageType cacheStorageType, IConsentDelegate consentDelegate)
        {
            MipContext = mipContext;
            ConsentDelegate = consentDelegate;
        }

        public MipContext MipContext { get; }
        public IConsentDelegate ConsentDelegate { get; }
    }

    public class ProtectionEngineSettings
    {
        public ProtectionEngineSettings(Identity identity, IAuthDelegate authDelegate, string clientData, string locale)
        {
            Identity = identity;
            AuthDelegate = authDelegate;
        }

        public Identity Identity { get; }
        public IAuthDelegate AuthDelegate { get; }
    }

    public interface IProtectionProfile
    {
        Task<IProtectionEngine> AddEngineAsync(ProtectionEngineSettings settings);
    }

    public interface IProtectionEngine
    {
        List<TemplateDescriptor> GetTemplates();
    }

    internal class ProtectionProfile : IProtectionProfile, IProtectionEngine
    {
        private readonly Policy _policy;

        internal ProtectionProfile(Policy policy)
        {
            _policy = policy;
        }

        public Task<IProtectionEngine> AddEngineAsync(ProtectionEngineSettings settings)
        {
            // Returns the profile itself and ignores the identity and auth delegate. The real SDK
            // builds a separate engine per identity and gets its tokens through the delegate.
            return Task.FromResult<IProtectionEngine>(this);
        }

        public List<TemplateDescriptor> GetTemplates()
        {
            return _policy.Templates;
        }
    }
}
