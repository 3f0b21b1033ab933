/*
 * Keeps the process-wide list of offline download settings for portfolios and categories, stores
 * it as XML, and runs the downloads that fill in local daily data. The constructor loads the list
 * from the application-data file, hooks the datafeed's market-close event, and starts a
 * five-minute timer that asks each item to expire itself when stale. The queue methods mark an
 * item DownloadInProgress and chain its download onto one shared task, so downloads run one after
 * another. Each download updates progress, sets a final status and saves the file. The item list
 * is swapped, searched and copied under _sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Utility.Logging;
using ModelView.ViewModels;
using Shared;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Linq;
using Utility.Helpers;

namespace ModelView.Models
{
    /// <summary>Offline download settings of portfolios and categories</summary>
    public sealed class OfflineSettingsModel : IDisposable
    {
        /// <summary>
        /// Created lazily on first use of Instance, and creating it reads the file and starts the
        /// timer.
        /// </summary>
        private static OfflineSettingsModel? _instance;
        /// <summary>
        /// Static lock that serializes progress updates coming from the parallel batches of a
        /// category download.
        /// </summary>
        private static readonly object _progressSync = new();
        /// <summary>
        /// Null until ReadFromFile runs. Each path of ReadFromFile assigns a list, which is empty
        /// when the file is missing or unreadable.
        /// </summary>
        private List<OfflineSettingsItem>? _allItems;
        private readonly object _sync = new();
        /// <summary>
        /// File name only. GetFilePath places it in the application-data directory and
        /// GetLegacyFilePath places it in the program directory.
        /// </summary>
        private const string _filePath = "OfflineSettings.xml";
        private Timer? _timer;
        /// <summary>
        /// Tail of the download queue. Each queued download is chained after it, so the download
        /// bodies run one at a time.
        /// </summary>
        private Task? _loadingTask;
        /// <summary>
        /// Five-minute interval recorded when the latest download started. OnMarketClearout
        /// compares the current interval against it.
        /// </summary>
        private int? _fiveMinutesInterval;

        /// <summary>Singleton</summary>
        public static OfflineSettingsModel Instance => _instance ??= new OfflineSettingsModel();

        /// <summary>
        /// The list must be loaded before the timer starts, because the timer's first tick fires
        /// immediately and copies the list.
        /// </summary>
        private OfflineSettingsModel()
        {
            // Read settings from file
            ReadFromFile();

            DatafeedClient.Instance.TimeMarketClosed += new System.ComponentModel.CancelEventHandler(OnMarketClearout);

            // Create timer to run every five minutes to check expired items
            StartTimer();
        }

        private static string GetFilePath() => Path.Combine(BusinessServer.DataMgr.Paths.AppDataDirectory, _filePath);

        private static string GetLegacyFilePath() => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _filePath);

        /// <summary>Delete the settings file of the old location once the new one exists</summary>
        private void RemoveLegacyFile()
        {
            var legacyPath = GetLegacyFilePath();
            try
            {
                // The old copy is removed only when a file already exists at the new path.
                if (File.Exists(GetFilePath()))
                {
                    if (File.Exists(legacyPath))
                        File.Delete(legacyPath);
                }
            }
            catch (Exception e)
            {
                // A failed delete is logged and ignored, and saving goes on.
                Log.Error(e, string.Format("Failed to delete old offline settings file {0}", legacyPath));
            }
        }

        /// <summary>Create timer to run every five minutes to check expired items</summary>
        private void StartTimer() => _timer = new Timer(OnTimer, null, TimeSpan.Zero, TimeSpan.FromMinutes(5));

        private void OnTimer(object? state)
        {
            using var _ = Log.StartTimer("Expire offline");
            ExpireOffline();
        }

        /// <summary>Expire all items whose data got stale</summary>
        private void ExpireOffline()
        {
            Log.Info("Checking expired offline items");

            List<OfflineSettingsItem> x;
            // Items are expired on a copy, so ExpireIfStale runs outside the lock.
            lock (_sync)
                x = _allItems.ToList();
            foreach (var i in x)
                i.ExpireIfStale();
        }

        /// <summary>Find first item of given type by its key</summary>
        internal A? FindByKey<A>(string key) where A : OfflineSettingsItem
        {
            // Returns the first item of type A whose key matches, or null when none does.
            lock (_sync)
                return _allItems.OfType<A>().FirstOrDefault(a => a.ItemKey == key);
        }

        /// <summary>Replace item of given type that has same key or add it</summary>
        internal void UpsertItem<A>(A? offlinePortfolio) where A : OfflineSettingsItem
        {
            if (offlinePortfolio is null)
                return;

            lock (_sync)
            {
                // A match needs both the type and the key, so a portfolio and a category with the
                // same key are kept as separate entries.
                var index = _allItems.FindIndex(x => x is A && x.ItemKey == offlinePortfolio.ItemKey);
                // default(int) is 0. A found index replaces that entry in place, while the -1 from
                // FindIndex appends the item.
                if (index >= default(int))
                    _allItems[index] = offlinePortfolio;
                else
                    _allItems.Add(offlinePortfolio);
            }
        }

        /// <summary>Save items updated within the last 100 days to file</summary>
        public void SaveToFile()
        {
            RemoveLegacyFile();
            // Nothing has been loaded yet, so there is nothing to save.
            if (_allItems is null)
                return;

            List<OfflineSettingsItem> safeSerialize;
            lock (_sync)
                safeSerialize = _allItems.Where(x => x.LastUpdate.HasValue && x.LastUpdate.Value > DateTime.Now.AddDays(-100)).ToList();

            try
            {
                // The derived item types must be listed so the serializer can handle them through
                // the base-type list. ReadFromFile builds the serializer with the same list.
                XmlSerializer serializer = new(typeof(List<OfflineSettingsItem>), [typeof(PortfolioOfflineSettingsItem), typeof(CategoryTypeOfflineSettingsItem)]);
                StringWriter textWriter = new();
                serializer.Serialize(textWriter, safeSerialize);
                // The serialized text is parsed again so that a SavedAt attribute holding the UTC
                // save time can be added to the root element.
                var doc = XDocument.Parse(textWriter.ToString());

                doc.Root.Add(new XAttribute("SavedAt", DateTime.UtcNow));

                var path = GetFilePath();
                // Creates the application-data directory if it is not there yet, so the first save
                // can write the file.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                doc.Save(path);
            }
            catch (Exception e)
            {
                // Any serialization or IO error is logged, and the in-memory list is left as it
                // was.
                Log.Error(e, "Failed to save offline settings");
            }
        }

        public void ReadFromFile()
        {
            Log.Info("Reading offline settings file...");
            var path = GetFilePath();
            Log.Info("Checking if exists {0}", path);

            if (File.Exists(path))
            {
                try
                {
                    XmlSerializer serializer = new(typeof(List<OfflineSettingsItem>), [typeof(PortfolioOfflineSettingsItem), typeof(CategoryTypeOfflineSettingsItem)]);
                    StringReader textReader = new(File.ReadAllText(path));
                    Log.Info("Getting allItems...");
                    var allItems = (List<OfflineSettingsItem>)serializer.Deserialize(textReader);
                    Log.Info("Done deserializing...");
                    // Fix wrong statuses
                    var isDownloadingOnExit = Utility.CommandLine.Has("offlineonexit");
                    // Statuses are corrected before the list is published under the lock.
                    allItems.ForEach(item =>
                    {
                        // On App crash fix any downloading items to make a new download
                        if (item.Status == OfflineStatus.DownloadInProgress)
                            item.Status = OfflineStatus.Unknown;

                        // Unless downloading on exit, reset all items once market time is closed
                        if (!isDownloadingOnExit)
                            if (DatafeedClient.Instance.IsTimeMarketClosed)
                                item.Status = OfflineStatus.Unknown;

                        Log.Info("Reset item {0} with status {1} ", item.ItemName, item.Status);
                    });

                    lock (_sync)
                        _allItems = allItems;
                }
                catch (Exception e)
                {
                    // A file that cannot be read or deserialized is treated like a missing one:
                    // the list starts empty, and the next save overwrites the file.
                    Log.Warning(e, "Sentry serialization of {0} error.", path);
                    lock (_sync)
                        _allItems = [];
                }
            }
            else
            {
                Log.Info("Sentry no file exists, create new settings...");

                lock (_sync)
                    _allItems = [];
            }
        }

        /// <summary>Disable all items and save</summary>
        public void Clear()
        {
            List<OfflineSettingsItem> x;
            // Statuses are changed on a copy taken under the lock, and the save that follows
            // writes the disabled statuses.
            lock (_sync)
                x = _allItems.ToList();

            foreach (var item in x)
                item.Status = OfflineStatus.Disabled;

            SaveToFile();
        }

        /// <summary>Set category to download offline</summary>
        internal void QueueCategoryUpdate(ViewCategoryType? vc)
        {
            if (vc is null)
                return;

            // Set before queueing because the download bodies stop as soon as the status is
            // anything other than DownloadInProgress. This also lets DisableItem stop a queued
            // download before its work begins.
            vc.OfflineSettings.Status = OfflineStatus.DownloadInProgress;
            // The first call starts the chain and later calls append to it. ContinueWith without
            // options runs the next download even when the previous one faulted.
            if (_loadingTask == null)
                _loadingTask = Task.Factory.StartNew(() => DownloadCategoryOffline(vc));
            else
                _loadingTask = _loadingTask.ContinueWith(_ => DownloadCategoryOffline(vc));
        }

        /// <summary>
        /// Offline use needs a valid licence whose registration period has not run out; the
        /// licensing code decides.
        /// </summary>
        internal bool IsValidUnconversionBatchRegistrationPeriod() => Slps.License.IsValid && !Slps.License.IsExpiredRegistrationLicense;

        /// <summary>Disable offline download of a single item</summary>
        internal void DisableItem(OfflineSettingsItem should)
        {
            // A running download sees the new status at its next batch or symbol check, stops, and
            // does not mark the item UpToDate.
            should.Status = OfflineStatus.Disabled;
        }

        /// <summary>Hold market close while a download of the current five minute interval runs</summary>
        private void OnMarketClearout(object? _, System.ComponentModel.CancelEventArgs e)
        {
            var interval = ApplicationContext.FiveMinutesInterval;
            // With no current interval the close always goes ahead.
            if (!interval.HasValue)
                return;

            // Cancels the close when the current interval equals the one stored by the latest
            // download start.
            if (ApplicationContext.FiveMinutesInterval == _fiveMinutesInterval)
                e.Cancel = true;
        }

        /// <summary>Download entire category for offline P/F</summary>
        private void DownloadCategoryOffline(ViewCategoryType? vc)
        {
            if (ApplicationContext.IsShuttingDown)
                return;

            // Recorded before any work, so OnMarketClearout can hold the market close during this
            // interval.
            _fiveMinutesInterval = ApplicationContext.FiveMinutesInterval;

            if (vc == null)
                throw new ArgumentNullException("IViewCategory is null");

            var should = vc.OfflineSettings;
            if (should == null)
                throw new ArgumentNullException("Item is not found");

            try
            {
                var yearsBackToLoad = ApplicationContext.Instance.OfflineYearsBackToDownload;
                // Collects the ViewSymbol nodes that Traverse yields from the category through
                // GetChildren.
                var symbols = Utility.Helpers.LinqHelper.Traverse((ITreeNode)vc, item => item.GetChildren()).OfType<ViewSymbol>().ToList();

                should.ProgressPct = 0;
                var dtNow = DateTime.Now;
                // Example: with OfflineYearsBackToDownload of 5, the requested range starts five
                // years before now.
                var dtStart = dtNow.AddYears(-yearsBackToLoad);
                int progressPct = 0;
                // Go over UNIQUE exchanges and find where local data of each starts
                var exchanges = symbols
                    .Select(s => (marketId: s.Market.Id, isDelayed: s.Market.IsEODOnly))
                    .Distinct();
                // Stores one start date for each distinct pair of market id and delay flag, taken
                // from GetLocalDataStart with the requested start. A delayed feed and a real-time
                // feed of the same market get separate entries.
                Dictionary<(long marketId, bool isDelayed), DateTime> minStartTimeDictionary = exchanges
                    .ToDictionary(s => s, s => DatafeedClient.Instance.GetLocalDataStart(dtStart, BarDuration.Day, s.marketId, DateTime.Today, s.isDelayed));

                // Batch size, and also the amount each finished batch adds to the progress
                // counter.
                const int count = 20;

                // Download daily data of each exchange in parallel batches
                exchanges.ForEach(exchange =>
                {
                    var fromDate = minStartTimeDictionary[exchange];
                    // Symbols are matched on market id and delay, the key of the start dates, so
                    // each symbol is downloaded once, from its own feed's start date.
                    symbols.Where(s => s.Market.Id == exchange.marketId && s.Market.IsEODOnly == exchange.isDelayed).Select(s => s.Symbol).ParallelBatchBy(count, threadName: nameof(DownloadCategoryOffline), action: batch =>
                    {
                        if (should.Status != OfflineStatus.DownloadInProgress || ApplicationContext.IsShuttingDown)
                            return;

                        // Each batch downloads from its exchange's start date in the dictionary,
                        // not from dtStart.
                        DatafeedClient.Instance.DownloadOfflineData(batch, BarDuration.Day, fromDate, dtNow);

                        lock (_progressSync)
                            should.ProgressPct = Math.Min(progressPct += count, symbols.Count) * 100 / symbols.Count;
                    });
                });

                // Batches skipped by the status check leave the status as it is: a disabled item
                // stays Disabled, and one stopped by shutdown is reset on the next start.
                if (should.Status == OfflineStatus.DownloadInProgress && !ApplicationContext.IsShuttingDown)
                    should.Status = OfflineStatus.UpToDate;
            }
            catch (Exception ex)
            {
                // On failure the full message is kept and progress returns to 0.
                should.LastErrorMessage = ex.GetFullMessage();
                should.ProgressPct = 0;
                should.Status = OfflineStatus.UpdateFailed;
                Log.Error(ex, "DownloadCategoryOffline error in category {0}", vc);
            }
            finally
            {
                // Runs after success, failure or early stop, so each attempt that reaches the try
                // gets a LastUpdate and stays inside the 100-day save window.
                should.LastUpdate = DateTime.Now;
                SaveToFile();
            }
        }

        /// <summary>Download entire portfolio for offline P/F</summary>
        internal void QueuePortfolioUpdate(PortfolioViewModel portfolio)
        {
            // Uses the same queue as categories, so portfolio and category downloads run in the
            // order they were queued.
            portfolio.OfflineSettings.Status = OfflineStatus.DownloadInProgress;
            if (_loadingTask == null)
                _loadingTask = Task.Factory.StartNew(() => DownloadPortfolioOfflineAsync(portfolio));
            else
                _loadingTask = _loadingTask.ContinueWith(_ => DownloadPortfolioOfflineAsync(portfolio));
        }

        /// <summary>Download single portfolio offline</summary>
        private void DownloadPortfolioOfflineAsync(PortfolioViewModel portfolio)
        {
            if (ApplicationContext.IsShuttingDown)
                return;

            _fiveMinutesInterval = ApplicationContext.FiveMinutesInterval;

            var should = portfolio.OfflineSettings;
            if (should == null)
                throw new ArgumentNullException("Item is not found");

            try
            {
                var yearsBackToLoad = ApplicationContext.Instance.OfflineYearsBackToDownload;
                // The symbols of the portfolio and of its open views are merged and passed through
                // Distinct before downloading.
                var symbols = portfolio.Symbols.Concat(portfolio.OpenViews.Select(v => v.Symbol)).Distinct().ToList();

                should.ProgressPct = 0;
                var dtNow = DateTime.Now;
                var dtStart = dtNow.AddYears(-yearsBackToLoad);
                int i = 0;
                foreach (var symbol in symbols)
                {
                    // Checked before each symbol. Returning here skips the UpToDate status, but
                    // the finally block still records LastUpdate and saves.
                    if (should.Status != OfflineStatus.DownloadInProgress || ApplicationContext.IsShuttingDown)
                        return;

                    DatafeedClient.Instance.DownloadOfflineData(symbol.Symbol, symbol.Market, BarDuration.Day, dtStart, dtNow);
                    // Example: 4 symbols give 25, 50, 75 and then 100 percent.
                    should.ProgressPct = ((++i * 100) / symbols.Count);
                }
                should.Status = OfflineStatus.UpToDate;
            }
            catch (Exception ex)
            {
                should.Status = OfflineStatus.UpdateFailed;
                should.LastErrorMessage = ex.GetFullMessage();
                should.ProgressPct = 0;
                Log.Error(ex, "DownloadOfflineSingle error {0}", portfolio.Name);
            }
            finally
            {
                should.LastUpdate = DateTime.Now;
                // Puts this portfolio's settings into the list, replacing any entry of the same
                // type and key, so SaveToFile writes them.
                UpsertItem<PortfolioOfflineSettingsItem>(should);
                SaveToFile();
            }
        }
        /// <summary>
        /// Saves first, then stops the timer, then waits up to one second for the queued downloads.
        /// </summary>
        public void Dispose()
        {
            SaveToFile();
            if (_timer != null)
                _timer.Dispose();

            _timer = null;

            if (_loadingTask is not null)
            {
                // Wait returns false when the second runs out, and then the task is not disposed.
                var isSafeTerminate = _loadingTask.Wait(1000);
                if (isSafeTerminate)
                    _loadingTask.Dispose();
            }

            _loadingTask = null;
        }
    }
}
