/*
 * Exposes the AIP operations asynchronously by running the synchronous calls of the configuration
 * service and AipFileService on thread-pool tasks and awaiting them. Label, policy and protection
 * lists come straight from AipFileService, not from the configuration service's cache. The
 * download operation wraps the total count in a GeneralResponse.
 */
using Aip.Service.Aip.Models;
using Aip.Service.Aip.Serivces;
using Aip.Service.Models.Response;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;

namespace Aip.Service.Services
{
	public class ApiAipService : BaseService, IApiAipService
	{
		private readonly ILogger<ApiAipService> _log;
		private readonly AipFileService _aipFileService;

		public ApiAipService(ILogger<ApiAipService> log, IApiConfigService aipConfigService, AipFileService aipFileService) : base(aipConfigService)
		{
			_log = log;
			_aipFileService = aipFileService;
		}

		public async Task<GeneralResponse> DownloadAipInfo()
		{
			try
			{
				// Uses the configuration service field held by the base class, filled from the
				// constructor argument.
				var task = Task.Run(() =>
				{
					int result = _aipConfigService.DownloadAipFileInformations();
					return result;
				});

				var result = await task;

				// errorCode 0 is returned whenever the sync returns, even if a pass inside it only
				// logged a failure.
				return new GeneralResponse
				{
					errorCode = 0,
					errorMessage = GlobalConstants.API_RESULT_SUCCESS,
					effectCount = result,
				};
			}
			catch (Exception e)
			{
				// Exceptions from the task are logged and rethrown unchanged to the caller.
				_log.LogError($"{e}");
				throw;
			}
		}

		public async Task<List<AipLabel>> GetLabels()
		{
			try
			{
				var task = Task.Run(() =>
				{
					return _aipFileService.SensitivityLabels();
				});

				var result = await task;

				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public async Task<List<AipLabel>> GetPolicies()
		{
			try
			{
				var task = Task.Run(() =>
				{
					return _aipFileService.ListSensitivityLabels();
				});

				var result = await task;

				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public async Task<List<AipTemplate>> GetProtections()
		{
			try
			{
				var task = Task.Run(() =>
				{
					return _aipFileService.GetTemplates();
				});

				var result = await task;

				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
