/*
 * Runs all of the service's SQL through Dapper, opening a fresh connection from IDatabaseFactory
 * for each statement and disposing it afterwards. Reads map rows by column name onto entity or DTO
 * types and come back as ordered lists; writes take a list and return the total affected row
 * count. LoadAipConfig layers per-server rows over appsettings, the Load/Update/Insert trios serve
 * labels, policies and templates, and the two linked-key loads keep only keys whose server and
 * system are in use.
 */
using Aip.Service.Configurations;
using Aip.Service.Entities;
using Aip.Service.Infrastructures;
using Aip.Service.Models.Dto;
using Aip.Service.Models.Response;
using Dapper;

namespace Aip.Service.Repositories
{
    /// <summary>
    /// IAipDbRepository on the service's database, through Dapper.
    /// </summary>
    public class AipDbRepository : IAipDbRepository
    {
        private readonly IDatabaseFactory _dbFactory;
        private readonly IConfiguration _configuration;

        public AipDbRepository(IDatabaseFactory dbFactory, IConfiguration configuration)
        {
            _dbFactory = dbFactory;
            _configuration = configuration;
        }

        /// <summary>
        /// Dapper opens the closed connection itself and closes it after the query; the list is
        /// materialized before the using disposes the connection, so no connection outlives a call.
        /// </summary>
        private async Task<List<T>> QueryAsync<T>(string sql, object? param = null)
        {
            using var conn = _dbFactory.GetDbConnection();
            return (await conn.QueryAsync<T>(sql, param)).ToList();
        }

        /// <summary>
        /// Given a list as param, Dapper runs the statement once per element and returns the summed
        /// row counts; for example, three labels that each match one row give 3.
        /// </summary>
        private async Task<int> ExecuteAsync(string sql, object param)
        {
            using var conn = _dbFactory.GetDbConnection();
            return await conn.ExecuteAsync(sql, param);
        }

        /// <summary>
        /// appsettings.json의 AipSettings 위에 이 서버(AipServerId)의 TB_AIP_CONFIG 값을 적용
        /// </summary>
        public async Task<AipSettings> LoadAipConfig()
        {
            // Binds the AipSettings section of configuration; if it is missing, an empty
            // AipSettings is used, and its AipServerId then selects the rows.
            var aipSettings = _configuration.GetSection("AipSettings").Get<AipSettings>() ?? new AipSettings();
            var configs = await QueryAsync<TbAipConfig>(
                "SELECT Id, AipServerId, ConfigKey, ConfigValue, CreatedAt FROM TB_AIP_CONFIG WHERE AipServerId = @AipServerId ORDER BY Id",
                new { aipSettings.AipServerId });
            // Rows are applied in Id order, so when a key appears twice the row with the larger Id
            // is applied last.
            foreach (var config in configs)
            {
                aipSettings.SetValue(config.ConfigKey, config.ConfigValue);
            }
            return aipSettings;
        }

        /// <summary>
        /// Shared WHERE for both key loads: the key (k), its server (s) and that server's system
        /// (y) must each have UseYn true and no DeletedAt, and the aliases must match the joins in
        /// those queries.
        /// </summary>
        private const string InUse = "s.UseYn AND s.DeletedAt IS NULL AND y.UseYn AND y.DeletedAt IS NULL AND k.UseYn AND k.DeletedAt IS NULL";

        public Task<List<LinkedApiKey>> LoadLinkedApiKeys()
        {
            // Inner joins drop keys whose server or system row is missing; k.Id is returned as
            // ApiKeyId so that Dapper maps it by that name.
            return QueryAsync<LinkedApiKey>(
                "SELECT k.Id AS ApiKeyId, k.ApiKey, k.policyLookupYn, k.fileInfoLookupYn, k.applyLabelYn, k.releaseLabelYn, k.encryptionFileYn, k.decryptionFileYn, " +
                "k.ServerId, s.SystemId, k.ExpiredAt, s.ServerIpAddr, s.ServerDesc, y.SystemName " +
                "FROM TB_LINKED_API_KEY k JOIN TB_LINKED_SERVER s ON s.ServerId = k.ServerId JOIN TB_LINKED_SYSTEM y ON y.SystemId = s.SystemId " +
                "WHERE " + InUse + " ORDER BY k.Id");
        }

        public Task<List<LinkedDecryptKey>> LoadLinkedDecryptKeys()
        {
            return QueryAsync<LinkedDecryptKey>(
                "SELECT k.Id AS DecryptKeyId, k.DecryptKey, k.ServerId, s.SystemId, k.ExpiredAt, s.ServerIpAddr, s.ServerDesc, y.SystemName " +
                "FROM TB_LINKED_DECRYPT_KEY k JOIN TB_LINKED_SERVER s ON s.ServerId = k.ServerId JOIN TB_LINKED_SYSTEM y ON y.SystemId = s.SystemId " +
                "WHERE " + InUse + " ORDER BY k.Id");
        }

        public Task<List<TbAipLabel>> LoadAipLabels()
        {
            return QueryAsync<TbAipLabel>("SELECT * FROM TB_AIP_LABEL ORDER BY LabelId");
        }

        public Task<int> UpdateAipLables(List<TbAipLabel> updLabels)
        {
            // Matches by LabelId and changes only name and description; other columns such as
            // UseYn or DeletedAt stay as they were.
            return ExecuteAsync("UPDATE TB_AIP_LABEL SET LabelName = @LabelName, LabelDesc = @LabelDesc WHERE LabelId = @LabelId", updLabels);
        }

        public Task<int> InsertAipLables(List<TbAipLabel> newLabels)
        {
            // No id column is written, so the database supplies LabelId; UseYn and DeletedAt come
            // from each new row as given.
            return ExecuteAsync("INSERT INTO TB_AIP_LABEL (LabelGuid, LabelName, UseYn, LabelDesc, DeletedAt) VALUES (@LabelGuid, @LabelName, @UseYn, @LabelDesc, @DeletedAt)", newLabels);
        }

        public Task<List<TbAipPolicy>> LoadAipPolicies()
        {
            return QueryAsync<TbAipPolicy>("SELECT * FROM TB_AIP_POLICY ORDER BY PolicyId");
        }

        public Task<int> UpdateAipPolicies(List<TbAipPolicy> updLabels)
        {
            return ExecuteAsync("UPDATE TB_AIP_POLICY SET PolicyName = @PolicyName, PolicyDesc = @PolicyDesc WHERE PolicyId = @PolicyId", updLabels);
        }

        public Task<int> InsertAipPolicies(List<TbAipPolicy> newLabels)
        {
            return ExecuteAsync("INSERT INTO TB_AIP_POLICY (PolicyGuid, PolicyName, UseYn, PolicyDesc, DeletedAt) VALUES (@PolicyGuid, @PolicyName, @UseYn, @PolicyDesc, @DeletedAt)", newLabels);
        }

        public Task<List<TbAipProtection>> LoadAipTemplates()
        {
            return QueryAsync<TbAipProtection>("SELECT * FROM TB_AIP_PROTECTION ORDER BY ProtectionId");
        }

        public Task<int> UpdateAipTemplates(List<TbAipProtection> updLabels)
        {
            return ExecuteAsync("UPDATE TB_AIP_PROTECTION SET ProtectionName = @ProtectionName, ProtectionDesc = @ProtectionDesc WHERE ProtectionId = @ProtectionId", updLabels);
        }

        public Task<int> InsertAipTemplates(List<TbAipProtection> newLabels)
        {
            return ExecuteAsync("INSERT INTO TB_AIP_PROTECTION (ProtectionGuid, ProtectionName, UseYn, ProtectionDesc, DeletedAt) VALUES (@ProtectionGuid, @ProtectionName, @UseYn, @ProtectionDesc, @DeletedAt)", newLabels);
        }

        /// <summary>
        /// 현재 사용 중인 API KEY 건수를 effectCount로 반환
        /// </summary>
        public async Task<GeneralResponse> ReloadDatabase()
        {
            // Counts the API keys LoadLinkedApiKeys returns now, with nothing cached or reloaded
            // in this method, so 5 keys in use give effectCount 5.
            var apiKeys = await LoadLinkedApiKeys();
            return new GeneralResponse { errorCode = 0, errorMessage = GlobalConstants.API_RESULT_SUCCESS, effectCount = apiKeys.Count };
        }

        public Task<List<LinkedSystemDto>> GetLinkedSystems()
        {
            // Unlike the Load queries, these four return every row, including those not in use or
            // deleted.
            return QueryAsync<LinkedSystemDto>("SELECT * FROM TB_LINKED_SYSTEM ORDER BY SystemId");
        }

        public Task<List<LinkedServerDto>> GetLinkedServers()
        {
            return QueryAsync<LinkedServerDto>("SELECT * FROM TB_LINKED_SERVER ORDER BY ServerId");
        }

        public Task<List<LinkedApiKeyDto>> GetLinkedApiKeys()
        {
            return QueryAsync<LinkedApiKeyDto>("SELECT * FROM TB_LINKED_API_KEY ORDER BY Id");
        }

        public Task<List<LinkedDecryptKeyDto>> GetLinkedDecryptKeys()
        {
            return QueryAsync<LinkedDecryptKeyDto>("SELECT * FROM TB_LINKED_DECRYPT_KEY ORDER BY Id");
        }
    }
}
