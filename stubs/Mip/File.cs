// Stand-in for the MIP SDK's File API (Microsoft.InformationProtection.File). A committed file
// carries its label and protection in a header before the original bytes; with neither, the
// original bytes alone are written. No real cryptography is done.
using System.Text;
using System.Text.Json;
using Microsoft.InformationProtection.Protection;

namespace Microsoft.InformationProtection.File
{
    public class FileProfileSettings
    {
        /// <summary>
        /// cacheStorageType is ignored in this stub and nothing is cached. The real SDK stores its
        /// engine state in the chosen cache.
        /// </summary>
        public FileProfileSettings(MipContext mipContext, CacheStorageType cacheStorageType, IConsentDelegate consentDelegate)
        {
            MipContext = mipContext;
            ConsentDelegate = consentDelegate;
        }

        public MipContext MipContext { get; }
        public IConsentDelegate ConsentDelegate { get; }
    }

    public class FileEngineSettings
    {
        /// <summary>
        /// clientData and locale are ignored in this stub. The real SDK keeps clientData with the
        /// cached engine and uses locale for localized label text.
        /// </summary>
        public FileEngineSettings(string engineId, IAuthDelegate authDelegate, string clientData, string locale)
        {
            EngineId = engineId;
            AuthDelegate = authDelegate;
        }

        public string EngineId { get; }
        public IAuthDelegate AuthDelegate { get; }
        public Identity? Identity { get; set; }
    }

    public interface IFileProfile
    {
        Task<IFileEngine> AddEngineAsync(FileEngineSettings settings);
    }

    public interface IFileEngine
    {
        List<Label> SensitivityLabels { get; }

        Label? GetLabelById(string labelId);

        Task<IFileHandler> CreateFileHandlerAsync(Stream inputStream, string inputFilePath, bool isAuditDiscoveryEnabled);
    }

    public interface IFileHandler
    {
        ContentLabel? Label { get; }

        IProtectionHandler? Protection { get; }

        void SetLabel(Label label, LabelingOptions labelingOptions, ProtectionSettings protectionSettings);

        void DeleteLabel(LabelingOptions labelingOptions);

        void SetProtection(ProtectionDescriptor protectionDescriptor, ProtectionSettings protectionSettings);

        void RemoveProtection();

        Task<bool> CommitAsync(string outputFilePath);
    }

    internal class FileProfile : IFileProfile
    {
        private readonly Policy _policy;

        internal FileProfile(Policy policy)
        {
            _policy = policy;
        }

        public Task<IFileEngine> AddEngineAsync(FileEngineSettings settings)
        {
            // The auth delegate is kept as the SDK keeps it; with a local policy no token is needed.
            return Task.FromResult<IFileEngine>(new FileEngine(_policy, settings));
        }
    }

    internal class FileEngine : IFileEngine
    {
        private readonly Policy _policy;

        internal FileEngine(Policy policy, FileEngineSettings settings)
        {
            _policy = policy;
            Settings = settings;
        }

        internal FileEngineSettings Settings { get; }

        public List<Label> SensitivityLabels => _policy.Labels;

        public Label? GetLabelById(string labelId)
        {
            return _policy.AllLabels().FirstOrDefault(label => label.Id == labelId);
        }

        internal TemplateDescriptor? GetTemplateById(string? templateId)
        {
            return _policy.Templates.FirstOrDefault(template => template.Id == templateId);
        }

        /// <summary>
        /// inputFilePath and isAuditDiscoveryEnabled are ignored in this stub. The real SDK uses
        /// the path to pick the file format handler and can send audit events when the flag is set.
        /// </summary>
        public Task<IFileHandler> CreateFileHandlerAsync(Stream inputStream, string inputFilePath, bool isAuditDiscoveryEnabled)
        {
            using var buffer = new MemoryStream();
            inputStream.CopyTo(buffer);
            return Task.FromResult<IFileHandler>(new FileHandler(this, buffer.ToArray()));
        }
    }

    /// <summary>What the header of a committed file records.</summary>
    internal class FileState
    {
        public string? LabelId { get; set; }
        public DateTime CreationTime { get; set; }
        public bool ProtectionFromLabel { get; set; }
        public string? TemplateId { get; set; }
        public string Owner { get; set; } = string.Empty;
        public string ContentId { get; set; } = string.Empty;
    }

    internal class FileHandler : IFileHandler
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("MIP-STAND-IN\n");

        private readonly FileEngine _engine;
        private readonly byte[] _content;
        private FileState _state = new();

        internal FileHandler(FileEngine engine, byte[] data)
        {
            _engine = engine;
            _content = data;
            if (data.AsSpan().StartsWith(Magic))
            {
                int end = Array.IndexOf(data, (byte)'\n', Magic.Length);
                _state = JsonSerializer.Deserialize<FileState>(data.AsSpan(Magic.Length, end - Magic.Length)) ?? new FileState();
                _content = data[(end + 1)..];
            }
        }

        public ContentLabel? Label
        {
            get
            {
                if (_state.LabelId == null) return null;
                var label = _engine.GetLabelById(_state.LabelId) ?? new Label { Id = _state.LabelId };
                return new ContentLabel(label, _state.CreationTime, _state.ProtectionFromLabel);
            }
        }

        public IProtectionHandler? Protection
        {
            get
            {
                if (_state.TemplateId == null) return null;
                var template = _engine.GetTemplateById(_state.TemplateId);
                var descriptor = new ProtectionDescriptor(_state.TemplateId) { Name = template?.Name ?? string.Empty };
                return new ProtectionHandler(_state.Owner, _state.ContentId, descriptor);
            }
        }

        /// <summary>
        /// labelingOptions is not recorded anywhere in this stub. The real SDK writes the
        /// assignment method into the file's label metadata.
        /// </summary>
        public void SetLabel(Label label, LabelingOptions labelingOptions, ProtectionSettings protectionSettings)
        {
            DeleteLabel(labelingOptions);
            _state.LabelId = label.Id;
            _state.CreationTime = DateTime.Now;
            if (label.TemplateId != null)
            {
                SetProtection(new ProtectionDescriptor(label.TemplateId), protectionSettings);
                _state.ProtectionFromLabel = true;
            }
        }

        public void DeleteLabel(LabelingOptions labelingOptions)
        {
            if (_state.ProtectionFromLabel)
            {
                RemoveProtection();
            }
            _state.LabelId = null;
        }

        public void SetProtection(ProtectionDescriptor protectionDescriptor, ProtectionSettings protectionSettings)
        {
            if (_engine.GetTemplateById(protectionDescriptor.TemplateId) == null)
            {
                throw new ArgumentException("Unknown template " + protectionDescriptor.TemplateId);
            }
            string owner = protectionSettings.DelegatedUserEmail;
            if (owner == string.Empty)
            {
                owner = _engine.Settings.Identity?.Email ?? _engine.Settings.EngineId;
            }
            _state.TemplateId = protectionDescriptor.TemplateId;
            _state.Owner = owner;
            _state.ContentId = Guid.NewGuid().ToString();
            _state.ProtectionFromLabel = false;
        }

        public void RemoveProtection()
        {
            _state.TemplateId = null;
            _state.Owner = string.Empty;
            _state.ContentId = string.Empty;
            _state.ProtectionFromLabel = false;
        }

        public Task<bool> CommitAsync(string outputFilePath)
        {
            using var output = System.IO.File.Create(outputFilePath);
            if (_state.LabelId != null || _state.TemplateId != null)
            {
                output.Write(Magic);
                output.Write(JsonSerializer.SerializeToUtf8Bytes(_state));
                output.WriteByte((byte)'\n');
            }
            output.Write(_content);
            return Task.FromResult(true);
        }
    }
}
