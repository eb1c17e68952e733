/*
 * Wraps the MIP SDK's File and Protection APIs behind one object that the constructor fully
 * prepares: it initializes MIP, builds one context and loads a file engine and a protection engine
 * that every later call shares. Label and template lists are read from those engines and converted
 * through AipUtils. Every file job goes through ChangeFile, which opens a handler on the caller's
 * stream, records the state before, applies the change, commits to a path and reads the committed
 * file back. Failures detected here become AipFileException with code 103, 104 or 105.
 */
using Aip.Service.Aip.Exceptions;
using Aip.Service.Aip.Models;
using Aip.Service.Configurations;
using Microsoft.InformationProtection;
using Microsoft.InformationProtection.File;
using Microsoft.InformationProtection.Protection;

namespace Aip.Service.Aip.Serivces
{
    /// <summary>
    /// MIP SDK wrapper: the tenant's labels and templates, and a file's label and protection read
    /// and changed through the SDK's File API.
    /// </summary>
    public class AipFileService
    {
        private readonly IFileEngine _fileEngine;
        private readonly IProtectionEngine _protectionEngine;

        /// <summary>
        /// Sets up the SDK for the configured application and identity, with MipData as its data
        /// folder. The constructor blocks until both engines are loaded.
        /// </summary>
        public AipFileService(Serilog.Core.Logger logger, AipSettings aipSettings)
        {
            AipConfig aipConfig = aipSettings.GetConfig();

            // MIP must be initialized for the File component before the context is created below;
            // the context keeps its state under MipData and logs only errors.
            MIP.Initialize(MipComponent.File);
            var appInfo = new ApplicationInfo
            {
                ApplicationId = aipConfig.ClientId,
                ApplicationName = aipConfig.AppName,
                ApplicationVersion = aipConfig.AppVersion
            };
            var mipContext = MIP.CreateMipContext(new MipConfiguration(appInfo, aipConfig.MipData, Microsoft.InformationProtection.LogLevel.Error, false));

            // One auth delegate and one consent delegate serve both profiles, so the two engines
            // sign in with the same configuration and the same mailbox identity.
            var authDelegate = new AuthDelegateImplementation(logger, aipConfig);
            var consentDelegate = new ConsentDelegateImplementation();
            var identity = new Identity(aipConfig.EMail);

            // Each async SDK call is waited on synchronously, so building the service blocks its
            // thread through profile load and engine sign-in; the profile caches on disk, and the
            // mailbox address also serves as the file engine's id.
            var fileProfile = MIP.LoadFileProfileAsync(new FileProfileSettings(mipContext, CacheStorageType.OnDisk, consentDelegate)).GetAwaiter().GetResult();
            _fileEngine = fileProfile.AddEngineAsync(new FileEngineSettings(aipConfig.EMail, authDelegate, "", "en-US") { Identity = identity }).GetAwaiter().GetResult();

            // Loaded the same way; it is used only for templates, both for listing them and for
            // checking a templateId.
            var protectionProfile = MIP.LoadProtectionProfileAsync(new ProtectionProfileSettings(mipContext, CacheStorageType.OnDisk, consentDelegate)).GetAwaiter().GetResult();
            _protectionEngine = protectionProfile.AddEngineAsync(new ProtectionEngineSettings(identity, authDelegate, "", "en-US")).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 최상위 라벨 목록
        /// </summary>
        public List<AipLabel> SensitivityLabels()
        {
            // Converts only the engine's top-level labels; ListSensitivityLabels gives the flat
            // list that includes children.
            return _fileEngine.SensitivityLabels.Select(AipUtils.LabelToAip).ToList();
        }

        /// <summary>
        /// 하위 라벨까지 펼친 전체 라벨 목록
        /// </summary>
        public List<AipLabel> ListSensitivityLabels()
        {
            // Filled depth-first: for labels A (children A1, A2) and B the result is A, A1, A2, B.
            var result = new List<AipLabel>();
            AddLabels(result, _fileEngine.SensitivityLabels);
            return result;
        }

        /// <summary>
        /// Recurses once per level of nesting; a label with an empty Children list adds just
        /// itself, because the recursive loop then does nothing.
        /// </summary>
        private static void AddLabels(List<AipLabel> result, List<Label> labels)
        {
            foreach (var label in labels)
            {
                result.Add(AipUtils.LabelToAip(label));
                AddLabels(result, label.Children);
            }
        }

        /// <summary>
        /// 보호 템플릿 목록
        /// </summary>
        public List<AipTemplate> GetTemplates()
        {
            // Each call asks the protection engine again; nothing is cached here.
            return _protectionEngine.GetTemplates().Select(AipUtils.TemplateToAip).ToList();
        }

        public AipFileInfo GetFileInfo(Stream stream, string filePath)
        {
            // FileSize is the stream's Length, so the stream must support Length, which a
            // non-seekable stream does not.
            return GetFileInfo(CreateFileHandler(stream, filePath), stream.Length);
        }

        private static AipFileInfo GetFileInfo(IFileHandler handler, long fileSize)
        {
            // Label is null on an unlabeled file, so Label is read through ?. and stays null as
            // well; Protection is taken as the handler reports it.
            var content = handler.Label;
            return new AipFileInfo
            {
                FileSize = fileSize,
                Content = content,
                Label = content?.Label,
                Protection = handler.Protection
            };
        }

        private IFileHandler CreateFileHandler(Stream stream, string filePath)
        {
            // The true argument enables the SDK's audit discovery event for this handler; filePath
            // is the name the SDK gets for the file.
            return _fileEngine.CreateFileHandlerAsync(stream, filePath, true).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 라벨을 설정하고, templateId가 있으면 그 템플릿으로 보호한다.
        /// </summary>
        public SetFileInfo SetLabel(Stream stream, string actualFileName, string email, string labelId, string templateId, string comment)
        {
            // The label is looked up before any handler is made, so an unknown labelId throws code
            // 103 without touching the file.
            var label = _fileEngine.GetLabelById(labelId) ?? throw new AipFileException(103, "존재하지 않는 라벨 입니다. " + labelId);
            return ChangeFile(stream, actualFileName, handler =>
            {
                handler.SetLabel(label, LabelingOptions(comment), new ProtectionSettings { DelegatedUserEmail = email });
                // An unknown templateId throws 104 from inside the change, after SetLabel on the
                // handler but before ChangeFile commits, so nothing is written.
                if (!string.IsNullOrEmpty(templateId))
                {
                    handler.SetProtection(ProtectionDescriptor(templateId), new ProtectionSettings { DelegatedUserEmail = email });
                }
            });
        }

        /// <summary>
        /// 라벨을 해제하고, removeProtection이면 보호도 해제한다.
        /// </summary>
        public SetFileInfo DeleteLabel(Stream stream, string actualFileName, string email, string comment, bool removeProtection)
        {
            return ChangeFile(stream, actualFileName, handler =>
            {
                // Both steps only change the handler; the file on disk changes when ChangeFile
                // commits.
                handler.DeleteLabel(LabelingOptions(comment));
                if (removeProtection)
                {
                    handler.RemoveProtection();
                }
            });
        }

        public SetFileInfo SetProtection(Stream stream, string actualFileName, string email, string templateId, string comment)
        {
            // The template is checked before ChangeFile runs, so an unknown templateId throws 104
            // before a handler is opened.
            var descriptor = ProtectionDescriptor(templateId);
            return ChangeFile(stream, actualFileName, handler => handler.SetProtection(descriptor, new ProtectionSettings { DelegatedUserEmail = email }));
        }

        private static LabelingOptions LabelingOptions(string comment)
        {
            // Standard assignment with comment as the justification message, shared by setting and
            // deleting a label.
            return new LabelingOptions { AssignmentMethod = AssignmentMethod.Standard, JustificationMessage = comment };
        }

        private ProtectionDescriptor ProtectionDescriptor(string templateId)
        {
            // Checks against a fresh template list on each call; the Id comparison is exact and
            // case-sensitive.
            if (!_protectionEngine.GetTemplates().Any(template => template.Id == templateId))
            {
                throw new AipFileException(104, "존재하지 않는 보호 템플릿 입니다. " + templateId);
            }
            return new ProtectionDescriptor(templateId);
        }

        /// <summary>
        /// Reads the file's state into the plain fields, applies the change, commits the result to
        /// actualFileName and reads the new* fields back from the committed file.
        /// </summary>
        private SetFileInfo ChangeFile(Stream stream, string actualFileName, Action<IFileHandler> change)
        {
            // The handler is opened on the caller's stream under actualFileName, the same path the
            // commit below writes to.
            var handler = CreateFileHandler(stream, actualFileName);
            var before = GetFileInfo(handler, stream.Length);
            // The plain fields hold the state before the change; a missing label or protection
            // gives empty strings, not null, and FileSize comes from the input stream's Length.
            var info = new SetFileInfo
            {
                labelGuid = before.Label?.Id ?? string.Empty,
                templateGuid = before.Protection?.ProtectionDescriptor.TemplateId ?? string.Empty,
                fileOwner = before.Protection?.Owner ?? string.Empty,
                fileSize = before.FileSize
            };
            // The change only alters the handler in memory; if it throws, nothing has been
            // committed.
            change(handler);

            bool committed;
            // An SDK exception during commit and a false result both end as code 105; only the
            // first adds the SDK's message.
            try
            {
                committed = handler.CommitAsync(actualFileName).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                throw new AipFileException(105, "파일 저장에 실패 하였습니다. " + e.Message);
            }
            if (!committed)
            {
                throw new AipFileException(105, "파일 저장에 실패 하였습니다.");
            }

            AipFileInfo after;
            // The committed file is reopened from disk and read through a new handler, so the new*
            // fields show what was written; the using closes the file before returning.
            using (var output = File.OpenRead(actualFileName))
            {
                after = GetFileInfo(output, actualFileName);
            }

            // newFileName is always the same path as the input name here.
            info.newFileName = actualFileName;
            info.newFileLabelGuid = after.Label?.Id ?? string.Empty;
            info.newFileTemplateGuid = after.Protection?.ProtectionDescriptor.TemplateId ?? string.Empty;
            info.newFileOwner = after.Protection?.Owner ?? string.Empty;
            info.newFileSize = after.FileSize;
            return info;
        }
    }
}
