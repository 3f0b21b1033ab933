/*
 * Maintains a local SQLite cache of price bars (PBar), neural prediction scores, earnings records
 * and option volatility data, and keeps the file's schema in step with the software. The
 * constructor builds the table definitions and stamps a version and hash into DbVersion. It then
 * points the pooled connection policy at the bars file and rebuilds the file through Reset when
 * VerifyDatabaseIntegrity rejects it. Startup, called separately, loads the table names, rebuilds
 * the file when EarningData is absent and starts a timer that deletes bars older than a
 * per-duration horizon. Writers replace stored rows by deleting the overlapping range and then
 * loading a staged DataTable through UpdateTable; readers map rows back to model items, narrowing
 * doubles to floats and DBNull to null.
 */
#region using

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Win32;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using DataModel;

#endregion

namespace DataAccess
{
    /// <summary>
    /// Builds on a generic SQLite schema manager base whose type argument is the read-write pooling
    /// connection policy; the connection, query and table helpers called here without a receiver
    /// come from that base.
    /// </summary>
    public class BarsSchemaManager : SQLiteSchemaManagerBase<SQLiteReadWritePoolingConnectionPolicy>
    {
        #region fields

        /// <summary>
        /// Set by CreateDatabase and never cleared, so once this instance has created a file,
        /// including through Reset, it stays true.
        /// </summary>
        private bool newDatabase;
        private static readonly long BarsSchemaVersion = 3; // the correct version that this software expects to be used, reset and reload if these don't match
        /// <summary>
        /// Hash of the CREATE statements taken before the DbVersion INSERT is appended; it is
        /// written into a new file and compared by VerifyDatabaseIntegrity, so any edit to the
        /// table definitions forces a rebuild.
        /// </summary>
        private long SchemaHash; // the correct schema that this software expects to be used, reset and reload if these don't match
        /// <summary>
        /// Kept in a field so the timer stays referenced while the instance lives; a
        /// System.Threading.Timer with no reference can be garbage collected and stop firing.
        /// </summary>
        private System.Threading.Timer purgeTimer;
        /// <summary>
        /// Re-entry guard for PurgeOldRecords: if a purge outlasts the timer period, the next
        /// callback returns at once.
        /// </summary>
        private bool purgeIsRunning;
        #endregion

        public BarsSchemaManager()
        {
            // The unique indexes define what counts as the same row: one bar per duration, symbol
            // and start time, one earnings record per symbol and report date, and one option row
            // per symbol.
            createSchemaQuery = @"
            CREATE TABLE [PBar] 
                ([SymbolId] INTEGER NOT NULL,
                [Duration] INTEGER NOT NULL,
                [StartTime] INTEGER DEFAULT '0' NOT NULL,

                [Open] float,
                [High] float,
                [Low] float,
                [Close] float,
                [Volume] float,
                [OpenInterest] float,

                [PHigh] float,
                [PLow] float,
                [PTypical] float,
                [PStrength] float,
                [PTypical2] float,
                [PTypical3] float,
                [PRelativeStrength] float,

                [Mark] INT DEFAULT '0' NOT NULL);
            CREATE UNIQUE INDEX [IDX_SymbolDurationStartTime] ON [PBar]([Duration] ASC, [SymbolId] ASC, [StartTime] ASC);
                --CREATE INDEX [IDX_StartTime] ON [PBar]([Duration]  ASC, [StartTime]  ASC);

            CREATE TABLE [NeuralData] 
                ([SymbolId] INTEGER NOT NULL,
                [Duration] INTEGER NOT NULL,
                [PredictionId] INTEGER NOT NULL,
                [Accuracy] float,
                [Error] float);
            CREATE UNIQUE INDEX [IDX_DurationSymbolNeuralData] ON [NeuralData]([Duration] ASC, [PredictionId] ASC, [SymbolId] ASC);
            
            CREATE TABLE [EarningData]
                ([SymbolId] INTEGER NOT NULL,
                 [ReportDate] INTEGER DEFAULT '0'NOT NULL,
                 [PeriodEndDate] INTEGER NULL,
                 [EPS] FLOAT NULL,
                 [Estimate] FLOAT NULL,
                 [LastYearEPS] FLOAT NULL,
                 [LateLastFlag] INTEGER DEFAULT '0' NULL,
                 [AIEarningIndex] FLOAT NULL,
                 [SourceFlag] VARCHAR(1) DEFAULT '' NULL,
                 [TimeOfDayCode] CHAR(3) DEFAULT '' NULL);
            CREATE UNIQUE INDEX [IDX_SymbolEarningData] ON [EarningData]([SymbolId] ASC, [ReportDate] ASC);
            
            CREATE TABLE [MarketOptionData]
                ([SymbolId] INTEGER NOT NULL,
                 [ReportDate] INTEGER DEFAULT '0' NOT NULL,
                 [IV] FLOAT NULL,
                 [IVRank] FLOAT NULL,
                 [IVPercentile] FLOAT NULL,
                 [ExpDate] INTEGER DEFAULT '0' NOT NULL);
            CREATE UNIQUE INDEX [IDX_SymbolMarketOptionData] ON [MarketOptionData]([SymbolId] ASC);
            
            CREATE TABLE [DbVersion]
                ([Version] INTEGER NOT NULL DEFAULT 0,
                 [SchemaHash] INTEGER NOT NULL DEFAULT 0);
            ";

            // Hashing happens before the INSERT is appended because the INSERT embeds the hash
            // itself, so the stored hash describes only the table definitions.
            SchemaHash = createSchemaQuery.GetHashCode();
            
            createSchemaQuery += string.Format("INSERT INTO [DbVersion]([Version], [SchemaHash]) VALUES({0},{1});",
                BarsSchemaVersion, SchemaHash);

            // The path and journal settings are assigned before VerifyDatabaseIntegrity, which
            // opens or creates the file at this path.
            DataSource = ThreadsafeSingleton<PathManager>.Instance.BarsDatabasePath;
            ConnectionPolicy.SyncMode =  System.Data.SQLite.SynchronizationModes.Normal;
            // Keeps SQLite's rollback journal in memory instead of a side file and syncs less
            // often than Full mode.
            ConnectionPolicy.JournalMode = System.Data.SQLite.SQLiteJournalModeEnum.Memory;
            // False covers a missing or unreadable table, a version mismatch or a hash mismatch;
            // each leads to deleting and recreating the file.
            if (!VerifyDatabaseIntegrity())
            {
                Reset();
            }
        }

        /// <summary>
        /// Stores the single option-data row for a symbol, replacing any existing one; a null
        /// optionData leaves the cache untouched.
        /// </summary>
        public void SQLInsertOptionData(long symbolId, MarketOptionDataItem optionData)
        {
            if (optionData == null)
            {
                return;
            }

            // The unique index on SymbolId alone allows one row per symbol, so an existing row is
            // deleted before inserting instead of being updated.
            var q = string.Format("SELECT IV, IVRank, IVPercentile FROM [MarketOptionData] WHERE SymbolId = {0} LIMIT 1", symbolId);
            if (GetSingleRowValues(q) != null)
            {
                var qDel = $"DELETE FROM [MarketOptionData] WHERE SymbolId = {symbolId}";
                var deleted = ExecuteNonQuery(qDel);
                Log.Trace($"{deleted} option data from local cache");
            }


            // ExpDate is stored as the integer key from ConvertDateToKey, which
            // LoadMarketOptionData reverses with ConvertKeyToDate; ReportDate is omitted and takes
            // its column default of 0.
            var query = @"INSERT INTO [MarketOptionData]([SymbolId], [IV], [IVRank], [IVPercentile], [ExpDate]) VALUES(@symbolId,@iv,@ivrank,@ivpercentile,@expdate);";
            IDbDataParameter[] parameters = { new SQLiteParameter("symbolId", symbolId),
                                              new SQLiteParameter("iv", optionData.IV),
                                              new SQLiteParameter("ivrank", optionData.IVRank),
                                              new SQLiteParameter("ivpercentile", optionData.IVPercentile),
                                              new SQLiteParameter("expdate", DataModel.Entity.ConvertDateToKey(optionData.ExpDate))
                                            };

            var insertedOption = ExecuteNonQuery(query, parameters);
            Log.Trace($"{insertedOption} option data records inserted into local cache");
        }

        byte[] encryptionKey;
        /// <summary>
        /// Computed once and cached: the machine GUID from the registry when present, else a base64
        /// barsKey from the executable's config file, else 30 fresh random bytes saved under
        /// barsKey so the same key comes back on the next run.
        /// </summary>
        public byte[] EncryptionKey
        {
            get
            {
                if (encryptionKey == null)
                {
                    try
                    {
                        // Read from HKEY_LOCAL_MACHINE; a missing key or value yields null and
                        // falls through to the config file.
                        var regKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Cryptography";
                        var regValue = "MachineGuid";
                        object regResult = Registry.GetValue(regKey, regValue, null);
                        if (regResult != null)
                        {
                            // The GUID string is turned into bytes by Functions.GetBytes, so this
                            // key's length depends on that helper, not on the 30 bytes of the
                            // generated case.
                            encryptionKey = Functions.GetBytes(regResult.ToString());
                        }
                        else
                        {
                            var confFile = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                            var barsKey = "barsKey";
                            // A barsKey entry with an empty value counts as absent and leads to a
                            // new key being generated, added and saved.
                            bool exists = confFile.AppSettings.Settings[barsKey] != null
                                && !String.IsNullOrEmpty(confFile.AppSettings.Settings[barsKey].Value);

                            if (exists)
                            {
                                var keySetting = confFile.AppSettings.Settings[barsKey];
                                // A malformed base64 value makes Convert.FromBase64String throw,
                                // which lands in the catch below.
                                encryptionKey = Convert.FromBase64String(keySetting.Value);
                            }
                            else
                            {
                                // 30 bytes from RNGCryptoServiceProvider form the new key.
                                byte[] enc = new Byte[30];
                                using (var rng = new RNGCryptoServiceProvider())
                                {
                                    rng.GetBytes(enc);
                                }
                                // encryptionKey is assigned only after the save succeeds; if
                                // saving throws, the catch below sets the key instead.
                                confFile.AppSettings.Settings.Add(barsKey, Convert.ToBase64String(enc));
                                confFile.Save(ConfigurationSaveMode.Full);
                                encryptionKey = enc;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Cant find EncryptionKey");
                        // Any exception in the lookup chain is logged and this fixed eight-byte
                        // array is cached, so later reads don't retry the lookup.
                        encryptionKey = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                    }
                }
                return encryptionKey;
            }
        }

        /// <summary>
        /// Refreshes the table list, rebuilds the file when EarningData is missing, then starts the
        /// purge timer; each call creates a new timer.
        /// </summary>
        public void Startup()
        {
            lazyLoadTables = new string[0];
            allTables = GetTableNames();

            // Missing EarningData triggers a full Reset, which discards the cached bars as well.
            if (!allTables.IsAny(x => x.IsSame("EarningData")))
            {
                Reset();
            }

            InitializePurge();
        }


        private void InitializePurge()
        {
            // The first purge fires 60 seconds after Startup and then every three hours; each
            // callback still does nothing unless AllowPurge is true.
            this.purgeTimer = new System.Threading.Timer(this.OnPurgeTimer, null, TimeSpan.FromSeconds(60), TimeSpan.FromHours(3));
        }

        /// <summary>
        /// Verify that the database version and schema are as expected by current software, and any other database verification, and the database exists and is readable and 
        /// has the necessary tables. If it doesn't, try deleting the file and recreating the database
        /// </summary>
        /// <returns>true if database was full intack and readable. Otherwise false</returns>
        private bool VerifyDatabaseIntegrity()
        {
            // Reads one column of the first DbVersion row; an empty table makes Rows[0] throw,
            // which the outer catch turns into false, and a value that isn't a boxed Int64 becomes
            // null and fails the comparison.
            Nullable<Int64> GetDBVersionField(string fieldName)
            {
                var values = GetValuesAsTable($"SELECT [{fieldName}] FROM [DbVersion] LIMIT 1");
                return values.Rows[0][0] as Nullable<Int64>;
            }

            // A missing file is created fresh and reported as valid, so the constructor doesn't
            // reset it a second time.
            if (!System.IO.File.Exists(this.DataSource))
            {
                Log.Trace("BarsSchemaManager database file did not exist on startup");
                CreateDatabase();
                return true;
            }

            try
            {
                using (NewConnection())
                {
                    // These probes matter only for their exceptions: a missing table or unreadable
                    // file throws and is handled by the catch below.
                    GetValuesAsTable("SELECT SymbolId FROM PBar LIMIT 1");
                    GetValuesAsTable("SELECT SymbolId FROM NeuralData LIMIT 1");
                    GetValuesAsTable("SELECT SymbolId FROM EarningData LIMIT 1");

                    var schemaVersion = GetDBVersionField("Version");
                    // Example: a file stamped with version 2 compared against BarsSchemaVersion 3
                    // returns false here and the constructor resets it.
                    if (BarsSchemaVersion != schemaVersion)
                    {
                        return (false).WithWarning($"BarsSchemaManager database has schema version {schemaVersion} but {BarsSchemaVersion} is needed. Resetting database.");
                    }

                    var schemaHash = GetDBVersionField("SchemaHash");
                    if (schemaHash != this.SchemaHash)
                    {
                        return (false).WithWarning($"BarsSchemaManager database has schema hash {schemaHash} but {this.SchemaHash} is needed. Resetting database.");
                    }

                    return true; // it is ok
                }

            }
            catch (Exception ex)
            {
                return (false).WithError(ex, "BarsSchemaManager database failed VerifyDatabaseIntegrity check. Resetting database.");
            }
        }

        #region Purge

        /// <summary>
        /// Checked at the start of each purge run; it defaults to false, so nothing is purged until
        /// a caller sets it.
        /// </summary>
        public bool AllowPurge { get; set; }

        /// <summary>
        /// Timer callbacks run on thread-pool threads, so a purge can run alongside other calls
        /// made through this manager.
        /// </summary>
        private void OnPurgeTimer(object state)
        {
            using (Log.NamedThread($"{nameof(OnPurgeTimer)}"))
            {
                PurgeOldRecords();
            }
        }

        private void PurgeOldRecords()
        {
            // Both guards return without logging; purgeIsRunning is cleared in finally, so a
            // failed run doesn't block the next one.
            if(!AllowPurge) return;
            if (purgeIsRunning) return;
            this.purgeIsRunning = true;
            try
            {
                var duaRows = GetValuesAsTable("SELECT DISTINCT Duration from PBar").Select();
                foreach (var duaRow in duaRows)
                {
                    // Duration comes back as a 64-bit integer and is narrowed through byte to
                    // BarDuration, the same path PBarFromRow uses.
                    var duration = (BarDuration)(byte) (long) duaRow[0];
                    // Example: for BarDuration.Minute the cutoff is the key for 14 days before
                    // now, and every minute bar with a smaller StartTime is deleted.
                    var minDate = Entity.ConvertDateToKey(GetPurgeDate(duration));
                    var minKey = minDate;

                    var query = "SELECT DISTINCT SymbolId from PBar WHERE Duration = {0}".FormatWith((int)duration);
                    var symRows = GetValuesAsTable(query).Select();
                    foreach (var symRow in symRows)
                    {
                        var symbolDelete = (long) symRow[0];
                        // Deleting per symbol makes the returned count say whether this symbol
                        // lost bars and needs its new first bar remarked.
                        var queryDel = "DELETE FROM PBar WHERE Duration = {0} AND SymbolId = {1} AND StartTime < {2}".FormatWith((int)duration, symbolDelete, minKey);
                        var deleted = ExecuteNonQuery(queryDel);
                        if (deleted > 0)
                        {
                            // After trimming, the oldest surviving bar for this symbol and
                            // duration gets RangeMark.Start, so the stored range again begins with
                            // a start-marked bar.
                            var queryMark = @"UPDATE PBar 
                                SET Mark = {0}
                                WHERE SymbolID = {1} And Duration = {2} AND StartTime =
                                    (SELECT StartTime FROM PBAR WHERE SymbolID = {1} And Duration = {2} ORDER BY StartTime LIMIT 1)".FormatWith((int)PBar.RangeMark.Start, symbolDelete, (int)duration);
                            ExecuteNonQuery(queryMark);
                        }
                        Log.Info("PBars rows purged: {0}", deleted);
                    }
                }
                // VACUUM runs once, after all deletions, to rebuild the file and release freed
                // pages; an exception anywhere in the run is logged as a warning and skips the
                // remaining steps.
                ExecuteNonQuery("VACUUM");
                Log.Info("Database VACUUM command executed");
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Error occurred purging old bars records");
            }
            finally
            {
                purgeIsRunning = false;
            }
        }

        /// <summary>
        /// Maps a duration to its retention cutoff relative to local now: 14 days for one-minute
        /// bars, one month for 5-minute, four months for 30-minute, five years for day and week,
        /// and ten years for month and any other value.
        /// </summary>
        private static DateTime GetPurgeDate(BarDuration duration)
        {
            switch (duration)
            {
                case BarDuration.Minute:
                    return DateTime.Now.AddDays(-14);
                case BarDuration.Minute5:
                    return DateTime.Now.AddMonths(-1);
                case BarDuration.Minute30:
                    return DateTime.Now.AddMonths(-4);
                case BarDuration.Day:
                    return DateTime.Now.AddYears(-5);
                case BarDuration.Week:
                    return DateTime.Now.AddYears(-5);
                case BarDuration.Month:
                    return DateTime.Now.AddYears(-10);
                default:
                    return DateTime.Now.AddYears(-10);
            }
        }

        #endregion

        /// <summary>
        /// This is a last resort method if problems with the cache. Removes the datafile and recreates it. Use caution!
        /// </summary>
        public void Reset()
        {
            try
            {
                if (System.IO.File.Exists(this.DataSource))
                {
                    // Forcing collection and finalization releases SQLite connections still held
                    // by unreachable objects, which could otherwise keep the file locked and make
                    // the delete fail.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    System.IO.File.Delete(this.DataSource);
                }
                // The file is recreated even if it was already absent, and the cached table lists
                // are refreshed to match it; any failure is only logged, so Reset doesn't throw.
                CreateDatabase();
                lazyLoadTables = new string[0];
                allTables = GetTableNames();
            }
            catch(Exception ex)
            {
                Log.Error(ex, "Error resetting bars cache");
            }
        }

        protected override void CreateDatabase()
        {
            Log.Info("New bars database is being created");
            base.CreateDatabase();
            // Lets IsNewDatabase tell callers that this instance started from an empty cache.
            this.newDatabase = true;
        }

        /// <summary>
        /// True once this instance has created the file, in the constructor or through Reset, and
        /// never set back to false.
        /// </summary>
        public bool IsNewDatabase()
        {
            return this.newDatabase;
        }

        // used by GatherRangeOfActualBars
        // note that the incoming bars may overlap an existing range, in which case the inserted bars will replace the older.

        public void SQLBulkInsert(long symbolId, BarDuration duration, IEnumerable<IBar> pBars)
        {
            // An empty sequence deletes nothing and writes nothing.
            if (pBars.IsNone()) return;
            // assume all bars have same symbolId and duration. Assuming bars are in sorted order by key, meaning first is oldest, last is newest
            IBar first = pBars.First(), last = pBars.Last();
            var minBarTime = first.Key;
            var maxBarTime = last.Key;
            // Swapping lets a newest-first sequence work too: keys 105 then 100 become the range
            // 100..105; only the first and last elements set the range.
            if (maxBarTime < minBarTime)
            {
                var temp = minBarTime;
                minBarTime = maxBarTime;
                maxBarTime = temp;
            }
            // first delete bars with same symbolId, duration and key range we will want to insert
            var query = string.Format("DELETE FROM PBar WHERE SymbolId = {0} AND Duration = {1} AND (StartTime >= {2} AND StartTime <= {3})", symbolId, (int)duration, minBarTime, maxBarTime);
            // Deleting the inclusive range first keeps the unique index on Duration, SymbolId and
            // StartTime from rejecting overlapping bars; with keys 100..105, any stored bar from
            // 100 through 105 is removed even where the new set has gaps.
            ExecuteNonQuery(query);

            // then do fast bulk udpate
            using (var table = CreateDataTableForPBar())
            {
                // Bars for another symbol or duration are skipped; every element must be a PBar,
                // or the foreach cast throws InvalidCastException.
                foreach (PBar pBar in pBars.Where(x =>  x.SymbolId == (int)symbolId && x.Duration == duration))
                {
                    AddPBarRow(pBar, table);
                }
                using (var ds = new DataSet("BulkInsert"))
                {
                    ds.Tables.Add(table);
                    // UpdateTable receives the staged rows; the DataSet and table are disposed
                    // once the writes finish.
                    UpdateTable(table);
                }
            }
        }

        public void SQLBulkInsertEarnings(long symbolId, IEnumerable<EarningDataItem> earningsItems)
        {
            // Deletes every stored earnings row for the symbol from the earliest date onward, not
            // only the dates being inserted, then reinserts the whole batch.
            if (earningsItems.IsNone()) return;

            var minReportDate = earningsItems.MinOrDefault(i => i.ReportDate);
            // Items without a PeriodEndDate count as DateTime.MinValue here, so a single such item
            // pulls this minimum down to MinValue.
            var minPeriodDate = earningsItems.MinOrDefault(i => i.PeriodEndDate ?? DateTime.MinValue);

            var query = $@"DELETE FROM [EarningData] WHERE SymbolId = {symbolId}";
            // When minPeriodDate passes HasValue, the cutoff is by period end date; otherwise it
            // is by the earliest report date.
            if (minPeriodDate.HasValue())
                query += $@" AND PeriodEndDate >= {Entity.ConvertDateToKey(minPeriodDate)}";
            else
                query += $@" AND ReportDate >= {Entity.ConvertDateToKey(minReportDate)}";

            var deleted = ExecuteNonQuery(query);
            Log.Trace($"{deleted} earnings records deleted from local cache");
            using (DataTable table = CreateDataTableForEarningsData())
            {
                foreach (EarningDataItem earningsData in earningsItems.EmptyIfNull())
                {
                    var row = table.NewRow();
                    // Nullable fields are set only when present; skipped columns stay DBNull and
                    // are stored as NULL.
                    row["SymbolId"] = (int) symbolId;
                    row["ReportDate"] = Entity.ConvertDateToKey(earningsData.ReportDate);
                    if (earningsData.PeriodEndDate.HasValue)
                        row["PeriodEndDate"] = Entity.ConvertDateToKey(earningsData.PeriodEndDate.Value);
                    if (earningsData.EPS.HasValue)
                        row["EPS"] = earningsData.EPS.Value;
                    if (earningsData.Estimate.HasValue)
                        row["Estimate"] = earningsData.Estimate.Value;
                    if (earningsData.LastYearEPS.HasValue)
                        row["LastYearEPS"] = earningsData.LastYearEPS.Value;
                    if (earningsData.LateLastFlag.HasValue)
                        row["LateLastFlag"] = earningsData.LateLastFlag;
                    if (earningsData.AIEarningIndex.HasValue)
                        row["AIEarningIndex"] = earningsData.AIEarningIndex;
                    // These two are never left DBNull, because LoadEarningsData casts them
                    // straight to string.
                    row["SourceFlag"] = earningsData.SourceFlag ?? "";
                    row["TimeOfDayCode"] = earningsData.TimeOfDayCode ?? "";
                    table.Rows.Add(row);
                }
                using (var ds = new DataSet("BulkInsert"))
                {
                    ds.Tables.Add(table);
                    UpdateTable(table);
                    Log.Trace($"{table.Rows.Count} earnings records inserted into local cache");
                }
            }
        }

        /// <summary>
        /// Returns every PBar row that matches the optional filter, each converted by PBarFromRow;
        /// an empty filter is passed to the base indexer as is.
        /// </summary>
        public List<IBar> LoadPBars(string filterExpression = "")
        {
            var items = new List<IBar>();
            foreach (DataRow row in this["PBar", filterExpression].Rows)
            {
                var item = PBarFromRow(row);
                items.Add(item);
            }
            return items;
        }

        public List<int> GetSymbolIDSOfPBars()
        {
            //we app start using duration 7 only . 
            var q = "SELECT DISTINCT SymbolId from PBar WHERE Duration = {0}".FormatWith((int)BarDuration.Day);
            // Only daily bars are consulted, so a symbol stored only at other durations isn't
            // listed.
            var values = GetValuesAsTable(q);
            var symIds = new List<int>();
            foreach (DataRow row in values.Select())
            {
                symIds.Add(Convert.ToInt32(row[0]));
            }
            return symIds;
        }

        public long GetCountOfPBars()
        {
            try
            {
                // The count covers bars of every duration; on any error it is logged and 0 is
                // returned, the same as for an empty table.
                var q = "SELECT COUNT(*) FROM PBar".FormatWith((int)BarDuration.Day);
                var counts = GetSingleRowValues(q);
                return Convert.ToInt64(counts[0]);
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"{nameof(GetCountOfPBars)} Exception");
            }
            return 0;
        }

        public bool AnyPBars()
        {

            try
            {
                // Existence test: a non-null first row means the table holds data; errors are
                // logged and reported as no bars.
                var values = GetSingleRowValues($"SELECT * FROM PBar LIMIT 1");
                return values != null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error checking for any bar");
                return false;
            }
        }

        public (DateTime Low, DateTime High) GetEdgeBars(long symbolId, int duration)
        {
            // duration is the integer value of a BarDuration, placed straight into the query text.
            var q = $"SELECT MIN(StartTime), MAX(StartTime) FROM PBar WHERE SymbolId = {symbolId} AND Duration = {duration}";
            var values = GetSingleRowValues(q);
            if (values == null)
            {
                return (DateTime.MinValue, DateTime.MinValue);
            }
            // With no matching bars, MIN and MAX are NULL; OfType<long> drops them, the count is 0
            // and the MinValue pair is returned after a warning.
            var dates = values.OfType<long>().Select(key => Entity.ConvertKeyToDate(key));
            if (dates.Count() != 2)
            {
                Log.Warning("Error getting edgebar dates from cache");
                return (DateTime.MinValue, DateTime.MinValue);
            }
            return (dates.First(), dates.Skip(1).First());
        }

        public Dictionary<int, DateTime> GetLatestBarDateTime()
        {
            //we app start using duration 7 only . 
            var q = string.Format("SELECT SymbolId, MAX(StartTime) FROM PBar WHERE Duration = {0} GROUP BY SymbolId", (int)BarDuration.Day);
            // GROUP BY SymbolId gives one row per symbol, so Dictionary.Add sees no duplicate
            // keys; only daily bars are considered.
            var values = GetValuesAsTable(q);
            var latestDates = new Dictionary<int, DateTime>();
            foreach (DataRow row in values.Select())
            {
                // Both values are parsed from their string form, which accepts whichever integer
                // type the provider returns.
                latestDates.Add(int.Parse(row.ItemArray[0].ToString()), Entity.ConvertKeyToDate(long.Parse(row.ItemArray[1].ToString())));
            }
            return latestDates;
        }

        public List<NeuralDataItem> LoadNeuralData(string filterExpression = "")
        {
            var items = new List<NeuralDataItem>();
            foreach (DataRow row in this["NeuralData", filterExpression].Rows)
            {
                // SQLite integers arrive as long and are narrowed to int; Accuracy and Error
                // arrive as double and are narrowed to float, with DBNull mapped to null. SymbolId
                // and Duration are not copied into the item.
                var predictionid = (int)(long)row["PredictionId"];
                var item = new NeuralDataItem(
                        predictionid,
                        (row["Accuracy"] is DBNull) ? (float?)null : (float)(double)row["Accuracy"],
                        (row["Error"] is DBNull) ? (float?)null : (float)(double)row["Error"]
                        );
                items.Add(item);
            }
            return items;
        }

        public List<EarningDataItem> LoadEarningsData(string filterExpression = "")
        {
            var items = new List<EarningDataItem>();
            foreach (DataRow row in this["EarningData", filterExpression].Rows)
            {
                // Integer keys become dates again through ConvertKeyToDate; PeriodEndDate and the
                // numeric fields map NULL to null.
                var item = new EarningDataItem
                {
                    SymbolId = (int)(long)row["SymbolId"],
                    ReportDate = Entity.ConvertKeyToDate((long)row["ReportDate"]),
                    PeriodEndDate = (row["PeriodEndDate"] is DBNull) ? (DateTime?)null : Entity.ConvertKeyToDate((long)row["PeriodEndDate"]),
                    EPS = (row["EPS"] is DBNull) ? (float?)null : (float)(double)row["EPS"],
                    Estimate = (row["Estimate"] is DBNull) ? (float?)null : (float)(double)row["Estimate"],
                    LastYearEPS = (row["LastYearEPS"] is DBNull) ? (float?)null : (float)(double)row["LastYearEPS"],
                    LateLastFlag = (row["LateLastFlag"] is DBNull) ? (int?)null : (int)(long)row["LateLastFlag"],
                    AIEarningIndex = (row["AIEarningIndex"] is DBNull) ? (float?)null : (float)(double)row["AIEarningIndex"],
                    SourceFlag = (string)row["SourceFlag"],             // it is OK, corresponding columns in sql are set to '' defaulf not DBNull
                    TimeOfDayCode = (string)row["TimeOfDayCode"]        // it is OK, corresponding columns in sql are set to '' defaulf not DBNull
                };
                items.Add(item);
            }
            return items;
        }
        
        public MarketOptionDataItem LoadMarketOptionData(long symbolId)
        {
            var filter = $"SymbolId = {symbolId}";
            // Takes the first matching row, since SQLInsertOptionData keeps at most one per
            // symbol; no row yields null.
            var row = this["MarketOptionData", filter].Select().FirstOrDefault();
            if (row == null)
            {
                return null;
            }

            // ExpDate is cast without a DBNull check because its column is NOT NULL with a default
            // of 0.
            return new MarketOptionDataItem
            {
                IV = (row["IV"] is DBNull) ? (float?) null : (float) (double) row["IV"],
                IVRank = (row["IVRank"] is DBNull) ? (float?) null : (float) (double) row["IVRank"],
                IVPercentile = (row["IVPercentile"] is DBNull) ? (float?) null : (float) (double) row["IVPercentile"],
                ExpDate = Entity.ConvertKeyToDate((long) row["ExpDate"])
            };
        }
        /// <summary>
        /// Supplies SymbolId as the non-null column for PBar; any other table name goes to the base
        /// implementation.
        /// </summary>
        protected override string NonNullField(string tableName)
        {
            if (tableName == "PBar")
            {
                return "SymbolId";                          // this is valid unique field for PBar table
            }
            return base.NonNullField(tableName);            // this is ok, calling dbschemamanagerbase.NonNullField() which returns null
        }

        # region private helpers

        /// <summary>
        /// Column names mirror the PBar table created in the constructor; AddPBarRow fills every
        /// column, including Mark.
        /// </summary>
        private DataTable CreateDataTableForPBar()
        {
            return new DataTable("PBar")
            {
                Columns =
                {
                    { "SymbolId", typeof(Int64) },
                    { "Duration", typeof(Int16) },
                    { "StartTime", typeof(Int32) },
                    { "Open", typeof(double) },
                    { "High", typeof(double) },
                    { "Low", typeof(double) },
                    { "Close", typeof(double) },
                    { "Volume", typeof(double) },
                    { "OpenInterest", typeof(double) },
                    { "PHigh", typeof(double) },
                    { "PLow", typeof(double) },
                    { "PTypical", typeof(double) },
                    { "PStrength", typeof(double) },
                    { "PTypical2", typeof(double) },
                    { "PTypical3", typeof(double) },
                    { "PRelativeStrength", typeof(double) },
                    { "Mark", typeof(Int16) }
                }
            };
        }

        /// <summary>
        /// Mirrors the NeuralData table's columns.
        /// </summary>
        private DataTable CreateDataTableForNeuralData()
        {
            return new DataTable("NeuralData")
            {
                Columns =
                {
                    { "SymbolId", typeof(Int64) },
                    { "Duration", typeof(Int16) },
                    { "PredictionId", typeof(Int32) },
                    { "Accuracy", typeof(double) },
                    { "Error", typeof(double) }
                }
            };
        }

        private DataTable CreateDataTableForEarningsData()
        {
            var dt = new DataTable("EarningData")
            {
                Columns =
                {
                    { "SymbolId", typeof(Int64) },
                    { "ReportDate", typeof(Int64) }
                }
            };
            // These columns stay DBNull whenever SQLBulkInsertEarnings leaves them unset, which
            // matches the NULL-able earnings columns.
            dt.Columns.Add("PeriodEndDate", typeof(Int64)).AllowDBNull = true;
            dt.Columns.Add("EPS", typeof(double)).AllowDBNull = true;
            dt.Columns.Add("Estimate", typeof(double)).AllowDBNull = true;
            dt.Columns.Add("LastYearEPS", typeof(double)).AllowDBNull = true;
            dt.Columns.Add("LateLastFlag", typeof(Int64));
            dt.Columns.Add("AIEarningIndex", typeof(double)).AllowDBNull = true;
            dt.Columns.Add("SourceFlag", typeof(string));
            dt.Columns.Add("TimeOfDayCode", typeof(string));
            return dt;
        }
        
        /// <summary>
        /// Inverse of AddPBarRow: integers narrow from long to int, doubles to float, and the
        /// stored Duration becomes BarDuration through byte.
        /// </summary>
        private PBar PBarFromRow(DataRow row)
        {
            var pBar = new PBar();
            pBar.SymbolId = (int)(long)row["SymbolId"];
            pBar.Key = (int)(long)row["StartTime"];        // this works also, a bit nuanced
            pBar.Duration = (BarDuration)(int)(byte)(Int64)row["Duration"];
            pBar.Open = (float)(double)row["Open"];
            pBar.High = (float)(double)row["High"];
            pBar.Low = (float)(double)row["Low"];
            pBar.Close = (float)(double)row["Close"];
            pBar.Volume = (float)(double)row["Volume"];
            pBar.OpenInterest = (float)(double)row["OpenInterest"];

            if (!(row["PHigh"] is DBNull))              // these are nullable and sometimes will not be written
            {
                // Only PHigh is tested, so the seven derived values are read as a group.
                pBar.PHigh = (float)(double)row["PHigh"];
                pBar.PLow = (float)(double)row["PLow"];
                pBar.PTypical = (float)(double)row["PTypical"];
                pBar.PStrength = (float)(double)row["PStrength"];
                pBar.PTypical2 = (float)(double)row["PTypical2"];
                pBar.PTypical3 = (float)(double)row["PTypical3"];
                pBar.PRelativeStrength = (float)(double)row["PRelativeStrength"];
            }
            pBar.Mark = (PBar.RangeMark)(int)(byte)(int)row["Mark"];
            return pBar;
        }

        /// <summary>
        /// Copies one bar into a new row of table; derived values that box to null become DBNull,
        /// which PBarFromRow reads back as unset.
        /// </summary>
        private void AddPBarRow(PBar bar, DataTable table)
        {
            var removeRow = table.NewRow();
            removeRow["SymbolId"] = bar.SymbolId;
            removeRow["Duration"] = (int)bar.Duration;
            removeRow["StartTime"] = bar.Key;
            removeRow["Open"] = bar.Open;
            removeRow["High"] = bar.High;
            removeRow["Low"] = bar.Low;
            removeRow["Close"] = bar.Close;
            removeRow["Volume"] = bar.Volume;
            removeRow["OpenInterest"] = bar.OpenInterest;

            removeRow["PHigh"] = (object)bar.PHigh ?? DBNull.Value;
            removeRow["PLow"] = (object)bar.PLow ?? DBNull.Value;
            removeRow["PTypical"] = (object)bar.PTypical ?? DBNull.Value;
            removeRow["PStrength"] = (object)bar.PStrength ?? DBNull.Value;
            removeRow["PTypical2"] = (object)bar.PTypical2 ?? DBNull.Value;
            removeRow["PTypical3"] = (object)bar.PTypical3 ?? DBNull.Value;
            removeRow["PRelativeStrength"] = (object)bar.PRelativeStrength ?? DBNull.Value;
            removeRow["Mark"] = bar.Mark;
            table.Rows.Add(removeRow);
        }
        /// <summary>
        /// Packs each float into its 4-byte BitConverter form in machine byte order and encrypts
        /// the concatenation with Crypto.Encrypt; three floats give 12 bytes before encryption.
        /// </summary>
        public static byte[] NewValue(float[] values)
        {
            var bytes = new List<byte>();
            foreach (float f in values)
            {
                var buffer = BitConverter.GetBytes(f);
                bytes.AddRange(buffer);
            }
            return Crypto.Encrypt(bytes.ToArray());
        }

        /// <summary>
        /// The payload is a sequence of 4-byte floats after decryption, so a trailing partial group
        /// would overflow values.
        /// </summary>
        private float[] OldValue(byte[] blob) // this is how to deserialize the old blob
        {
            // Reads back the layout NewValue produces: after decryption, each run of 4 bytes
            // becomes one float, so 12 decrypted bytes give three values.
            byte[] bytes = Crypto.Decrypt(blob);
            var values = new float[bytes.Length / 4];
            int j = 0;

            for (int i = 0; i < bytes.Length; i += 4)
            {
                values[j++] = BitConverter.ToSingle(bytes, i);
            }
            return values;
        }

        #endregion
    }
}
