/*
 * Shared helpers for every test class: the repository root, fixed label and template GUIDs, the
 * test database connection and the settings that AipFileService needs. Sql and Scalar run Dapper
 * commands on a new connection for each call, and ResetDatabase and AddApiKey build on them.
 * Config feeds both Settings and ServiceFixture, so one change reaches the direct tests and the
 * HTTP tests alike.
 */
using Aip.Service.Aip.Serivces;
using Aip.Service.Configurations;
using Dapper;
using Microsoft.Extensions.Configuration;
using Npgsql;
using Serilog;

namespace Aip.Service.Tests;

/// <summary>
/// Where the tests find the repository, the MIP stand-in's sample policy and the test database.
/// </summary>
public static class TestEnv
{
    /// <summary>
    /// Declared before Config, whose MipData path uses it. Static initializers run in text order,
    /// so moving this field below Config would leave it null there.
    /// </summary>
    public static readonly string RepoRoot = FindRepoRoot();

    public const string PublicLabel = "0a1b2c3d-0000-4000-8000-000000000001";
    public const string ConfidentialLabel = "0a1b2c3d-0000-4000-8000-000000000003";
    public const string StaffTemplate = "7e8f9a0b-0000-4000-8000-000000000001";
    public const string FinanceTemplate = "7e8f9a0b-0000-4000-8000-000000000002";

    /// <summary>The database that scripts/test.sh creates from db/schema.sql.</summary>
    public const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=aip_test;Username=aip;Password=aip";

    public static IConfiguration Configuration(params (string Key, string Value)[] values)
    {
        // Always appends the test connection string after the given pairs, so a call with no pairs
        // sets only that key.
        return new ConfigurationBuilder()
            .AddInMemoryCollection(values.Select(v => new KeyValuePair<string, string?>(v.Key, v.Value)).Append(new("ConnectionStrings:AipDatabase", ConnectionString)))
            .Build();
    }

    /// <summary>
    /// Given a sequence as param, Dapper runs the statement once per item, which ServiceFixture
    /// uses to write its settings.
    /// </summary>
    public static void Sql(string sql, object? param = null)
    {
        using var conn = new NpgsqlConnection(ConnectionString);
        conn.Execute(sql, param);
    }

    public static T Scalar<T>(string sql, object? param = null)
    {
        using var conn = new NpgsqlConnection(ConnectionString);
        return conn.ExecuteScalar<T>(sql, param)!;
    }

    /// <summary>Empties every table; the tests that use the database run one at a time.</summary>
    public static void ResetDatabase()
    {
        // RESTART IDENTITY resets the id sequences so new rows are numbered from 1 again, which
        // tests such as the label download rely on. CASCADE also covers foreign keys between these
        // tables.
        Sql("TRUNCATE TB_AIP_CONFIG, TB_AIP_LABEL, TB_AIP_POLICY, TB_AIP_PROTECTION, TB_LINKED_SYSTEM, TB_LINKED_SERVER, TB_LINKED_API_KEY, TB_LINKED_DECRYPT_KEY RESTART IDENTITY CASCADE");
    }

    /// <summary>A system with one server and one API key; returns the key's id.</summary>
    public static int AddApiKey(string apiKey, string ipAddr = "127.0.0.1", bool systemInUse = true, bool serverInUse = true, DateTime? expiredAt = null, bool allowed = true)
    {
        // Chains three inserts in one statement: the new SystemId feeds the server, whose ServerId
        // feeds the key, and the key's Id is returned. allowed sets all six permission flags at
        // once, and expiredAt defaults to one day from now in local time.
        return Scalar<int>(
            "WITH y AS (INSERT INTO TB_LINKED_SYSTEM (SystemName, UseYn) VALUES ('system', @systemInUse) RETURNING SystemId), " +
            "s AS (INSERT INTO TB_LINKED_SERVER (SystemId, ServerIpAddr, ServerDesc, UseYn) SELECT SystemId, @ipAddr, 'server', @serverInUse FROM y RETURNING ServerId) " +
            "INSERT INTO TB_LINKED_API_KEY (ServerId, ApiKey, policyLookupYn, fileInfoLookupYn, applyLabelYn, releaseLabelYn, encryptionFileYn, decryptionFileYn, ExpiredAt, UseYn) " +
            "SELECT ServerId, @apiKey, @allowed, @allowed, @allowed, @allowed, @allowed, @allowed, @expiredAt, TRUE FROM s RETURNING Id",
            new { apiKey, ipAddr, systemInUse, serverInUse, allowed, expiredAt = expiredAt ?? DateTime.Now.AddDays(1) });
    }

    private static string FindRepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the build output folder to the one holding Aip.Service.slnx. If no
        // ancestor has it, Parent becomes null at the root and the loop throws.
        while (!File.Exists(Path.Combine(dir.FullName, "Aip.Service.slnx")))
        {
            dir = dir.Parent!;
        }
        return dir.FullName;
    }

    /// <summary>The settings that the MIP stand-in needs, as TB_AIP_CONFIG keys and values.</summary>
    public static readonly Dictionary<string, string> Config = new()
    {
        ["AppName"] = "Aip.Service.Tests",
        ["AppVersion"] = "1.0",
        ["ClientId"] = "00000000-0000-0000-0000-000000000001",
        ["TenantId"] = "00000000-0000-0000-0000-000000000002",
        ["SecretValue"] = "unused-by-the-stand-in",
        ["LoginType"] = "authLoginId",
        ["EMail"] = "service@example.com",
        ["MipData"] = Path.Combine(RepoRoot, "stubs/Mip/data"),
    };

    public static AipSettings Settings()
    {
        // Each call returns a fresh AipSettings, so a test can change it with SetValue without
        // affecting others.
        var settings = new AipSettings();
        foreach (var (key, value) in Config)
        {
            settings.SetValue(key, value);
        }
        return settings;
    }

    public static AipFileService CreateAipFileService(AipSettings settings)
    {
        // A Serilog logger built with no sinks, so the service's log output goes nowhere.
        return new AipFileService(new LoggerConfiguration().CreateLogger(), settings);
    }
}
