/*
 * Exercises AipFileService directly on files in a temporary folder, with the settings and sample
 * policy from TestEnv. Tests write a labelled or protected file with SetLabel, read it back into
 * memory and pass it to GetFileInfo or DeleteLabel. They then check the returned tuple fields and
 * the bytes on disk. Unknown labels or templates are expected to end in AipFileException, with a
 * different error code for each.
 */
using Aip.Service.Aip.Exceptions;
using Aip.Service.Aip.Serivces;

namespace Aip.Service.Tests;

/// <summary>
/// The rules of AipFileService that the file jobs rest on, through the MIP stand-in.
/// </summary>
public class AipFileServiceTests
{
    private static readonly byte[] Original = "plain text"u8.ToArray();
    private readonly AipFileService _service = TestEnv.CreateAipFileService(TestEnv.Settings());
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty folder.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// Copies the whole file into memory, so the stream passed on does not depend on the file on
    /// disk.
    /// </summary>
    private MemoryStream Read(string fileName) => new MemoryStream(File.ReadAllBytes(Path.Combine(_dir, fileName)));

    [Fact]
    public void SetLabel_IsReadBackByGetFileInfo()
    {
        var path = Path.Combine(_dir, "a.txt");
        var info = _service.SetLabel(new MemoryStream(Original), path, "user@example.com", TestEnv.PublicLabel, "", "test");

        // An empty labelGuid means the input had no label before the call.
        Assert.Equal(("", path, TestEnv.PublicLabel), (info.labelGuid, info.newFileName, info.newFileLabelGuid));
        var read = _service.GetFileInfo(Read("a.txt"), path);
        Assert.Equal(TestEnv.PublicLabel, read.Label?.Id);
        Assert.Null(read.Protection);
    }

    [Fact]
    public void DeleteLabel_RemovesItsLabelsProtection_AndRemoveProtectionATemplates()
    {
        _service.SetLabel(new MemoryStream(Original), Path.Combine(_dir, "label.txt"), "user@example.com", TestEnv.ConfidentialLabel, "", "");
        var unlabelled = _service.DeleteLabel(Read("label.txt"), Path.Combine(_dir, "out1.txt"), "user@example.com", "", false);
        // The Confidential label brings StaffTemplate with it, so deleting the label also drops
        // that protection and the output bytes match the plain input.
        Assert.Equal((TestEnv.StaffTemplate, "user@example.com", ""), (unlabelled.templateGuid, unlabelled.fileOwner, unlabelled.newFileTemplateGuid));
        Assert.Equal(Original, File.ReadAllBytes(Path.Combine(_dir, "out1.txt")));

        _service.SetLabel(new MemoryStream(Original), Path.Combine(_dir, "template.txt"), "user@example.com", TestEnv.PublicLabel, TestEnv.FinanceTemplate, "");
        // Here FinanceTemplate was set beside the label, not by it, so with the final argument
        // false it survives. With true it is removed as well.
        var kept = _service.DeleteLabel(Read("template.txt"), Path.Combine(_dir, "out2.txt"), "user@example.com", "", false);
        Assert.Equal(("", TestEnv.FinanceTemplate), (kept.newFileLabelGuid, kept.newFileTemplateGuid));
        var removed = _service.DeleteLabel(Read("template.txt"), Path.Combine(_dir, "out3.txt"), "user@example.com", "", true);
        Assert.Equal("", removed.newFileTemplateGuid);
        Assert.Equal(Original, File.ReadAllBytes(Path.Combine(_dir, "out3.txt")));
    }

    [Fact]
    public void UnknownLabelOrTemplate_EndsInAipFileException()
    {
        var path = Path.Combine(_dir, "b.txt");
        var label = Assert.Throws<AipFileException>(() => _service.SetLabel(new MemoryStream(Original), path, "", "no-such-label", "", ""));
        var template = Assert.Throws<AipFileException>(() => _service.SetProtection(new MemoryStream(Original), path, "", "no-such-template", ""));
        // Distinct codes let callers tell an unknown label from an unknown template, and neither
        // failed call leaves a file behind.
        Assert.NotEqual(label.ErrorCode, template.ErrorCode);
        Assert.False(File.Exists(path));
    }
}
