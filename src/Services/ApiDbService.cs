using Aip.Service.Models.Dto;
using Aip.Service.Models.Response;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;

namespace Aip.Service.Services
{
	/// <summary>
	/// The linked systems, servers and keys from the database, and the reload of the API keys.
	/// </summary>
	public class ApiDbService : IApiDbService
	{
		private readonly IAipDbRepository _repo;
		private readonly IApiAuthService _apiAuthService;

		public ApiDbService(IAipDbRepository repo, IApiAuthService apiAuthService)
		{
			_repo = repo;
			_apiAuthService = apiAuthService;
		}

		/// <summary>
		/// DB의 API KEY를 다시 읽어 재시작 없이 반영
		/// </summary>
		public async Task<GeneralResponse> ReloadDatabase()
		{
			int result = await Task.Run(() => _apiAuthService.LoadAuthInformation());

			return new GeneralResponse
			{
				errorCode = 0,
				errorMessage = GlobalConstants.API_RESULT_SUCCESS,
				effectCount = result,
			};
		}

		public Task<List<LinkedSystemDto>> GetLinkedSystems()
		{
			return _repo.GetLinkedSystems();
		}

		public Task<List<LinkedServerDto>> GetLinkedServers()
		{
			return _repo.GetLinkedServers();
		}

		public Task<List<LinkedApiKeyDto>> GetLinkedApiKeys()
		{
			return _repo.GetLinkedApiKeys();
		}

		public Task<List<LinkedDecryptKeyDto>> GetLinkedDecryptKeys()
		{
			return _repo.GetLinkedDecryptKeys();
		}
	}
}
