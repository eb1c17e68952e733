/*
 * Runs the whole service end to end. ServiceFixture seeds the test database, starts Program on a
 * loopback Kestrel port and holds one HttpClient that every test in HttpJobTests shares. Most
 * tests go through Job, which builds a multipart form or a JSON body, posts it, requires errorCode
 * 0 and returns the result with the output bytes. Those bytes come from base64 fileData or from
 * the file named in TargetDir. Most job tests run once per kind, Stream and File, and chain two
 * jobs so the second works on the first's output.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Aip.Service.Tests;

/// <summary>
/// The real Program on a real listener at 127.0.0.1, with the test database and the MIP stand-in.
/// </summary>
public class ServiceFixture : IDisposable
{
    public const string ApiKey = "test-api-key";
    /// <summary>
    /// Job and the tests join file names to these folders by plain string concatenation, so the
    /// trailing slash is needed.
    /// </summary>
    public readonly string SourceDir = Directory.CreateTempSubdirectory().FullName + "/";
    public readonly string TargetDir = Directory.CreateTempSubdirectory().FullName + "/";
    public readonly WebApplicationFactory<Program> Factory;
    public readonly HttpClient Client;

    public ServiceFixture()
    {
        TestEnv.ResetDatabase();
        // Starts from TestEnv.Config and adds the two folders, the one accepted extension, and
        // SetLabelId, the label the EncryptFile test expects on its output.
        var config = new Dictionary<string, string>(TestEnv.Config)
        {
            ["SourceFileDir"] = SourceDir,
            ["TargetFileDir"] = TargetDir,
            ["SupportedFileExt"] = ".txt",
            ["SetLabelId"] = TestEnv.ConfidentialLabel,
        };
        // Dapper runs the INSERT once for each element, writing every setting as a server 1 row.
        // All seeding happens before StartServer, because keys added later are not seen until
        // ReloadDatabase, as a test below shows.
        TestEnv.Sql("INSERT INTO TB_AIP_CONFIG (AipServerId, ConfigKey, ConfigValue) VALUES (1, @Key, @Value)", config.Select(c => new { c.Key, c.Value }));
        TestEnv.AddApiKey(ApiKey);
        TestEnv.AddApiKey("expired-key", expiredAt: DateTime.Now.AddMinutes(-1));
        TestEnv.Sql("INSERT INTO TB_LINKED_DECRYPT_KEY (ServerId, DecryptKey, ExpiredAt, UseYn) VALUES (1, 'test-decrypt-key', now() + interval '1 day', TRUE)");

        // Points Program at the test database through the ConnectionStrings:AipDatabase setting.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.UseSetting("ConnectionStrings:AipDatabase", TestEnv.ConnectionString));
        Factory.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
        Factory.StartServer();
        Client = Factory.CreateClient();
    }

    public void Dispose()
    {
        // The client is disposed before the factory that runs the server it talks to.
        Client.Dispose();
        Factory.Dispose();
    }
}

/// <summary>
/// One test a job, through HTTP.
/// </summary>
[Collection("Database")]
public class HttpJobTests : IClassFixture<ServiceFixture>
{
    private static readonly byte[] Original = "quarterly report"u8.ToArray();
    private readonly ServiceFixture _service;

    public HttpJobTests(ServiceFixture service)
    {
        _service = service;
    }

    private static async Task<JsonElement> Read(HttpResponseMessage response)
    {
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// Runs a Stream or File job on the input, checks that it succeeded and returns its result
    /// and the output file's bytes (none where the job gives no file).
    /// </summary>
    private async Task<(JsonElement Result, byte[] Output)> Job(string kind, string action, byte[] input, params (string Key, string Value)[] fields)
    {
        HttpResponseMessage response;
        // EncryptFile and DecryptFile take an uploaded file as multipart form data for both kinds,
        // and the extra fields are not sent on this path.
        if (action.EndsWith("cryptFile"))
        {
            var form = new MultipartFormDataContent { { new ByteArrayContent(input), "file", "report.txt" }, { new StringContent(ServiceFixture.ApiKey), "apiKey" }, { new StringContent("user@example.com"), "email" } };
            response = await _service.Client.PostAsync($"/api/{kind}/{action}", form);
        }
        else
        {
            var body = new JsonObject { ["apiKey"] = ServiceFixture.ApiKey, ["email"] = "user@example.com" };
            if (kind == "Stream")
            {
                // Stream jobs carry the bytes base64-encoded in the body instead of through a
                // file.
                body["stream"] = new JsonObject { ["dispFileName"] = "report.txt", ["fileData"] = Convert.ToBase64String(input) };
            }
            else
            {
                // A fresh GUID name on each call keeps repeated and parallel File jobs from
                // overwriting each other's input.
                var realFileName = Guid.NewGuid() + ".txt";
                File.WriteAllBytes(_service.SourceDir + realFileName, input);
                body["file"] = new JsonObject { ["dispFileName"] = "report.txt", ["realFileName"] = realFileName };
            }
            foreach (var (key, value) in fields)
            {
                // Extra fields such as aipGuid and templateGuid become top-level JSON properties
                // and overwrite any property with the same name.
                body[key] = value;
            }
            response = await _service.Client.PostAsJsonAsync($"/api/{kind}/{action}", body);
        }

        var root = await Read(response);
        // Any nonzero errorCode fails the calling test here, so callers only ever see successful
        // results.
        Assert.Equal(0, root.GetProperty("errorCode").GetInt32());
        var result = root.GetProperty("result");
        byte[] output = [];
        // Stream results carry fileData, and File results name their output in TargetDir. A result
        // with neither, such as GetInfo, leaves the output empty.
        if (result.TryGetProperty("fileData", out var fileData))
        {
            output = Convert.FromBase64String(fileData.GetString()!);
        }
        else if (result.TryGetProperty("actualFileName", out var actualFileName))
        {
            output = File.ReadAllBytes(_service.TargetDir + actualFileName.GetString());
        }
        return (result, output);
    }

    /// <summary>
    /// Fails the test when the property is missing or is not a string.
    /// </summary>
    private static string Field(JsonElement result, string name) => result.GetProperty(name).GetString()!;

    [Theory, InlineData("Stream"), InlineData("File")]
    public async Task SetLabel_IsSeenByGetInfo(string kind)
    {
        // The labelled output becomes the next job's input, so GetInfo inspects what SetLabel
        // wrote.
        var (_, labelled) = await Job(kind, "SetLabel", Original, ("aipGuid", TestEnv.PublicLabel));
        var (info, _) = await Job(kind, "GetInfo", labelled);

        Assert.True(info.GetProperty("isLabled").GetBoolean());
        Assert.Equal(TestEnv.PublicLabel, Field(info, "labelId"));
    }

    [Theory, InlineData("Stream"), InlineData("File")]
    public async Task DelLabel_GivesBackTheUnlabelledFile(string kind)
    {
        var (_, labelled) = await Job(kind, "SetLabel", Original, ("aipGuid", TestEnv.PublicLabel));
        var (result, output) = await Job(kind, "DelLabel", labelled);

        // fileLabelGuid is the label the input had, and newFileLabelGuid is empty because the
        // output has no label.
        Assert.Equal((TestEnv.PublicLabel, ""), (Field(result, "fileLabelGuid"), Field(result, "newFileLabelGuid")));
        Assert.Equal(Original, output);
    }

    [Theory, InlineData("Stream"), InlineData("File")]
    public async Task SetProtection_ThenRemoveProtection(string kind)
    {
        var (result, protectedFile) = await Job(kind, "SetProtection", Original, ("aipGuid", TestEnv.StaffTemplate));
        Assert.Equal(TestEnv.StaffTemplate, Field(result, "newFileProtectionGuid"));

        var (_, output) = await Job(kind, "RemoveProtection", protectedFile);
        Assert.Equal(Original, output);
    }

    [Theory, InlineData("Stream"), InlineData("File")]
    public async Task SetLabelProtection_ThenRemoveLabelProtection(string kind)
    {
        var (result, protectedFile) = await Job(kind, "SetLabelProtection", Original, ("aipGuid", TestEnv.PublicLabel), ("templateGuid", TestEnv.FinanceTemplate));
        Assert.Equal((TestEnv.PublicLabel, TestEnv.FinanceTemplate), (Field(result, "newFileLabelGuid"), Field(result, "newFileProtectionGuid")));

        var (_, output) = await Job(kind, "RemoveLabelProtection", protectedFile);
        Assert.Equal(Original, output);
    }

    [Theory, InlineData("Stream"), InlineData("File")]
    public async Task DecryptFile_GivesBackWhatEncryptFileTook(string kind)
    {
        var (result, encrypted) = await Job(kind, "EncryptFile", Original);
        // The request names no label here, so the label seen is the fixture's SetLabelId,
        // ConfidentialLabel.
        Assert.Equal(TestEnv.ConfidentialLabel, Field(result, "newFileLabelGuid"));

        var (_, output) = await Job(kind, "DecryptFile", encrypted);
        Assert.Equal(Original, output);
    }

    [Fact]
    public async Task StreamJobsAtOnce_EachGetBackTheirOwnFile()
    {
        // Twelve inputs of 200,000 bytes, each filled with its own index value, so a job answered
        // with another job's data shows up as a mismatch.
        var inputs = Enumerable.Range(0, 12).Select(i => Enumerable.Repeat((byte)i, 200_000).ToArray()).ToList();

        // Task.WhenAll keeps the input order, so outputs line up by index. RemoveProtection on
        // unprotected input is expected to return it unchanged.
        var outputs = await Task.WhenAll(inputs.Select(input => Job("Stream", "RemoveProtection", input)));

        Assert.Equal(inputs, outputs.Select(o => o.Output));
    }

    [Fact]
    public async Task FileSetLabels_LabelsEachFile_AndAnswersAMissingOneWith101_AndOneOutsideTheSourceFolderWith82()
    {
        File.WriteAllBytes(_service.SourceDir + "one.txt", Original);
        // This file lands in the parent of SourceDir and is reached from there through "../".
        File.WriteAllBytes(_service.SourceDir + "../outside.txt", Original);
        var body = new { apiKey = ServiceFixture.ApiKey, email = "user@example.com", aipGuid = TestEnv.PublicLabel, files = new[] { new { dispFileName = "one.txt", realFileName = "one.txt" }, new { dispFileName = "two.txt", realFileName = "missing.txt" }, new { dispFileName = "three.txt", realFileName = "../outside.txt" } } };

        var results = (await Read(await _service.Client.PostAsJsonAsync("/api/File/SetLabels", body))).GetProperty("result");

        // Results come back in request order, one per file and each with its own code, so the two
        // failures do not stop the first file.
        Assert.Equal(TestEnv.PublicLabel, Field(results[0], "newFileLabelGuid"));
        Assert.Equal(101, results[1].GetProperty("errorCode").GetInt32());
        Assert.Equal(82, results[2].GetProperty("errorCode").GetInt32());
    }

    [Fact]
    public async Task DownloadAipInfo_FillsTheLabelTable()
    {
        var root = await Read(await _service.Client.PostAsync($"/api/Aip/DownloadAipInfo?apiKey={ServiceFixture.ApiKey}", null));

        Assert.Equal(9, root.GetProperty("result").GetProperty("effectCount").GetInt32());
        // The label count matches the three labels the repository test finds after a download.
        Assert.Equal(3, TestEnv.Scalar<int>("SELECT count(*) FROM TB_AIP_LABEL"));
    }

    [Theory]
    [InlineData("Aip/GetLabels", TestEnv.ConfidentialLabel)]
    [InlineData("Aip/GetPolicies", "0a1b2c3d-0000-4000-8000-000000000004")]
    [InlineData("Aip/GetProtections", TestEnv.FinanceTemplate)]
    [InlineData("Db/GetLinkedSystems", "\"systemName\":\"system\"")]
    [InlineData("Db/GetLinkedServers", "127.0.0.1")]
    [InlineData("Db/GetLinkedApiKeys", ServiceFixture.ApiKey)]
    [InlineData("Db/GetLinkedDecryptKeys", "test-decrypt-key")]
    public async Task Lists_HoldTheirRows(string route, string expected)
    {
        // GET routes take the key in the query string. Each expected value is matched as a
        // substring of the raw result JSON, so it can be a GUID, a key or a JSON fragment.
        var root = await Read(await _service.Client.GetAsync($"/api/{route}?apiKey={ServiceFixture.ApiKey}"));

        Assert.True(root.GetProperty("success").GetBoolean());
        Assert.Contains(expected, root.GetProperty("result").GetRawText());
    }

    [Fact]
    public async Task ReloadDatabase_MakesAKeyAddedAfterTheStartValid()
    {
        // This key is added while the server runs, and only its policyLookupYn flag is TRUE.
        TestEnv.Sql("INSERT INTO TB_LINKED_API_KEY (ServerId, ApiKey, policyLookupYn, fileInfoLookupYn, applyLabelYn, releaseLabelYn, encryptionFileYn, decryptionFileYn, ExpiredAt, UseYn) " +
            "VALUES (1, 'added-later', TRUE, FALSE, FALSE, FALSE, FALSE, FALSE, now() + interval '1 day', TRUE)");
        var before = await Read(await _service.Client.GetAsync("/api/Aip/GetLabels?apiKey=added-later"));

        var reload = await Read(await _service.Client.PostAsync($"/api/Db/ReloadDatabase?apiKey={ServiceFixture.ApiKey}", null));

        var after = await Read(await _service.Client.GetAsync("/api/Aip/GetLabels?apiKey=added-later"));
        // Before the reload, the running service does not know the key and answers 1, the
        // unknown-key code. The reload then counts 3 keys: the fixture's two and this one.
        Assert.Equal(1, before.GetProperty("errorCode").GetInt32());
        Assert.Equal(3, reload.GetProperty("result").GetProperty("effectCount").GetInt32());
        Assert.True(after.GetProperty("success").GetBoolean());
    }

    [Fact]
    public async Task AnEmptyOrExpiredKey_IsRefused()
    {
        var body = new { apiKey = "", email = "user@example.com", stream = new { dispFileName = "report.txt", fileData = Convert.ToBase64String(Original) } };
        var empty = await _service.Client.PostAsJsonAsync("/api/Stream/GetInfo", body);
        // The with expression copies the anonymous body and changes only the key.
        var expired = await _service.Client.PostAsJsonAsync("/api/Stream/GetInfo", body with { apiKey = "expired-key" });

        Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, expired.StatusCode);
        // Both requests get 400, and the expired one also carries 3, the same code
        // CheckApiKeyValidation gives for an expired key.
        Assert.Equal(3, (await Read(expired)).GetProperty("errorCode").GetInt32());
    }
}
