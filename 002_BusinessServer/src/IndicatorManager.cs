/*
 * Keeps an in-memory indicator cache in step with the database's definitions and with two XML
 * files: one for original indicators and one for indicator copies. Startup first moves both files
 * over from their old locations. It then either loads the files, merging in the copies, and syncs
 * database-owned fields into them, or rebuilds the originals from the database when the indicators
 * file is missing, unreadable or a refresh is forced. Each save goes through DoSaveIndicators,
 * which writes the originals and copies separately and then rebuilds the key-to-item lookup map.
 * Until Startup, ReloadIndicatorFromFactoryDefault or a save has run, that map is empty.
 */
using DataModel;
using Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utility;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer
{
    /// <summary>
    /// The single instance is created by ThreadsafeSingleton through the private constructor; the
    /// methods that change the cache take the syncRoot lock.
    /// </summary>
    public sealed class IndicatorManager : ThreadsafeSingleton<IndicatorManager>
    {
        /// <summary>
        /// Starts with an empty cache and an XML serializer, so reads before Startup see no
        /// indicators; both file paths are fixed here for the instance's lifetime.
        /// </summary>
        private IndicatorManager()
        {
            cache = new IndicatorCache();
            serializationStrategy = new XmlSerializationStrategy<IndicatorCache> { FileExtension = ".xml" };
            indicatorsFilePath = PathManager.Instance.IndicatorsFilePath;
            copiesFilePath = PathManager.Instance.IndicatorCopiesFilePath;
        }

        /// <summary>
        /// Load failures are reported through the exceptions list instead of being thrown, and the
        /// cache is recovered by rebuilding it from the database; forceDataRefresh set to true
        /// skips reading the files entirely.
        /// </summary>
        public void Startup(INonVolatileSchemaManager schemaManager, List<Exception> exceptions, bool forceDataRefresh)
        {
            lock (syncRoot)
            {
                // To avoid loss of copies after v8.4 release for clients who have done location change
                HandleXmlFilesLocationChange();

                // With no indicators file there is nothing to load, so the cache is rebuilt from
                // the database instead.
                if (!File.Exists(indicatorsFilePath))
                {
                    forceDataRefresh = true;
                }

                // Checked before loading; copies are merged only after the main file has loaded
                // into a non-null cache.
                bool copiesExist = File.Exists(copiesFilePath);

                if (!forceDataRefresh)
                {
                    try
                    {
                        LoadIndicators();

                        // A null result from the deserializer is treated the same as a missing
                        // file.
                        if (cache == null)
                        {
                            forceDataRefresh = true;
                        }
                        else if (copiesExist)
                        {
                            AugmentWithIndicatorCopies();
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while loading or merging copies falls back to a rebuild; if
                        // the cache object still exists at that point, RestoreFactoryDefaults
                        // keeps its copies, otherwise it starts a new cache.
                        forceDataRefresh = true;

                        Log.Error(e, "Error loading indicators from [" + indicatorsFilePath + "]");
                        exceptions.Add(new Exception("Indicators have been reset due to an error.", e));
                    }
                }

                // A rebuild replaces the originals with the database list but keeps the copies,
                // and always saves; otherwise ResetSystemProperties overwrites only the
                // database-owned fields and saves only if something changed.
                if (forceDataRefresh)
                {
                    RestoreFactoryDefaults(schemaManager);
                }
                else
                {
                    ResetSystemProperties(schemaManager);
                }

                // Runs on both paths. The map has to be rebuilt here as well, because a save may
                // not have happened (no changes) and CreateAllDefaultLinesAndColumns and
                // SpecialCases can still change the cache after any earlier save.
                cache.CreateAllDefaultLinesAndColumns();
                cache.SpecialCases();
                UpdateMap();
            }
        }

        /// <summary>
        /// For each file: if both the old and the new file exist, the old one is deleted; if only
        /// the old one exists, it is copied. For example, the first run copies the file and leaves
        /// the old one in place, and the next run finds both and deletes the old one. Errors are
        /// only logged, so Startup continues with whatever files are present.
        /// </summary>
        private void HandleXmlFilesLocationChange()
        {
            try
            {
                var oldIndicatorsPath = PathManager.Instance.OldIndicatorsFilePath;
                var oldCopiesPath = PathManager.Instance.OldIndicatorCopiesFilePath;

                CopyFileIfNeeded(oldIndicatorsPath, indicatorsFilePath);
                CopyFileIfNeeded(oldCopiesPath, copiesFilePath);
                
                void CopyFileIfNeeded(string sourcePath, string destPath)
                {
                    if (File.Exists(sourcePath) && File.Exists(destPath))
                    {
                        File.Delete(sourcePath);
                        Log.Info($"Deleted file {sourcePath} to {destPath}");
                    }

                    if (File.Exists(sourcePath) && !File.Exists(destPath))
                    {
                        File.Copy(sourcePath, destPath);
                        Log.Info($"Copied file {sourcePath} to {destPath}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed changing indicator xml files location");
            }
        }

        /// <summary>
        /// Loads the database indicator list, swaps it in as the originals while keeping any
        /// existing copies, and always writes both files.
        /// </summary>
        private void RestoreFactoryDefaults<T>(T manager) where T : INonVolatileSchemaManager
        {
            lock (syncRoot)
            {
                List<Indicator> dbIndicators = manager.LoadAndFillIndicators("");

                IndicatorCache copiesCache = null;

                if (cache == null)
                {
                    cache = new IndicatorCache();
                }
                else
                {
                    // The copies are taken out before SetIndicators and added back afterwards, so
                    // they are attached to the new original list.
                    copiesCache = cache.IndicatorCopies();
                }

                cache.SetIndicators(dbIndicators);

                if (copiesCache != null)
                {
                    cache.AddCopiesCache(copiesCache);
                }

                DoSaveIndicators();
            }
        }

        /// <summary>
        /// Syncs the loaded cache with the database in three passes. It drops cached entries whose
        /// Id is no longer in the database. It drops an original whose abbreviation has changed, so
        /// the database object is added in its place. It then adds or updates each database
        /// indicator by abbreviation. The files are rewritten only if some pass changed something.
        /// </summary>
        private void ResetSystemProperties<T>(T manager) where T : INonVolatileSchemaManager
        {
            lock (syncRoot)
            {
                List<Indicator> dbIndicators = manager.LoadAndFillIndicators("");

                List<Indicator> cachedIndicators = cache.GetIndicators();

                bool changed = false;

                // Remove cached indicators if they are not in db
                Indicator[] remove = cachedIndicators.Where(cached => dbIndicators.IsNone(db => db.Id == cached.Id)).ToArray();

                // The removal set matches on Id alone, so copies of a deleted indicator are
                // removed along with the original. For example, cached Ids {1, 2, 5} against
                // database Ids {1, 2} removes every cached entry with Id 5, whatever its CopyId.
                foreach (Indicator r in remove)
                {
                    changed = true;
                    cachedIndicators.Remove(r);
                }

                // check each indicator from db and reset system properties for cache if they are not the same
                foreach (Indicator dbIndicator in dbIndicators)
                {
                    // Only the original, with a null CopyId, is matched here; copies are handled
                    // by abbreviation further down.
                    Indicator cachedIndicator = cachedIndicators.FirstOrDefault(ci => ci.Id == dbIndicator.Id && ci.CopyId == null);

                    // Example: cached original Id 7 "ABC" and database Id 7 "ABD". The original is
                    // removed, the next check finds no original "ABD", and the database object
                    // itself is added to the list.
                    if (cachedIndicator != null && cachedIndicator.Abbreviation != dbIndicator.Abbreviation)
                    {
                        changed = true;
                        cachedIndicators.Remove(cachedIndicator);
                        cachedIndicator = null;
                    }
                    
                    // When no original has the database abbreviation, the database instance itself
                    // goes into the cache, so it needs no property reset.
                    if (cachedIndicators.FirstOrDefault(ci => ci.Abbreviation == dbIndicator.Abbreviation && ci.CopyId == null) == null)
                    {
                        changed = true;
                        cachedIndicators.Add(dbIndicator);
                    }
                    else
                    {
                        // Matches on abbreviation with any CopyId, so the original and all of its
                        // copies receive the database's system properties in one pass.
                        foreach (Indicator copyIndicator in cachedIndicators.Where(ci => ci.Abbreviation == dbIndicator.Abbreviation))
                        {
                            if (ResetSystemPropertiesForIndicator(dbIndicator, copyIndicator, dbIndicators))
                            {
                                changed = true;
                            }
                        }
                    }
                }

                if (changed)
                {
                    DoSaveIndicators();
                }
            }
        }

        /// <summary>
        /// Returns true if anything on the cached indicator was overwritten. If any compared scalar
        /// field differs, all of them are copied together. A differing formula alone does not
        /// trigger the copy when ValidFormulaChange accepts the database formula, but it is still
        /// overwritten if some other field differs.
        /// </summary>
        private bool ResetSystemPropertiesForIndicator(Indicator dbIndicator, Indicator cachedIndicator, IEnumerable<Indicator> dbIndicators)
        {
            bool changed = false;

            if (cachedIndicator.Name != dbIndicator.Name ||
                cachedIndicator.Description != dbIndicator.Description ||
                cachedIndicator.SystemLookbackPeriods != dbIndicator.SystemLookbackPeriods ||
                 (cachedIndicator.Formula != dbIndicator.Formula && !ValidFormulaChange(dbIndicator)) ||
                cachedIndicator.Flags != dbIndicator.Flags ||
                cachedIndicator.GroupOrdinal != dbIndicator.GroupOrdinal ||
                cachedIndicator.MinScaleLimit != dbIndicator.MinScaleLimit ||
                cachedIndicator.MaxScaleLimit != dbIndicator.MaxScaleLimit ||
                cachedIndicator.LicenseCode != dbIndicator.LicenseCode ||
                cachedIndicator.GroupType != dbIndicator.GroupType ||
                (cachedIndicator.HasGauge() && (cachedIndicator.Region != dbIndicator.Region || cachedIndicator.Axis != dbIndicator.Axis)) ||
                (cachedIndicator.Region == Region.None && dbIndicator.Region != Region.None))
            {
                cachedIndicator.Name = dbIndicator.Name;
                cachedIndicator.Description = dbIndicator.Description;
                cachedIndicator.SystemLookbackPeriods = dbIndicator.SystemLookbackPeriods;
                cachedIndicator.Formula = dbIndicator.Formula;
                cachedIndicator.Flags = dbIndicator.Flags;
                cachedIndicator.GroupOrdinal = dbIndicator.GroupOrdinal;
                cachedIndicator.MinScaleLimit = dbIndicator.MinScaleLimit;
                cachedIndicator.MaxScaleLimit = dbIndicator.MaxScaleLimit;
                cachedIndicator.LicenseCode = dbIndicator.LicenseCode;
                cachedIndicator.GroupType = dbIndicator.GroupType;

                // Region and Axis are taken from the database only for indicators with a gauge;
                // the others keep their own values unless their Region is None.
                if (cachedIndicator.HasGauge())
                {
                    cachedIndicator.Region = dbIndicator.Region;
                    cachedIndicator.Axis = dbIndicator.Axis;
                }

                // Order here is important, it has to be after HasGauge
                if (cachedIndicator.Region == Region.None)
                {
                    cachedIndicator.Region = dbIndicator.Region;
                }

                changed = true;
            }

            // Items are synced next: Id 137 takes the special path below, and every other Id goes
            // through ResetIndicatorItemsSystemProperties, which matches items by Id.
            var dbIndicatorItems = dbIndicator.GetIndicatorItems();
            var cachedIndicatorItems = cachedIndicator.GetIndicatorItems();

            // Handle completely reference lines (service comes before client) in TCross, quickFix
            if (dbIndicator.Id == 137)
            {
                // For Id 137, the cached item list is replaced with the database items unless it
                // holds exactly three items with allowed abbreviations. The remaining items are
                // then refreshed through their own IndicatorId rather than by item Id.
                if (InvalidTripleCrossIndicatorItems(cachedIndicatorItems))
                {
                    cachedIndicatorItems.Clear();
                    cachedIndicatorItems.AddRange(dbIndicatorItems);
                    changed = true;
                }

                if (ResetTripleCrossIndicatorItemsSystemProperties(cachedIndicator, dbIndicators, cachedIndicatorItems))
                {
                    changed = true;
                }
            }
            else if (ResetIndicatorItemsSystemProperties(cachedIndicator, dbIndicatorItems, cachedIndicatorItems))
            {
                changed = true;
            }

            // Parameters follow the same pattern as items, matched by Id: remove the ones missing
            // from the database, add new ones, and overwrite Name, ParameterMax and ParameterMin
            // when any of them differs. All other parameter fields are left as they are.
            var cachedIndicatorParameters = cachedIndicator.GetIndicatorParameters();

            List<IndicatorParameter> dbIndicatorParameters = dbIndicator.GetIndicatorParameters();

            // Remove cached indicator parameters if they are not in db
            IndicatorParameter[] remove = cachedIndicatorParameters.Where(cip => dbIndicatorParameters.IsNone(dip => dip.Id == cip.Id)).ToArray();

            foreach (IndicatorParameter r in remove)
            {
                cachedIndicatorParameters.Remove(r);
                changed = true;
            }

            // find added indicator parameters
            foreach (IndicatorParameter dbIndicatorParameter in dbIndicatorParameters)
            {
                // A missing parameter is added as a new IndicatorParameter built from the database
                // one, rather than as the database instance itself.
                IndicatorParameter cachedIndicatorParameter = cachedIndicatorParameters.FirstOrDefault(cip => cip.Id == dbIndicatorParameter.Id);

                if (cachedIndicatorParameter == null)
                {
                    cachedIndicatorParameters.Add(new IndicatorParameter(dbIndicatorParameter));
                    changed = true;
                }
                else if (cachedIndicatorParameter.Name != dbIndicatorParameter.Name || cachedIndicatorParameter.ParameterMax != dbIndicatorParameter.ParameterMax ||
                         cachedIndicatorParameter.ParameterMin != dbIndicatorParameter.ParameterMin)
                {
                    changed = true;

                    cachedIndicatorParameter.Name = dbIndicatorParameter.Name;
                    cachedIndicatorParameter.ParameterMax = dbIndicatorParameter.ParameterMax;
                    cachedIndicatorParameter.ParameterMin = dbIndicatorParameter.ParameterMin;
                }
            }

            return changed;
        }

        /// <summary>
        /// Returns false only when there are exactly three items and every abbreviation is In the
        /// allowed list. Two items, four items, or any abbreviation outside the list all count as
        /// invalid and trigger a full replacement.
        /// </summary>
        private bool InvalidTripleCrossIndicatorItems(List<IndicatorItem> indicatorItems)
        {
            string[] allowed =
            {
                "TCrossShort",
                "TCrossMedium",
                "TCrossLong",
                "AMAShort",
                "AMAMedium",
                "AMALong",
                "PMAShort",
                "PMAMedium",
                "PMALong",
                CalculateIndicator.TripleCrossPlaceHolderAbbreviation
            };

            return !(indicatorItems.Count == 3 && indicatorItems.All(x => x.Abbreviation.In(allowed)));
        }

        /// <summary>
        /// Returns true on any change. Items missing from the database are removed and new ones are
        /// added through AddIndicatorItem. If any of the seven compared fields differs, all seven
        /// are overwritten together.
        /// </summary>
        private static bool ResetIndicatorItemsSystemProperties(Indicator cachedIndicator, List<IndicatorItem> dbIndicatorItems, List<IndicatorItem> cachedIndicatorItems)
        {
            bool changed = false;

            // ToArray takes a snapshot first, because removing from a List while a lazy Where is
            // still enumerating it would throw InvalidOperationException.
            IndicatorItem[] remove = cachedIndicatorItems.Where(cached => dbIndicatorItems.IsNone(db => db.Id == cached.Id)).ToArray();

            foreach (IndicatorItem r in remove)
            {
                changed = true;
                cachedIndicatorItems.Remove(r);
            }

            foreach (IndicatorItem dbIndicatorItem in dbIndicatorItems)
            {
                IndicatorItem cachedIndicatorItem = cachedIndicatorItems.FirstOrDefault(cii => cii.Id == dbIndicatorItem.Id);

                if (cachedIndicatorItem == null)
                {
                    changed = true;
                    cachedIndicator.AddIndicatorItem(dbIndicatorItem);
                }
                else if (cachedIndicatorItem.Abbreviation != dbIndicatorItem.Abbreviation || cachedIndicatorItem.Name != dbIndicatorItem.Name ||
                         cachedIndicatorItem.Format != dbIndicatorItem.Format || cachedIndicatorItem.Flags != dbIndicatorItem.Flags || cachedIndicatorItem.EditAsType != dbIndicatorItem.EditAsType ||
                         cachedIndicatorItem.SeriesIndex != dbIndicatorItem.SeriesIndex || cachedIndicatorItem.Ordinal != dbIndicatorItem.Ordinal)
                {
                    cachedIndicatorItem.Abbreviation = dbIndicatorItem.Abbreviation;
                    cachedIndicatorItem.Name = dbIndicatorItem.Name;
                    cachedIndicatorItem.Format = dbIndicatorItem.Format;
                    cachedIndicatorItem.Flags = dbIndicatorItem.Flags;
                    cachedIndicatorItem.EditAsType = dbIndicatorItem.EditAsType;
                    cachedIndicatorItem.SeriesIndex = dbIndicatorItem.SeriesIndex;
                    cachedIndicatorItem.Ordinal = dbIndicatorItem.Ordinal;

                    changed = true;
                }
            }

            return changed;
        }

        // Required due to weird cross abbreviations in db
        private static bool ResetTripleCrossIndicatorItemsSystemProperties(Indicator cachedIndicator, IEnumerable<Indicator> dbIndicators, List<IndicatorItem> cachedIndicatorItems)
        {
            // Each cached item is looked up by its own IndicatorId in the database list and then
            // by abbreviation. Items with no match are left untouched, and only Name, Format,
            // Flags and EditAsType are synced; Abbreviation, SeriesIndex and Ordinal are never
            // changed here.
            bool changed = false;

            foreach (IndicatorItem cachedIndicatorItem in cachedIndicatorItems)
            {
                Indicator dbIndicator = dbIndicators.FirstOrDefault(dbi => dbi.Id == cachedIndicatorItem.IndicatorId);
                IndicatorItem dbIndicatorItem = dbIndicator?.GetIndicatorItems()?.FirstOrDefault(ii => ii.Abbreviation == cachedIndicatorItem.Abbreviation);

                if (dbIndicatorItem != null)
                {
                    if (cachedIndicatorItem.Name != dbIndicatorItem.Name || cachedIndicatorItem.Format != dbIndicatorItem.Format ||
                        cachedIndicatorItem.Flags != dbIndicatorItem.Flags || cachedIndicatorItem.EditAsType != dbIndicatorItem.EditAsType)
                    {
                        cachedIndicatorItem.Name = dbIndicatorItem.Name;
                        cachedIndicatorItem.Format = dbIndicatorItem.Format;
                        cachedIndicatorItem.Flags = dbIndicatorItem.Flags;
                        cachedIndicatorItem.EditAsType = dbIndicatorItem.EditAsType;

                        changed = true;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// A true result lets a cached formula that differs from the database formula stand when
        /// nothing else differs. Ids 137 and 10246 pass only if their formula has the expected
        /// shape. Any indicator for which IsAICore is true always passes, and all others fail.
        /// </summary>
        private static bool ValidFormulaChange(Indicator indicator)
        {
            string[] allowed =
            {
                "TCrossShort",
                "TCrossMedium",
                "TCrossLong",
                "AMAShort",
                "AMAMedium",
                "AMALong",
                "PMAShort",
                "PMAMedium",
                "PMALong",
                CalculateIndicator.TripleCrossPlaceHolderAbbreviation
            };

            if (indicator.Id == 137)
            {
                // Splitting on commas and parentheses with empty entries removed turns
                // "X(TCrossShort,1,AMAMedium,2,PMALong,3)" into seven tokens. Tokens 1, 3 and 5
                // are then checked against the allowed list.
                string[] ss = indicator.Formula.Split(new[] { ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

                return ss.Length == 7 && ss[1].In(allowed) && ss[3].In(allowed) && ss[5].In(allowed);
            }

            if (indicator.Id == 10246)
            {
                string[] ss = indicator.Formula.Split(new[] { ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

                // Same shape check with two slots: five tokens, with tokens 1 and 3 checked.
                return ss.Length == 5 && ss[1].In(allowed) && ss[3].In(allowed);
            }

            if (indicator.IsAICore())
            {
                return true;
            }

            return false;
        }

        private void LoadIndicators()
        {
            lock (syncRoot)
            {
                // Replaces the constructor's empty cache; a null result is kept as is and caught
                // by Startup's null check.
                cache = serializationStrategy.Deserialize(indicatorsFilePath);

                // No exceptions at this point, are worse may happen if passed in filename is invalid
                cache?.RemoveDuplicates();
            }
        }

        private void AugmentWithIndicatorCopies()
        {
            lock (syncRoot)
            {
                // A null result is taken as a damaged copies file. It is renamed to its own name
                // plus "_corrupted_", today's date as yyyyMMdd and ".xml", so the next save writes
                // a fresh copies file. If the move fails, for example because a file with that
                // name already exists, the error is only logged.
                IndicatorCache copies = serializationStrategy.Deserialize(copiesFilePath);

                if (copies == null)
                {
                    var date = DateTime.Today.ToString("yyyyMMdd");

                    var dir = Path.GetDirectoryName(copiesFilePath);

                    string newFileName = Path.GetFileNameWithoutExtension(copiesFilePath) + "_corrupted_" + date + ".xml";

                    var newFilePath = Path.Combine(dir, newFileName);

                    Log.Info("Indicator copies are possibly corrupted, attempting to save to {0}", newFilePath);

                    try
                    {
                        File.Move(copiesFilePath, newFilePath);

                        Log.Trace("Corrupted file is saved");
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Error moving from {0} to {1}", copiesFilePath, newFilePath);
                    }
                }

                if (copies != null)
                {
                    cache.AddCopiesCache(copies);
                }
            }
        }

        /// <summary>
        /// Public entry point that takes the lock; each call to DoSaveIndicators in this class is
        /// made while the lock is held.
        /// </summary>
        public void SaveIndicators()
        {
            lock (syncRoot)
            {
                DoSaveIndicators();
            }
        }

        /// <summary>
        /// Returns a new filtered list, so callers can change it without affecting the cache's own
        /// list.
        /// </summary>
        public List<Indicator> GetIndicatorsByGroupType(IndicatorGroupType groupType)
        {
            return cache.GetIndicators().Where(a => a.GroupType == groupType).ToList();
        }

        /// <summary>
        /// Lines come out in the order indicator, then item. An item is matched to the first cached
        /// line whose ItemKey equals its FullAbbreviation, and items with no matching line are
        /// skipped. With no cached lines at all, the result is an empty list.
        /// </summary>
        public List<Line> GetLinesByIndicatorGroupType(IndicatorGroupType groupType)
        {
            List<Line> lines = new List<Line>();
            var cachedLines = cache.GetLines();
            if (cachedLines.Count > 0)
            {
                foreach (var indicator in GetIndicatorsByGroupType(groupType))
                {
                    foreach (var indicatorItem in indicator.GetIndicatorItems())
                    {
                        var line = cachedLines.FirstOrDefault(c => c.ItemKey == IndicatorAbbreviationsHelper.FullAbbreviation(indicator, indicatorItem));
                        if (line != null)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            return lines;
        }

        /// <summary>
        /// Same matching as GetLinesByIndicatorGroupType, applied to the cached columns.
        /// </summary>
        public List<Column> GetColumnsByIndicatorGroupType(IndicatorGroupType groupType)
        {
            List<Column> columns = new List<Column>();
            var cachedColumns = cache.GetColumns();
            if (cachedColumns.Count > 0)
            {
                foreach (var indicator in GetIndicatorsByGroupType(groupType))
                {
                    foreach (var indicatorItem in indicator.GetIndicatorItems())
                    {
                        var itemKey = IndicatorAbbreviationsHelper.FullAbbreviation(indicator, indicatorItem);
                        var column = cachedColumns.Where(c => c.ItemKey == itemKey).FirstOrDefault();
                        if (column != null)
                        {
                            columns.Add(column);
                        }
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Null lines or columns leave the existing ones unchanged. With flush false the change
        /// stays in memory only, and the lookup map is not rebuilt, so GetIndicatorByKey cannot see
        /// new items until a later save.
        /// </summary>
        public void UpdateIndicator(Indicator indicator, List<Line> lines, List<Column> columns, bool flush)
        {
            lock (syncRoot)
            {
                cache.AddOrUpdateIndicator(indicator);

                if (lines != null)
                {
                    cache.AddOrUpdateLines(lines);
                }

                if (columns != null)
                {
                    cache.AddOrUpdateColumns(columns);
                }

                if (flush)
                {
                    DoSaveIndicators();
                }
            }
        }

        /// <summary>
        /// Passing null as the replacement removes the indicator. The save always runs, which also
        /// rebuilds the lookup map.
        /// </summary>
        public void RemoveIndicator(Indicator indicator)
        {
            lock (syncRoot)
            {
                cache.ReplaceIndicator(indicator, null);

                DoSaveIndicators();
            }
        }

        public Indicator LoadFactoryDefaultIndicator(Indicator indicator)
        {
            lock (syncRoot)
            {
                // FILL INDICATOR
                string whereClause = $"Id = {indicator.ID}";
                // Queries by Id. SingleOrDefault returns null when there is no row and throws when
                // more than one row matches.
                return DataMgr.Instance.NonVolatileData.LoadAndFillIndicators(whereClause).SingleOrDefault();
            }
        }

        public Indicator ReloadIndicatorFromFactoryDefault(Indicator indicator)
        {
            lock (syncRoot)
            {
                Indicator factoryDefault = LoadFactoryDefaultIndicator(indicator);
                if (factoryDefault != null)
                {
                    // The CopyId is carried over so the factory version replaces the same copy,
                    // and the lookup below by Id and CopyId finds it. Nothing is written to disk
                    // here.
                    factoryDefault.CopyId = indicator.CopyId;
                    cache.ReplaceIndicator(indicator, factoryDefault);
                    foreach (var indicatorItem in indicator.GetIndicatorItems())
                    {
                        cache.CreateDefaultLinesAndColumns(indicator, indicatorItem);
                    }
                    UpdateMap();
                    return cache.GetIndicatorByID(indicator.Id, indicator.CopyId);
                }
                return null;
            }
        }

        public IFileSerializationStrategy<IndicatorCache> SerializationStrategy
        {
            get
            {
                lock (syncRoot)
                {
                    return serializationStrategy;
                }
            }

            set
            {
                lock (syncRoot)
                {
                    // Null values and values equal to the current strategy are ignored.
                    if (value != null && !value.Equals(serializationStrategy))
                    {
                        serializationStrategy = value;
                    }
                }
            }
        }

        public bool HasIndicators
        {
            get
            {
                lock (syncRoot)
                {
                    return cache.GetIndicators().Count > 0;
                }
            }
        }

        public bool HasLines
        {
            get
            {
                lock (syncRoot)
                {
                    return cache.GetLines().Count > 0;
                }
            }
        }

        public bool HasColumns
        {
            get
            {
                lock (syncRoot)
                {
                    return cache.GetColumns().Count > 0;
                }
            }


        }

        /// <summary>
        /// The location text records which step was running, so the log points at the failed stage
        /// before the exception is rethrown to the caller. The originals file is always written;
        /// the copies file is written only when the cache holds copies, and otherwise any existing
        /// copies file is left as it is. The map is rebuilt only after the writes succeed.
        /// </summary>
        private void DoSaveIndicators()
        {
            var location = "";

            try
            {
                location = "Get Original Indicators";

                IndicatorCache originalCache = cache.OriginalIndicators();

                Log.Trace("Saving original indicators");

                location = "Serialize Original Indicators";
                FileUtils.CheckFileAttributes(indicatorsFilePath);
                serializationStrategy.Serialize(originalCache, indicatorsFilePath);

                location = "Get Indicator Copies";

                IndicatorCache copiesCache = cache.IndicatorCopies();

                // Ok to be null if no indicator copies present
                if (copiesCache != null)
                {
                    Log.Trace("Saving indicator copies");

                    location = "Serialize Indicator Copies";
                    FileUtils.CheckFileAttributes(copiesFilePath);
                    serializationStrategy.Serialize(copiesCache, copiesFilePath);
                }

                UpdateMap();
            }
            catch (Exception e)
            {
                Log.Error(e, "DoSaveIndicators step " + location);

                throw;
            }
        }

        public Indicator GetIndicator(IndicatorGroupType indicatorGroupType, string abbrv, string copyId)
        {
            // Returns the first match; a null copyId selects the original rather than a copy.
            return cache.GetIndicators().FirstOrDefault(ind => ind.GroupType == indicatorGroupType && ind.Abbreviation.IsSame(abbrv) && ind.CopyId == copyId);
        }

        public Indicator GetIndicator(string abbrv, string copyId = null)
        {
            return cache.GetIndicators().FirstOrDefault(x => x.Abbreviation.IsSame(abbrv) && x.CopyId == copyId);
        }

        /// <summary>
        /// Returns null for a key that is not in the map; the map reflects the cache as of the last
        /// UpdateMap.
        /// </summary>
        public (Indicator ind, IndicatorItem item)? GetIndicatorByKey(string itemKey)
        {
            (Indicator ind, IndicatorItem item)? data = null;
            lock (syncRoot)
            {
                if (_indicatorsMap.ContainsKey(itemKey))
                {
                    data = _indicatorsMap[itemKey];
                }
            }
            return data;
        }

        private void UpdateMap()
        {
            // Each key comes from FullKey(indicator, item abbreviation). The first indicator and
            // item for a key wins; later duplicates are only logged and are left out of the map.
            var mapList = cache.GetIndicators().SelectMany(ind => ind.GetIndicatorItems().Select(item => new { Ind = ind, Item = item }));
            _indicatorsMap.Clear();
            foreach (var map in mapList)
            {
                var key = IndicatorAbbreviationsHelper.FullKey(map.Ind, map.Item.Abbreviation);
                if (_indicatorsMap.ContainsKey(key))
                {
                    Log.Warning("There are duplicate indicators in cache " + key);
                }
                else
                {
                    _indicatorsMap.Add(key, (map.Ind, map.Item));
                }
            }
        }

        public IEnumerable<Indicator> GetIndicators()
        {
            return cache.GetIndicators();
        }

        public List<Line> GetLines()
        {
            return cache.GetLines();
        }

        public List<Column> GetColumns()
        {
            return cache.GetColumns();
        }

        public Line GetLine(string itemKey)
        {
            return cache.GetLine(itemKey);
        }

        public Column GetColumn(string itemKey)
        {
            return cache.GetColumn(itemKey);
        }

        /// <summary>
        /// Static, so it is one dictionary for the whole process; only UpdateMap fills it, always
        /// after clearing it.
        /// </summary>
        private static readonly Dictionary<string, (Indicator, IndicatorItem)> _indicatorsMap = new Dictionary<string, (Indicator, IndicatorItem)>();

        /// <summary>
        /// Can become null after LoadIndicators; Startup then rebuilds it through
        /// RestoreFactoryDefaults.
        /// </summary>
        private IndicatorCache cache;

        private IFileSerializationStrategy<IndicatorCache> serializationStrategy;

        private readonly string indicatorsFilePath;

        private readonly string copiesFilePath;
    }
}
