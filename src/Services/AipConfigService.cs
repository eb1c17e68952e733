/*
 * Holds the service's file-extension rules and its cached AIP label, policy and protection lists.
 * The constructor parses the semicolon-separated extension settings once into lookup tables, which
 * the file-name helpers then read. DownloadAipFileInformations runs three sync passes in a fixed
 * order. Each pass pulls the current list from AipFileService and matches it by GUID against the
 * rows loaded from the repository. Changed rows are queued for update, unknown ones for insert,
 * and the pass's cached map is replaced. Each pass catches and logs its own exceptions, so one
 * failing pass does not stop the next.
 */
using Aip.Service.Aip.Helpers;
using Aip.Service.Aip.Models;
using Aip.Service.Aip.Serivces;
using Aip.Service.Configurations;
using Aip.Service.Entities;
using Aip.Service.Repositories;
using Aip.Service.Services.Interfaces;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace Aip.Service.Services
{
	/// <summary>
	/// Nothing in this class changes the extension maps after the constructor. The three label,
	/// policy and protection maps are replaced whole by the download passes rather than edited in
	/// place.
	/// </summary>
	public class AipConfigService : IApiConfigService
	{
		private readonly ILogger<AipConfigService> _log;
		private readonly IAipDbRepository _repo;
		private readonly AipSettings _aipSetting;
		private readonly AipFileService _aipFileService;
		public AipSettings aipSetting { get { return _aipSetting; } }

		/***********************************************/
        /// Aip Label, Policy, Protection 정보의 전역 map 변수
        /***********************************************/
		private Hashtable _aipLableMap = new Hashtable();
		/// <summary>
		/// Like the label map above, this is keyed by the remote Id. It holds the fetched objects
		/// (AipLabel here, AipTemplate for protections) from the last pass that reached its
		/// assignment, and stays an empty table until DownloadAipFileInformations runs.
		/// </summary>
		private Hashtable _aipPolicyMap = new Hashtable();
		private Hashtable _aipProtectionMap = new Hashtable();
		
		/***********************************************/
        /// 설정파일에서 읽어들인 파일확장자 처리 map 변수
        /***********************************************/
		private Hashtable _supportedFileExtMap = new Hashtable();
		/// <summary>
		/// The four operation maps start as identity mappings for every supported extension. Only
		/// the protection-pair setting makes _protectFileExtMap and _deleteProtectFileExtMap map
		/// one extension to a different one.
		/// </summary>
		private Hashtable _labelFileExtMap = new Hashtable();
		private Hashtable _deleteLabelFileExtMap = new Hashtable();
		private Hashtable _protectFileExtMap = new Hashtable();
		private Hashtable _deleteProtectFileExtMap = new Hashtable();
		/// <summary>
		/// Parsing happens here, so the AipSettings values must be filled in when the service is
		/// built. A null SupportedFileExt or ProtectedFileExt throws from Split.
		/// </summary>
		public AipConfigService(ILogger<AipConfigService> log, IAipDbRepository repo, AipSettings aipSetting, AipFileService aipFileService)
		{
			_log = log;
			_repo = repo;
			_aipSetting = aipSetting;
			_aipFileService = aipFileService;

			//*********************************************
            // 설정 파일의 파일확장자 정보들을 초기화 
            //*********************************************
			Inititialize();
		}

		private void Inititialize()
		{
			string supportedFileExt = _aipSetting.SupportedFileExt;
			string protectedFileExt = _aipSetting.ProtectedFileExt;
			// Each entry is trimmed and blank entries are skipped, so " .a ; ;.b" yields the keys
			// ".a" and ".b". No case folding is applied here.
			string [] exts = supportedFileExt.Split(';');
			foreach (string ext1 in exts)
			{
				string ext = ext1.Trim();
				if (ext.Trim() == "") { continue; }
				_supportedFileExtMap[ext] = ext;
				_labelFileExtMap[ext] = ext;
				_deleteLabelFileExtMap[ext] = ext;
				_protectFileExtMap[ext] = ext;
				_deleteProtectFileExtMap[ext] = ext;
			}

			// Entries have the form in-out. An entry that does not split into exactly two parts on
			// '-' (for example ".a" or ".a-.b-.c") is ignored.
			exts = protectedFileExt.Split(';');
			foreach (string ext1 in exts)
			{
				if (ext1.Trim() == "") { continue; }
				string [] ext2 = ext1.Split('-');
				if (ext2.Length == 2)
				{
					string inext = ext2[0].Trim();
					string outext = ext2[1].Trim();
					// Both extensions of a pair become supported, labelable and label-removable,
					// even if they are absent from SupportedFileExt.
					if (_supportedFileExtMap.Contains(inext))
						_supportedFileExtMap.Remove(inext);
					_supportedFileExtMap[inext] = inext;
					if (_supportedFileExtMap.Contains(outext))
						_supportedFileExtMap.Remove(outext);
					_supportedFileExtMap[outext] = outext;
					if (_labelFileExtMap.Contains(inext))	
						_labelFileExtMap.Remove(inext);
					_labelFileExtMap[inext] = inext;
					if (_labelFileExtMap.Contains(outext))
						_labelFileExtMap.Remove(outext);
					_labelFileExtMap[outext] = outext;			
					if (_deleteLabelFileExtMap.Contains(inext))
						_deleteLabelFileExtMap.Remove(inext);
					_deleteLabelFileExtMap[inext] = inext;
					if (_deleteLabelFileExtMap.Contains(outext))
						_deleteLabelFileExtMap.Remove(outext);
					_deleteLabelFileExtMap[outext] = outext;
					// For the pair ".x-.px", protecting maps ".x" to ".px", overriding any
					// identity entry set in the first loop, and unprotecting maps ".px" back to
					// ".x".
					if (_protectFileExtMap.Contains(inext))
						_protectFileExtMap.Remove(inext);
					_protectFileExtMap[inext] = outext;
					if (_deleteProtectFileExtMap.Contains(outext))
						_deleteProtectFileExtMap.Remove(outext);
					_deleteProtectFileExtMap[outext] = inext;
				}
			}
		}
		/// <summary>
		/// Keeps the display name's stem and takes the output file's extension, so ("report.x",
		/// "abc.px") gives "report.px".
		/// </summary>
		public string GetDispFileName(string dispFileName, string outputFileName)
        	{
		       	return Path.GetFileNameWithoutExtension(dispFileName) + Path.GetExtension(outputFileName);
        	}
		
		/// <summary>
		/// Plain string concatenation with no separator added, so SourceFileDir must already end
		/// with a directory separator.
		/// </summary>
		public string GetRequestFileName(string realFileName)
        	{
        		return _aipSetting.SourceFileDir + realFileName;
        	}
		
		/// <summary>
		/// Same concatenation rule as above, so TargetFileDir must end with a separator.
		/// </summary>
		public string GetActualFileName(string fileName)
        	{
			return _aipSetting.TargetFileDir + fileName;
	        }
		
		public string? GetSupportedFileType(string fileName)
        	{
			// The extension keeps its dot and is lower-cased, so only keys configured in lower
			// case with a dot can match. A name with no extension yields an empty string, which is
			// never a key, and any miss returns null from the Hashtable.
			string fileExt = Path.GetExtension(fileName).ToLower();
			return _supportedFileExtMap[fileExt] as string;
        	}

	        /// <summary>
		/// 설정된 Aip 설정 정보 값들을 전달해주는 함수
		/// </summary>
		/// <returns></returns>
	        public AipSettings GetAipSettings()
	        {
		        return _aipSetting;
	        }

		/// <summary>
		/// Aip Label, Policy, Protection 세 종류의 정보를 가져와 DB에 반영한 뒤 전체 건수를 반환
		/// </summary>
		/// <returns></returns>
		public int DownloadAipFileInformations()
		{
			// The passes run in sequence on the caller's thread. Each catches its own exceptions,
			// so this method returns a count even when a pass fails.
			DownloadAipFileLabels();
			DownloadAipFilePolicies();
			DownloadAipFileProtections();

			// This is the size of the three cached maps, not the number of database rows changed.
			// If a pass returns early or fails before its assignment, its previous map (possibly
			// empty) is counted instead.
			return _aipLableMap.Count + _aipPolicyMap.Count + _aipProtectionMap.Count;
		}

		/// <summary>
		/// Aip Label 정보의 로드, Aip Label 정보들을 가져와 DB에 반영하고 매칭리스트를 만들어 놓는다.
		/// </summary>
		private void DownloadAipFileLabels()
		{
			try
            		{
				var sw = Stopwatch.StartNew();
				sw.Start();

				_log.LogInformation("*** AipFileService.DownloadAipFileLabels: Start.");

				Hashtable map = new Hashtable();
				List<TbAipLabel> addItems = new List<TbAipLabel>();
				List<TbAipLabel> updateItems = new List<TbAipLabel>();
				Hashtable aipMap = new Hashtable();
				// A null list from the service ends the pass before the cache or the database is
				// touched.
				List<AipLabel> dataList = _aipFileService.SensitivityLabels();
				_log.LogInformation("AipFileService.DownloadAipFileLabels.SensitivityLabels(): {0} EA.", dataList?.Count);
				if (dataList ==  null) return;

				// This blocks on the repository task. Stored rows are indexed by LabelGuid, and
				// Hashtable.Add throws on a duplicate GUID, which sends the whole pass into the
				// catch below.
				List<TbAipLabel> aipLabels = _repo.LoadAipLabels().Result;
				if (aipLabels != null)
				{
					foreach (var record in aipLabels)
					{
						aipMap.Add(record.LabelGuid, record);
					}
				}

				foreach (var data in dataList)
				{
					// Add also throws if the service returns the same Id twice, abandoning the
					// pass with the cache unchanged.
					map.Add(data.Id, data);

					if (aipMap.ContainsKey(data.Id))
					{
						if (aipMap[data.Id] is TbAipLabel oldRecord)
						{
							// Only the name and description are copied onto the stored entity.
							// Rows whose GUID the service no longer returns are left as they are;
							// nothing is marked deleted.
							if (CompareHelper.IsChanged(oldRecord, data))
							{
								_log.LogInformation("변경된 레벨 데이터: {0}", data.Id);
								oldRecord.LabelName = data.Name;
								oldRecord.LabelDesc = data.Description;
								updateItems.Add(oldRecord);
							}
							else
							{
								_log.LogInformation("동일한 레벨 데이터: {0}", data.Id);
							}
						}
						else
						{
							_log.LogInformation("Not Found Label In Map: {0}", data.Id);
						}
					}
					else
					{
						_log.LogInformation("새로운 레벨 데이터: {0}", data.Id);

						// New rows start active, with no deletion time and a creation time in
						// local time.
						TbAipLabel label = new TbAipLabel()
						{
							LabelGuid = data.Id,
							LabelName = data.Name,
							LabelDesc = data.Description,
							CreatedAt = DateTime.Now,
							DeletedAt = null,
							UseYn = true
						};
						addItems.Add(label);
					}
				}

				// The cache is swapped in before the database writes. If the update or insert
				// below throws, the cache already reflects the new list while the database does
				// not.
				_aipLableMap = map;

				_log.LogInformation("AipFileService.DownloadAipFileLabels: UPDATE {0}, NEW {1}.", updateItems.Count, addItems.Count);
				// Updates are written before inserts. Both block on their tasks, and their
				// returned counts are only logged.
				int effectCount1 = _repo.UpdateAipLables(updateItems).Result;
				int effectCount2 = _repo.InsertAipLables(addItems).Result;

				sw.Stop();
				_log.LogInformation("*** AipFileService.DownloadAipFileLabels: ..End. {0} ms. UPDATE {1}/{2}, NEW {3}/{4}.", sw.ElapsedMilliseconds, updateItems.Count, effectCount1, addItems.Count, effectCount2);
            		}
            		catch (Exception e)
            		{
            			_log.LogError($"*** AipFileService.DownloadAipFileLabels: {e}");
            		}
		}

		/// <summary>
		/// Aip Policy 정보의 로드, Aip Policy 정보들을 가져와 DB에 반영하고 매칭리스트를 만들어 놓는다.
		/// </summary>
		private void DownloadAipFilePolicies()
		{
			try
            		{
				var sw = Stopwatch.StartNew();
				sw.Start();

				_log.LogInformation("*** AipFileService.DownloadAipFilePolicies: Start.");

				Hashtable map = new Hashtable();
				List<TbAipPolicy> addItems = new List<TbAipPolicy>();
				List<TbAipPolicy> updateItems = new List<TbAipPolicy>();
				Hashtable aipMap = new Hashtable();
				// Same flow as the label pass, but the source is ListSensitivityLabels and stored
				// rows are keyed by PolicyGuid.
				List<AipLabel> dataList = _aipFileService.ListSensitivityLabels();
				_log.LogInformation("AipFileService.DownloadAipFilePolicies.ListSensitivityLabels(): {0} EA.", dataList?.Count);
				if (dataList ==  null) return;

				List<TbAipPolicy> aipPolicies = _repo.LoadAipPolicies().Result;
				if (aipPolicies != null)
				{
					foreach (var record in aipPolicies)
					{
						aipMap.Add(record.PolicyGuid, record);
					}
				}

				foreach (var data in dataList)
				{
					map.Add(data.Id, data);

					if (aipMap.ContainsKey(data.Id))
					{
						if (aipMap[data.Id] is TbAipPolicy oldRecord)
						{
							if (CompareHelper.IsChanged(oldRecord, data))
							{
								_log.LogInformation("변경된 정책 데이터: {0}", data.Id);
								oldRecord.PolicyName = data.Name;
								oldRecord.PolicyDesc = data.Description;
								updateItems.Add(oldRecord);
							}
							else
							{
								_log.LogInformation("동일한 정책 데이터: {0}", data.Id);
							}
						}
						else
						{
							_log.LogInformation("Not Found Policy In Map: {0}", data.Id);
						}
					}
					else
					{
						_log.LogInformation("새로운 정책 데이터: {0}", data.Id);

						TbAipPolicy policy = new TbAipPolicy()
						{
							PolicyGuid = data.Id,
							PolicyName = data.Name,
							PolicyDesc = data.Description,
							CreatedAt = DateTime.Now,
							DeletedAt = null,
							UseYn = true
						};
						addItems.Add(policy);
					}
				}

				// As with labels, the cache is assigned before the writes below, so a write
				// failure still leaves the new map counted.
				_aipPolicyMap = map;

				_log.LogInformation("AipFileService.DownloadAipFilePolicies: UPDATE {0}, NEW {1}.", updateItems.Count, addItems.Count);
				int effectCount1 = _repo.UpdateAipPolicies(updateItems).Result;
				int effectCount2 = _repo.InsertAipPolicies(addItems).Result;

				sw.Stop();
				_log.LogInformation("*** AipFileService.DownloadAipFilePolicies: ..End. {0} ms. UPDATE {1}/{2}, NEW {3}/{4}.", sw.ElapsedMilliseconds, updateItems.Count, effectCount1, addItems.Count, effectCount2);
            		}
            		catch (Exception e)
            		{
            			_log.LogError($"*** AipFileService.DownloadAipFilePolicies: {e}");
            		}
		}

		/// <summary>
		/// Aip Template 정보의 로드, Template 정보들을 가져와 DB에 반영하고 매칭리스트를 만들어 놓는다.
		/// </summary>
		private void DownloadAipFileProtections()
		{
			try
            		{
				var sw = Stopwatch.StartNew();
				sw.Start();

				_log.LogInformation("*** AipFileService.DownloadAipFileProtections: Start.");

				Hashtable map = new Hashtable();
				List<TbAipProtection> addItems = new List<TbAipProtection>();
				List<TbAipProtection> updateItems = new List<TbAipProtection>();
				Hashtable aipMap = new Hashtable();
				// Same flow again, with templates from GetTemplates matched against stored rows by
				// ProtectionGuid.
				List<AipTemplate> dataList = _aipFileService.GetTemplates();
				_log.LogInformation("AipFileService.DownloadAipFileProtections.GetTemplates(): {0} EA.", dataList?.Count);
				if (dataList ==  null) return;

				List<TbAipProtection> aipProtections = _repo.LoadAipTemplates().Result;
				if (aipProtections != null)
				{
					foreach (var record in aipProtections)
					{
						aipMap.Add(record.ProtectionGuid, record);
					}
				}

				foreach (var data in dataList)
				{
					map.Add(data.Id, data);

					if (aipMap.ContainsKey(data.Id))
					{
						if (aipMap[data.Id] is TbAipProtection oldRecord)
						{
							if (CompareHelper.IsChanged(oldRecord, data))
							{
								_log.LogInformation("변경된 보호 데이터: {0}", data.Id);
								oldRecord.ProtectionName = data.Name;
								oldRecord.ProtectionDesc = data.Description;
								updateItems.Add(oldRecord);
							}
							else
							{
								_log.LogInformation("동일한 보호 데이터: {0}", data.Id);
							}
						}
						else
						{
							_log.LogInformation("Not Found Policy In Map: {0}", data.Id);
						}
					}
					else
					{
						_log.LogInformation("새로운 보호 데이터: {0}", data.Id);

						TbAipProtection protection = new TbAipProtection()
						{
							ProtectionGuid = data.Id,
							ProtectionName = data.Name,
							ProtectionDesc = data.Description,
							CreatedAt = DateTime.Now,
							DeletedAt = null,
							UseYn = true
						};
						addItems.Add(protection);
					}
				}

				_aipProtectionMap = map;

				_log.LogInformation("AipFileService.DownloadAipFileProtections: UPDATE {0}, NEW {1}.", updateItems.Count, addItems.Count);
				// Update comes before insert, as in the other passes. A failure here is logged by
				// the catch and leaves the new cache in place.
				int effectCount1 = _repo.UpdateAipTemplates(updateItems).Result;
				int effectCount2 = _repo.InsertAipTemplates(addItems).Result;

				sw.Stop();
				_log.LogInformation("*** AipFileService.DownloadAipFileProtections: ..End. {0} ms. UPDATE {1}/{2}, NEW {3}/{4}.", sw.ElapsedMilliseconds, updateItems.Count, effectCount1, addItems.Count, effectCount2);
            		}
            		catch (Exception e)
            		{
            			_log.LogError($"*** AipFileService.DownloadAipFileProtections: {e}");
            		}
		}
	}
}
