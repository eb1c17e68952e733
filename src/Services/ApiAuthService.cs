using Aip.Service.Entities;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using System.Collections;

namespace Aip.Service.Services
{
	/// <summary>
	/// API KEY 검증. Keys are held in memory by ApiKey, each with its servers by ServerIpAddr, and
	/// replaced as a whole on each load.
	/// </summary>
	public class ApiAuthService : IApiAuthService
	{
		private readonly ILogger<ApiAuthService> _log;
		private readonly IAipDbRepository _repo;
		private Hashtable _apiKeyMap = new Hashtable();

		public ApiAuthService(ILogger<ApiAuthService> log, IAipDbRepository repo)
		{
			_log = log;
			_repo = repo;
		}

		/// <summary>
		/// DB에서 사용 중인 API KEY를 읽어 들이고, 읽은 건수를 반환
		/// </summary>
		public int LoadAuthInformation()
		{
			Hashtable map = new Hashtable();
			List<LinkedApiKey> apiKeys = _repo.LoadLinkedApiKeys().Result;
			foreach (var apiKey in apiKeys)
			{
				if (map[apiKey.ApiKey] is not LinkedApiKey linkedApiKey)
				{
					linkedApiKey = apiKey;
					map[apiKey.ApiKey] = linkedApiKey;
				}
				linkedApiKey.serverMap[apiKey.ServerIpAddr] = apiKey;
			}
			_apiKeyMap = map;

			_log.LogInformation("ApiAuthService.LoadAuthInformation: {0} EA.", apiKeys.Count);
			return apiKeys.Count;
		}

		/// <summary>
		/// 0 정상, 1 등록되지 않은 KEY, 2 등록되지 않은 IP, 3 유효기간 만료, 4 권한 없음
		/// </summary>
		public int CheckApiKeyValidation(HttpContext httpContext, string apiKey, int apiId)
		{
			if (apiKey == null || _apiKeyMap[apiKey] is not LinkedApiKey linkedApiKey)
			{
				return 1;
			}

			var remoteIpAddress = httpContext.Connection.RemoteIpAddress;
			if (remoteIpAddress != null && remoteIpAddress.IsIPv4MappedToIPv6)
			{
				remoteIpAddress = remoteIpAddress.MapToIPv4();
			}
			if (remoteIpAddress == null || linkedApiKey.serverMap[remoteIpAddress.ToString()] is not LinkedApiKey server)
			{
				return 2;
			}

			if (server.ExpiredAt < DateTime.Now)
			{
				return 3;
			}

			bool allowed = apiId switch
			{
				GlobalConstants.API_ID_POLICY_LOOKUP => server.policyLookupYn,
				GlobalConstants.API_ID_FILE_INFO_LOOKUP => server.fileInfoLookupYn,
				GlobalConstants.API_ID_APPLY_LABEL => server.applyLabelYn,
				GlobalConstants.API_ID_RELEASE_LABEL => server.releaseLabelYn,
				GlobalConstants.API_ID_ENCRYPTION_FILE => server.encryptionFileYn,
				GlobalConstants.API_ID_DECRYPTION_FILE => server.decryptionFileYn,
				_ => false
			};
			return allowed ? 0 : 4;
		}
	}
}
