/*
 * Talks to the remote TODS data service through DataServiceClient: it checks product versions,
 * fetches exchange schedules, currency conversions and mobile portfolios, uploads and removes
 * portfolios, checks licences, submits licence agreement info, clears cached bars named by pending
 * delete tasks, and downloads artifact files. The static calls read credentials from
 * DataMgr.GlobalSettings on each call and return null or false when a name or password is missing,
 * while instance calls use the credentials captured by the constructor. File work starts with
 * CreateDownloadList, which turns pending artifact tasks into local paths and keeps only files
 * that are missing, older than the server timestamp, or forced. DownloadFileData then fetches each
 * one and stamps it with that timestamp, so later runs skip it. The Process methods and
 * SubmitLicenseAgreementInfo log failures but rethrow those that IsDataSubscriptionException
 * recognises.
 */
using BusinessServer.Properties;
using DataModel;
using Shared;
using Shared.TODataService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer {
    public class DownloadTODS {
        /// <summary>
        /// Effective date of the last clear-cache task handled; RunClearCacheTasks sets it just
        /// before ProcessBarDelete sends it in the request.
        /// </summary>
        private DateTime _lastUpdate;
        private readonly Action<string> _onStatusUpdate;
        private readonly string _user;
        private readonly string _password;

        /// <summary>
        /// Captures the user name and password once. If GlobalSettings is null both stay null, and
        /// ProcessNonDatabaseFiles and SubmitLicenseAgreementInfo then return early; credentials
        /// changed later are not seen by this instance.
        /// </summary>
        public DownloadTODS(Action<string> onStatusUpdate) {
            _onStatusUpdate = onStatusUpdate;
            GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
            _user = userInfo?.UserName;
            _password = userInfo?.Password;
        }

        /// <summary>
        /// Returns the newest effective date among the fetched delete tasks, or DateTime.MinValue
        /// when any step throws, since every exception is logged and swallowed here.
        /// </summary>
        public DateTime RunClearCacheTasks(DateTime lastTaskUpdate) {
            try {
                _lastUpdate = lastTaskUpdate;
                return ProcessBarDelete();
            } catch (Exception ex) {
                Log.Error(ex, "Error downloading TODS clear cache tasks.");
                return DateTime.MinValue;
            }
        }

        public static TODSVersionAPIResponse GetLatestVersionNumber(string currentProduct, string currentVersion) {
            try {
                GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
                if (userInfo == null || StringHelper.IsEmpty(userInfo.UserName) || StringHelper.IsEmpty(userInfo.Password)) {
                    return null;
                }
                CheckProductVersionRequest productRequest = new() {
                    clientId = userInfo.UserName,
                    password = userInfo.Password,
                    productName = currentProduct,
                    productVersion = currentVersion
                };
                var result = DataServiceClient.Invoke(wcfClient => wcfClient.CheckProductVersion(productRequest));
                // A missing result, or a missing CheckProductVersionResult, gives null, the same
                // value returned for absent credentials and for errors.
                return result?.CheckProductVersionResult == null
                    ? null
                    : new TODSVersionAPIResponse() {
                        ForceUpdate = result.CheckProductVersionResult.ForceUpdate,
                        InstallerName = result.CheckProductVersionResult.InstallerName,
                        ProductName = result.CheckProductVersionResult.ProductName,
                        ProductVersion = result.CheckProductVersionResult.ProductVersion,
                        UpdateMessage = result.CheckProductVersionResult.UpdateMessage,
                        UpgradeVersion = result.CheckProductVersionResult.UpgradeVersion
                    };
            } catch (Exception ex) {
                Log.Error(ex, "Error downloading TODS GetLatestVersionNumber.");
                return null;
            }
        }

        /// <summary>
        /// Exceptions from the service call are not caught here and reach the caller.
        /// </summary>
        public static List<ExchangeSchedule> GetExchangeSchedulesFromTODS() {
            GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
            if (userInfo == null || StringHelper.IsEmpty(userInfo.UserName) || StringHelper.IsEmpty(userInfo.Password)) {
                return null;
            }

            var req = new GetExchangeSchedulesRequest {
                clientId = userInfo.UserName,
                password = userInfo.Password,
            };

            var exchangeSchedules = DataServiceClient.Invoke(wcfClient => wcfClient.GetExchangeSchedules(req));

            List<ExchangeSchedule> exchangeSchedulesList = [];
            foreach (var es in exchangeSchedules.GetExchangeSchedulesResult) {
                // Schedules whose exchange id ExchangeCache cannot resolve are dropped, so the
                // list can be shorter than the server's.
                var curexchange = ExchangeCache.GetExchange(es.ExchangeId);
                //just making sure that no data-error create any exception
                if (curexchange != null) {
                    var schedule = new ExchangeSchedule() {
                        ExchangeID = (int)es.ExchangeId,
                        ExchangeName = curexchange.Name,
                        DataPullTimeUTCField = es.DataPullTimeUTC,
                        DataPullTime2UTCField = es.DataPullTime2UTC,
                        LastPullDateTimeUTCField = es.LastPullDateTimeUTC,
                    };

                    exchangeSchedulesList.Add(schedule);
                }
            }

            return exchangeSchedulesList;
        }

        public static CurrencyExchangeCache GetCurrencyExchangesFromTODS() {
            GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
            if (userInfo == null || StringHelper.IsEmpty(userInfo.UserName) || StringHelper.IsEmpty(userInfo.Password)) {
                return null;
            }

            var req = new GetCurrencyExchangesRequest {
                clientId = userInfo.UserName,
                password = userInfo.Password,
            };

            var currencyExchanges = DataServiceClient.Invoke(wcfClient => wcfClient.GetCurrencyExchanges(req));

            // LastUpdate is the local time of this download, not a value from the server.
            CurrencyExchangeCache currencyExchangeCache = new() {
                LastUpdate = DateTime.Now
            };
            foreach (var es in currencyExchanges.GetCurrencyExchangesResult) {
                var ce = new CurrencyExchange() {
                    Id = es.Id,
                    MarketId = es.MarketId,
                    Name = es.Name,
                    ConversionValue = es.ConversionValue,
                };
                currencyExchangeCache.items.Add(ce);
            }

            return currencyExchangeCache;
        }

        /// <summary>
        /// Only the first database entry is downloaded; the cache is cleared after the file is
        /// replaced so no bars from the old database survive. All errors are logged and swallowed
        /// except subscription ones, which the caller must handle.
        /// </summary>
        public async Task ProcessDatabaseFile(bool force) {
            try {
                var fileList = await CreateDownloadList(force);
                var databaseFile = fileList.Where(x => x.IsDatabase).FirstOrDefault();
                if (databaseFile != null) {
                    _onStatusUpdate?.Invoke(databaseFile.Message);
                    DownloadFileData(databaseFile);
                    BusinessMgr.Instance.ClearCache();
                    _onStatusUpdate?.Invoke(null);
                }
            } catch (Exception ex) {
                Log.Error(ex, "Error downloading the TODS database.");
                // This also matches the ClientGeneratedDataSubscriptionException that
                // CreateDownloadList throws for an expired subscription.
                if (ex.IsDataSubscriptionException()) {
                    throw;
                }
            }
        }
        /// <summary>
        /// Passes force as true so the named file is listed even when it is up to date, and matches
        /// it by path through StringHelper.IsSamePath. A path not among the pending tasks does
        /// nothing, and unlike ProcessDatabaseFile the cache is not cleared afterwards.
        /// </summary>
        public async void DownloadFile(string localFile) {
            var fileList = await CreateDownloadList(true);
            var fileData = fileList.Where(x => StringHelper.IsSamePath(x.LocalFile, localFile)).FirstOrDefault();
            if (fileData != null) {
                _onStatusUpdate?.Invoke(fileData.Message);
                DownloadFileData(fileData);
                _onStatusUpdate?.Invoke(null);
            }
        }

        /// <summary>
        /// Returns only the id, name and last-modified time of each portfolio, not its content.
        /// </summary>
        public static List<UserData> GetMobilePortfoliosFromTODS() {
            GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
            if (userInfo == null || StringHelper.IsEmpty(userInfo.UserName) || StringHelper.IsEmpty(userInfo.Password)) {
                return null;
            }
            List<UserData> uds = [];

            var req = new GetUserDataListRequest() { clientId = userInfo.UserName, password = userInfo.Password, userDataType = UserDataTypes.MobilePortfolio, suppressXml = true };

            var userDatas = DataServiceClient.Invoke(wcfClient => wcfClient.GetUserDataList(req));
            foreach (var du in userDatas.GetUserDataListResult) {
                var ud = new UserData() {
                    ID = du.Id,
                    Name = du.Name,
                    LastModified = du.LastModified
                };
                uds.Add(ud);
            }
            return uds;
        }

        public static void DeleteMobilePortfoliosFromTODS(List<int> UserDataIDs) {
            GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
            if (userInfo == null || StringHelper.IsEmpty(userInfo.UserName) || StringHelper.IsEmpty(userInfo.Password)) {
                return;
            }
            // Makes one RemoveUserData call per id, in list order; an empty list makes no calls.
            foreach (var userDataID in UserDataIDs) {
                var req = new RemoveUserDataRequest() { clientId = userInfo.UserName, password = userInfo.Password, userDataId = userDataID };

                DataServiceClient.Invoke(wcfClient => wcfClient.RemoveUserData(req));
            }
        }

        public static bool UploadMobilePortfoliosToTODS(MobilePortfolio mp) {
            GlobalSettingsManager? userInfo = DataMgr.GlobalSettings;
            if (userInfo == null || StringHelper.IsEmpty(userInfo.UserName) || StringHelper.IsEmpty(userInfo.Password)) {
                return false;
            }

            var xmldata = mp.ToXML();

            var req = new UploadUserDataRequest() { clientId = userInfo.UserName, password = userInfo.Password, name = mp.Name, dataType = UserDataTypes.MobilePortfolio, dataItemCount = mp.SymbolCount, xmlData = xmldata };

            DataServiceClient.Invoke(wcfClient => wcfClient.UploadUserData(req));

            // True only means the call returned, because the response is not inspected.
            return true;
        }

        /// <summary>
        /// Unlike the other calls, this takes credentials from the caller instead of
        /// GlobalSettings, and it has no catch, so service errors propagate.
        /// </summary>
        public static bool IsValid(string userName, string password) {
            var request = new IsLicenseValidRequest { clientId = userName, password = password, throwError = true };
            var response = DataServiceClient.Invoke(service => service.IsLicenseValid(request));
            return response.IsLicenseValidResult;
        }

        private DateTime ProcessBarDelete() {

            // Only DeleteBarData tasks are requested, with _lastUpdate passed as the effective
            // date of the last task run.
            var request = new GetPendingTasksRequest() {
                clientId = _user,
                password = _password,
                lastRanTask = new TaskDeleteBarDataDTO {
                    EffectiveDateUTC = _lastUpdate,
                    TaskTypeId = TaskTypes.DeleteBarData
                },
                taskTypeId = TaskTypes.DeleteBarData,
            };

            var taskResult = DataServiceClient.Invoke(service => service.GetPendingTasks(request));
            var barDeletes = taskResult.GetPendingTasksResult.OfType<TaskDeleteBarDataDTO>();
            // DateTime.MinValue is the fallback when no delete task came back.
            var latestDownload = barDeletes.MaxOrDefault(t => t.EffectiveDateUTC, DateTime.MinValue);
            //Clear the cache when getting symbol set deletes.
            if (barDeletes.Any(t => t.SymbolIds.IsNone())) {
                BusinessMgr.Instance.ClearCache();
                return latestDownload;
            }
            List<long> symbolIds = [.. barDeletes.SelectMany(t => t.SymbolIds).Select(sId => (long)sId)];
            BusinessMgr.Instance.ClearCache(symbolIds);
            return latestDownload;
        }

        public async Task<List<FileData>> CreateDownloadList(bool force) {
            List<FileData> files = [];
            // The last task run carries a fixed early effective date rather than a stored one, so
            // which files to fetch is decided below by comparing file times.
            var request = new GetPendingTasksRequest() {
                clientId = _user,
                password = _password,
                lastRanTask = new TaskArtifactUpdateDTO {
                    EffectiveDateUTC = new DateTime(2013, 1, 1),
                    TaskTypeId = TaskTypes.ArtifactUpdate
                },
                taskTypeId = TaskTypes.ArtifactUpdate
            };

            var response = await DataServiceClient.InvokeAsync(service => service.GetPendingTasks(request));
            // A known expiry before today aborts the whole list with
            // ClientGeneratedDataSubscriptionException, which IsDataSubscriptionException
            // recognises, so the Process methods rethrow it.
            if (DataServiceClient.DataSubscriptionExpiryDateUTC != null) {
                if (DataServiceClient.DataSubscriptionExpiryDateUTC.Value < DateTime.Today) {
                    throw new ClientGeneratedDataSubscriptionException();
                }
            }

            IEnumerable<TaskArtifactUpdateDTO> bundles = response.GetPendingTasksResult.OfType<TaskArtifactUpdateDTO>();
            string authority = DataServiceClient.GetAuthority();
            foreach (TaskArtifactUpdateDTO bundle in bundles) {
                // Tasks without a Location are skipped.
                if (!string.IsNullOrEmpty(bundle.Location)) {
                    string file = bundle.FileName;
                    string cloudUri = new Uri(bundle.Url).Authority;
                    // Keeps the path and query of the task Url but swaps its host for the
                    // authority the client uses; Replace changes every occurrence of that host
                    // text in the string.
                    string url = new Uri(bundle.Url).AbsoluteUri.Replace(cloudUri, authority);
                    string desc = bundle.Description;
                    string secPath = bundle.Location;
                    DateTime timeStamp = bundle.FileModifiedDate;
                    // Location "Database" maps to the single non-volatile database path, whatever
                    // the file name. "Help" goes into the help folder by file name, and any other
                    // Location becomes a subfolder of the common documents folder.
                    string localFile = 
                        StringHelper.IsSame(bundle.Location, "Database") ? DataMgr.Paths.NonVolatileDatabasePath :
                        StringHelper.IsSame(bundle.Location, "Help") ? Path.Combine(DataMgr.Paths.HelpFilesDirectory, file) :
                        Path.Combine(DataMgr.Paths.AppCommonDocumentsDirectory, secPath, file);

                    // The database path is fixed locally, so it skips this check. For the rest, a
                    // Location or FileName with parent-directory steps could resolve outside the
                    // base folder, and such entries are skipped.
                    if (!StringHelper.IsSame(bundle.Location, "Database")) {
                        string baseDir = StringHelper.IsSame(bundle.Location, "Help") ? DataMgr.Paths.HelpFilesDirectory : DataMgr.Paths.AppCommonDocumentsDirectory;
                        if (!IsInsideDirectory(baseDir, localFile)) {
                            Log.Trace("Skipping {0}: outside of {1}.", localFile, baseDir);
                            continue;
                        }
                    }

                    bool download = true;
                    if (File.Exists(localFile)) {
                        // Compares against the server timestamp that DownloadFileData writes as
                        // the last write time, so an earlier download has an equal time and is not
                        // fetched again. Example: equal times give false; a bundle one day newer
                        // gives true.
                        download = File.GetLastWriteTime(localFile) < timeStamp;
                    }
                    // With force set, every located file is added regardless of times.
                    if (download || force) {
                        FileData fileData = new() {
                            LocalFile = localFile,
                            CloudUri = url,
                            Message = string.Format(Resources.Downloading, desc),
                            TimeStamp = timeStamp
                        };
                        files.Add(fileData);
                    }
                }
            }
            return files;
        }

        private static bool IsInsideDirectory(string baseDir, string path) {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
        }

        /// <summary>
        /// Stops at the first failing file and rethrows after logging, so later files in the list
        /// are not attempted in this run.
        /// </summary>
        private void DownloadFiles(List<FileData> files) {
            foreach (var fileData in files) {
                try {
                    _onStatusUpdate?.Invoke(fileData.Message);
                    DownloadFileData(fileData);
                } catch (Exception ex) {
                    Log.Error(ex, "Error downloading or extracting update file {0}.", fileData.CloudUri);
                    throw;
                }
            }
        }

        /// <summary>
        /// Downloads into a ".part" file beside the target and moves it over the target only when
        /// complete, so a download that breaks off or is stopped leaves the old file as it was and
        /// it is fetched again; a failure deletes the ".part" file. Timestamps are set only after
        /// success.
        /// </summary>
        public void DownloadFileData(FileData fileData) {
            string downloadUri = fileData.CloudUri;
            string saveFilePath = fileData.LocalFile;
            string partFilePath = saveFilePath + ".part";
            HttpWebResponse response = null;
            Stream reader = null, writer = null;
            using WebClient client = new();
            try {
                Log.Trace("Downloading " + saveFilePath);

                var request = (HttpWebRequest)WebRequest.Create(downloadUri);
                // GetResponse throws a WebException on an error status before the part file
                // exists, and IsDataSubscriptionException can inspect that status.
                response = (HttpWebResponse)request.GetResponse();
                reader = client.OpenRead(downloadUri);
                string dir = Path.GetDirectoryName(saveFilePath);
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                // FileMode.Create truncates a .part file left by an earlier run, and
                // FileShare.None keeps others from opening it during the write.
                using (writer = new FileStream(partFilePath, FileMode.Create, FileAccess.Write, FileShare.None)) {
                    int read = 0, count = 0;
                    byte[] bytes = new byte[2048];
                    while ((read = reader.Read(bytes, 0, bytes.Length)) > 0) {
                        writer.Write(bytes, 0, read);
                        count += read;
                    }
                    Log.Trace("Downloaded {0}. {1} bytes", saveFilePath, count);
                }
                // File.Move does not overwrite an existing target, so the old file is deleted
                // first; File.Delete does nothing when the file is absent.
                File.Delete(saveFilePath);
                File.Move(partFilePath, saveFilePath);
            } catch (Exception ex) {
                // writer is non-null only once the .part file was opened, so the file is deleted
                // only when this attempt created it.
                writer?.Close();
                if (writer != null) {
                    File.Delete(partFilePath);
                }
                // The caught exception stays as the inner exception, so GetBaseException in
                // IsDataSubscriptionException still reaches it.
                throw new Exception(downloadUri + " => " + saveFilePath + " download failed", ex);
            } finally {
                response?.Close();
                reader?.Close();
                writer?.Close();
            }
            // This is reached only on success, since the catch always throws; these times drive
            // the skip test in CreateDownloadList.
            File.SetLastWriteTime(saveFilePath, fileData.TimeStamp);
            File.SetCreationTime(saveFilePath, fileData.TimeStamp);
        }

        public class FileData {
            public string CloudUri;
            public string LocalFile;
            public string Message;
            /// <summary>
            /// Only the path ending decides this, and ProcessDatabaseFile and
            /// ProcessNonDatabaseFiles split the list by it.
            /// </summary>
            public bool IsDatabase => LocalFile.EndsWith(".s3db");
            public DateTime TimeStamp { get; set; }
        }

        public async Task ProcessNonDatabaseFiles(bool force) {
            try {
                if (StringHelper.IsBlank(_user) || StringHelper.IsBlank(_password)) {
                    return;
                }
                var fileList = await CreateDownloadList(force);
                // Database entries are left to ProcessDatabaseFile, which also clears the cache
                // after replacing the file.
                var files = fileList.Where(x => !x.IsDatabase).ToList();
                DownloadFiles(files);
            } catch (Exception ex) {
                Log.Error(ex, "Error downloading TODS tasks on startup.");
                if (ex.IsDataSubscriptionException()) {
                    throw;
                }
            }
        }

        public async Task<LicenseAgreementResponse> SubmitLicenseAgreementInfo(string date, string version) {
            try {
                if (StringHelper.IsBlank(_user) || StringHelper.IsBlank(_password)) {
                    return null;
                }
                var request = new SubmitLicenseAgreementInfoRequest { clientId = _user, password = _password, clientDate = date, licenseVersion = version };
                var response = await DataServiceClient.InvokeAsync(service => service.SubmitLicenseAgreementInfo(request));
                // If the result object is null, every field of the response is null; the method
                // does not return null in that case.
                var data = new LicenseAgreementResponse {
                    CurrentVersion = response.SubmitLicenseAgreementInfoResult?.CurrentVersion,
                    IsValid = response.SubmitLicenseAgreementInfoResult?.IsValid,
                    URL = response.SubmitLicenseAgreementInfoResult?.URL
                };
                return data;
            } catch (Exception ex) {
                Log.Error(ex, "Error submitting license agreement info.");
                if (ex.IsDataSubscriptionException()) {
                    throw;
                }
                return null;
            }
        }
    }
}
