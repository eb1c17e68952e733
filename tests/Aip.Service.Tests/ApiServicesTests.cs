/*
 * Checks the API-key and file-info rules of ApiAuthService and ApiFileService without going
 * through HTTP. Keys are seeded with TestEnv.AddApiKey and loaded into ApiAuthService. They are
 * then checked against hand-built HttpContext objects whose only content is a remote address. The
 * file test builds ApiFileService on an empty temporary source folder.
 */
using System.Net;
using Aip.Service.Infrastructures;
using Aip.Service.Models.Request;
using Aip.Service.Repositories;
using Aip.Service.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging.Abstractions;

namespace Aip.Service.Tests;

/// <summary>
/// The rules of ApiAuthService and ApiFileService that the jobs rest on.
/// </summary>
[Collection("Database")]
public class ApiServicesTests
{
    private readonly AipDbRepository _repo;

    public ApiServicesTests()
    {
        TestEnv.ResetDatabase();
        var configuration = TestEnv.Configuration();
        _repo = new AipDbRepository(new DatabaseFactory(configuration), configuration);
    }

    private static HttpContext From(string? ipAddr)
    {
        var context = new DefaultHttpContext();
        // A null address leaves RemoteIpAddress unset, as for a connection with no known peer.
        context.Connection.RemoteIpAddress = ipAddr == null ? null : IPAddress.Parse(ipAddr);
        return context;
    }

    [Fact]
    public void CheckApiKeyValidation_AnswersEachCase()
    {
        TestEnv.AddApiKey("good");
        TestEnv.AddApiKey("expired", expiredAt: DateTime.Now.AddMinutes(-1));
        TestEnv.AddApiKey("denied", allowed: false);
        var auth = new ApiAuthService(NullLogger<ApiAuthService>.Instance, _repo);
        // LoadAuthInformation must run before any check. It counts all three keys, the expired and
        // denied ones included.
        Assert.Equal(3, auth.LoadAuthInformation());

        Assert.Equal(0, auth.CheckApiKeyValidation(From("::ffff:127.0.0.1"), "good", GlobalConstants.API_ID_DECRYPTION_FILE));
        Assert.Equal(1, auth.CheckApiKeyValidation(From("127.0.0.1"), "unknown", GlobalConstants.API_ID_POLICY_LOOKUP));
        Assert.Equal(2, auth.CheckApiKeyValidation(From("127.0.0.2"), "good", GlobalConstants.API_ID_POLICY_LOOKUP));
        Assert.Equal(2, auth.CheckApiKeyValidation(From(null), "good", GlobalConstants.API_ID_POLICY_LOOKUP));
        Assert.Equal(3, auth.CheckApiKeyValidation(From("127.0.0.1"), "expired", GlobalConstants.API_ID_POLICY_LOOKUP));
        Assert.Equal(4, auth.CheckApiKeyValidation(From("127.0.0.1"), "denied", GlobalConstants.API_ID_APPLY_LABEL));
    }

    [Fact]
    public async Task FileGetInfo_OfAMissingRealFileName_Gives101()
    {
        var settings = TestEnv.Settings();
        // Given with a trailing slash, as ServiceFixture writes its folders.
        settings.SetValue("SourceFileDir", Directory.CreateTempSubdirectory().FullName + "/");
        settings.SetValue("SupportedFileExt", ".txt");
        var aipFileService = TestEnv.CreateAipFileService(settings);
        var service = new ApiFileService(NullLogger<ApiFileService>.Instance, new AipConfigService(NullLogger<AipConfigService>.Instance, _repo, settings, aipFileService), aipFileService);

        var response = await service.GetInfo(new RequestFileInfo { file = new RequestFile { dispFileName = "a.txt", realFileName = "missing.txt" } });

        // 101 is the code for a realFileName that is not found in SourceFileDir.
        Assert.Equal(101, response.errorCode);
    }
}
