using Aip.Service.Configurations;
using Aip.Service.Entities;
using Aip.Service.Models.Dto;
using Aip.Service.Models.Response;

namespace Aip.Service.Repositories
{
    /// <summary>
    /// Labels, policies and templates each have load, update and insert methods, so sync code must
    /// split rows into existing and new ones before writing. Policies are stored as TbAipPolicy and
    /// templates as TbAipProtection.
    /// </summary>
    public interface IAipDbRepository
    {
        /// <summary>
        /// DB에서 AIP 환경설정 로드
        /// </summary>
        Task<AipSettings> LoadAipConfig();

        /// <summary>
        /// DB에서 API Key 목록 로드
        /// </summary>
        Task<List<LinkedApiKey>> LoadLinkedApiKeys();

        /// <summary>
        /// DB에서 복호문서 해제키 목록 로드
        /// </summary>
        Task<List<LinkedDecryptKey>> LoadLinkedDecryptKeys();

        /// <summary>
        /// DB에서 라벨 로드
        /// </summary>
        Task<List<TbAipLabel>> LoadAipLabels();

        /// <summary>
        /// tb의 AIP Labels 업데이트
        /// </summary>
        Task<int> UpdateAipLables(List<TbAipLabel> updLabels);

        /// <summary>
        /// tb의 AIP Labels 삽입
        /// </summary>
        Task<int> InsertAipLables(List<TbAipLabel> newLabels);
       
        /// <summary>
        /// DB에서 정책 로드
        /// </summary>
        Task<List<TbAipPolicy>> LoadAipPolicies();

        /// <summary>
        /// tb의 AIP 정책 업데이트
        /// </summary>
        Task<int> UpdateAipPolicies(List<TbAipPolicy> updLabels);

        /// <summary>
        /// tb의 AIP 정책 삽입
        /// </summary>
        Task<int> InsertAipPolicies(List<TbAipPolicy> newLabels);

        /// <summary>
        /// DB에서 정책 서식 로드
        /// </summary>
        Task<List<TbAipProtection>> LoadAipTemplates();

        /// <summary>
        /// tb의 AIP 정책 서식 업데이트
        /// </summary>
        Task<int> UpdateAipTemplates(List<TbAipProtection> updLabels);

        /// <summary>
        /// tb의 AIP 정책 서식 삽입
        /// </summary>
        Task<int> InsertAipTemplates(List<TbAipProtection> newLabels);

        /// <summary>
        /// IApiDbService declares these same five members with identical signatures.
        /// </summary>
        Task<GeneralResponse> ReloadDatabase();
        Task<List<LinkedSystemDto>> GetLinkedSystems();
        Task<List<LinkedServerDto>> GetLinkedServers();
        /// <summary>
        /// These return Dto types, while LoadLinkedApiKeys and LoadLinkedDecryptKeys return other
        /// types.
        /// </summary>
        Task<List<LinkedApiKeyDto>> GetLinkedApiKeys();
        Task<List<LinkedDecryptKeyDto>> GetLinkedDecryptKeys();
    }
}
