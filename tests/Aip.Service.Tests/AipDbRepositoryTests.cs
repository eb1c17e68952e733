/*
 * Checks AipDbRepository and AipConfigService against a freshly emptied test database. Each test
 * seeds rows with raw SQL, makes one repository or service call, then checks the returned object
 * or reads the tables directly. The constructor binds three settings in memory, so the config test
 * can see which of them database rows replace.
 */
using Aip.Service.Infrastructures;
using Aip.Service.Repositories;
using Aip.Service.Services;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aip.Service.Tests;

/// <summary>
/// AipDbRepository against the test database.
/// </summary>
[Collection("Database")]
public class AipDbRepositoryTests
{
    private readonly AipDbRepository _repo;

    public AipDbRepositoryTests()
    {
        TestEnv.ResetDatabase();
        // LoadAipConfig starts from these bound values, and server id 1 decides which
        // TB_AIP_CONFIG rows apply.
        var configuration = TestEnv.Configuration(("AipSettings:AipServerId", "1"), ("AipSettings:EMail", "bound@example.com"), ("AipSettings:MipData", "bound"));
        _repo = new AipDbRepository(new DatabaseFactory(configuration), configuration);
    }

    [Fact]
    public async Task LoadAipConfig_ThisServersRowsOverrideTheBoundValues()
    {
        // Only the server 1 row counts, so MipData becomes /data/mip. The server 2 EMail row is
        // ignored, so EMail keeps its bound value.
        TestEnv.Sql("INSERT INTO TB_AIP_CONFIG (AipServerId, ConfigKey, ConfigValue) VALUES (1, 'MipData', '/data/mip'), (2, 'EMail', 'other@example.com')");

        var settings = await _repo.LoadAipConfig();

        Assert.Equal((1, "/data/mip", "bound@example.com"), (settings.AipServerId, settings.MipData, settings.EMail));
    }

    [Fact]
    public void DownloadAipFileInformations_UpdatesChangedLabels_InsertsNewOnes_LeavesTheRest()
    {
        // ResetDatabase restarts identities, so these two rows get LabelId 1 and 2, which the
        // assertions below rely on.
        TestEnv.Sql("INSERT INTO TB_AIP_LABEL (LabelGuid, LabelName, LabelDesc, UseYn) VALUES (@PublicLabel, 'Old name', 'Anyone may read it.', TRUE), " +
            "('0a1b2c3d-0000-4000-8000-000000000002', 'General', 'For staff.', FALSE)", new { TestEnv.PublicLabel });
        var service = new AipConfigService(NullLogger<AipConfigService>.Instance, _repo, TestEnv.Settings(), TestEnv.CreateAipFileService(TestEnv.Settings()));

        service.DownloadAipFileInformations();

        // After the download, row 1 carries the downloaded name, row 2 keeps UseYn false, and a
        // third label has been inserted.
        Assert.Equal("Public", TestEnv.Scalar<string>("SELECT LabelName FROM TB_AIP_LABEL WHERE LabelId = 1"));
        Assert.False(TestEnv.Scalar<bool>("SELECT UseYn FROM TB_AIP_LABEL WHERE LabelId = 2"));
        Assert.Equal(3, TestEnv.Scalar<int>("SELECT count(*) FROM TB_AIP_LABEL"));
        Assert.Equal(4, TestEnv.Scalar<int>("SELECT count(*) FROM TB_AIP_POLICY"));
        Assert.Equal(2, TestEnv.Scalar<int>("SELECT count(*) FROM TB_AIP_PROTECTION"));
    }

    [Fact]
    public async Task LoadLinkedApiKeys_LeavesOutKeysWhoseServerOrSystemIsNotInUse()
    {
        // Each AddApiKey call makes its own system and server, so switching one off leaves out
        // only that key.
        int inUse = TestEnv.AddApiKey("in-use");
        TestEnv.AddApiKey("server-not-in-use", serverInUse: false);
        TestEnv.AddApiKey("system-not-in-use", systemInUse: false);

        var keys = await _repo.LoadLinkedApiKeys();

        var key = Assert.Single(keys);
        Assert.Equal((inUse, "in-use", "127.0.0.1", "system"), (key.ApiKeyId, key.ApiKey, key.ServerIpAddr, key.SystemName));
    }
}
