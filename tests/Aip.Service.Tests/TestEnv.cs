using Aip.Service.Aip.Serivces;
using Aip.Service.Configurations;
using Serilog;

namespace Aip.Service.Tests;

/// <summary>
/// Where the tests find the repository, the MIP stand-in's sample policy and the test database.
/// </summary>
public static class TestEnv
{
    public static readonly string RepoRoot = FindRepoRoot();

    public const string PublicLabel = "0a1b2c3d-0000-4000-8000-000000000001";
    public const string ConfidentialLabel = "0a1b2c3d-0000-4000-8000-000000000003";
    public const string StaffTemplate = "7e8f9a0b-0000-4000-8000-000000000001";
    public const string FinanceTemplate = "7e8f9a0b-0000-4000-8000-000000000002";

    private static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Aip.Service.slnx")))
        {
            dir = dir.Parent!;
        }
        return dir.FullName;
    }

    public static AipSettings Settings()
    {
        var settings = new AipSettings();
        settings.SetValue("AppName", "Aip.Service.Tests");
        settings.SetValue("AppVersion", "1.0");
        settings.SetValue("ClientId", "00000000-0000-0000-0000-000000000001");
        settings.SetValue("TenantId", "00000000-0000-0000-0000-000000000002");
        settings.SetValue("SecretValue", "unused-by-the-stand-in");
        settings.SetValue("LoginType", "authLoginId");
        settings.SetValue("EMail", "service@example.com");
        settings.SetValue("MipData", Path.Combine(RepoRoot, "stubs/Mip/data"));
        return settings;
    }

    public static AipFileService CreateAipFileService(AipSettings settings)
    {
        return new AipFileService(new LoggerConfiguration().CreateLogger(), settings);
    }
}
