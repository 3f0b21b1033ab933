/*
 * Stores rollover rules per tree node, keyed by node type byte and id, and persists them as a list
 * of records in RolloverSettings.xml under the user documents directory. Read loads the file once
 * and caches the instance in a static field. Set changes that cached object in memory, and Write
 * saves it and clears the cache so the next Read reloads from disk. Each rule kind maps to a
 * ParameterType code and a numeric text parameter, and GetExpirationDateFor turns the rule for a
 * market into a rollover date.
 */
namespace DataModel
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using Utility.Logging;
    using Shared;

    public sealed class RolloverSettings
    {
        /// <summary>
        /// Every Read returns this until ResetCache or Write clears it, so all callers share one
        /// instance and see each other's unsaved Set calls.
        /// </summary>
        private static RolloverSettings _rolloverSettingsCache;
        /// <summary>
        /// Tuple keys compare by value, so a new tuple with the same type and id finds the entry.
        /// </summary>
        private readonly Dictionary<Tuple<byte, long>, RolloverParamsDataRecord> _records;

        private RolloverSettings()
        {
            _records = new Dictionary<Tuple<byte, long>, RolloverParamsDataRecord>();
        }
        /// <summary>
        /// Returns the rollover params for the given tree node
        /// </summary>
        public IRolloverParam Get(byte type, long id)
        {
            var key = new Tuple<byte, long>(type, id);
            if (_records.ContainsKey(key))
            {
                // A fresh parameter object is built on each call, so changing it has no effect
                // until it is passed back to Set.
                return CreateParam(_records[key]);
            }

            return null;
        }

        /// <summary>
        /// Stores the rollover parameters for the given tree node. 
        /// Overrides existing value it a value for this node was already stored.
        /// Pass Null to parameters to remove a parameter for this node
        /// </summary>
        public void Set(byte type, long id, IRolloverParam parameters)
        {
            var key = new Tuple<byte, long>(type, id);

            // Built before the lookup, so an unknown parameter type throws before the dictionary
            // is touched.
            var record = CreateRecord(type, id, parameters);
            if (_records.ContainsKey(key))
            {
                // A null parameter removes the node's entry; when there is no entry, it does
                // nothing.
                if (record == null)
                {
                    _records.Remove(key);
                }
                else
                {
                    _records[key] = record;
                }
            }
            else
            {
                if (record != null)
                {
                    _records.Add(key, record);
                }
            }
        }

        public static void ResetCache()
        {
            _rolloverSettingsCache = null;
        }

        /// <summary>
        /// Reads from the persisted data
        /// </summary>
        public static RolloverSettings Read()
        {
            if (_rolloverSettingsCache != null)
            {
                return _rolloverSettingsCache;
            }

            Log.Diagnostics("Reading Rollover settings");

            var file = GetFileLocation();
            Log.Diagnostics("File path: {0}", file);

            var result = new RolloverSettings();
            // A missing file yields empty settings, which are cached just like loaded ones.
            if (File.Exists(file))
            {
                result = ReadFile(file);
            }
            else
            {
                Log.Trace("File " + file + " does not exist");
            }

            return _rolloverSettingsCache = result;
        }

        private static RolloverSettings ReadFile(string fileName)
        {
            var result = new RolloverSettings();

            try
            {
                using (var sw = new StringReader(File.ReadAllText(fileName)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<RolloverParamsDataRecord>));
                    var deserialized = (List<RolloverParamsDataRecord>)serializer.Deserialize(sw);
                    foreach (var rec in deserialized)
                    {
                        var key = new Tuple<byte, long>(rec.NodeType, rec.Id);
                        // A duplicate type and id in the file makes Add throw; the catch below
                        // then keeps the records added before it.
                        result._records.Add(key, rec);
                    }
                }
            }
            catch (Exception e)
            {
                // Any read or parse error is logged, not thrown, leaving the settings empty or
                // partly filled.
                Log.Warning(e, "Error loading rollover settings from {0}", fileName);
            }

            return result;
        }

        public static void Write(RolloverSettings rollover)
        {
            try
            {
                var records = rollover._records.Values.ToList();
                using (StringWriter sw = new StringWriter())
                {
                    var serializer = new XmlSerializer(typeof(List<RolloverParamsDataRecord>));
                    serializer.Serialize(sw, records);
                    XDocument xDocument = XDocument.Parse(sw.ToString());
                    // The records are serialized to a string first so the root element can get a
                    // Version attribute before the file is written.
                    xDocument.Root.Add(new XAttribute("Version", VersionInfo.FormatApplicationVersion()));
                    xDocument.Save(GetFileLocation());
                }
            }
            catch (Exception e)
            {
                // Save errors are only logged; the caller gets no signal.
                Log.Error(e, "Error saving rollover settings");
            }
            finally
            {
                // Runs on success and on failure, so the next Read reloads whatever the file now
                // holds.
                ResetCache();
            }
        }

        internal DateTime? GetExpirationDateFor(long market, long category, DateTime contractExpirationDate)
        {
            // The market's rule takes precedence over the category's, which takes precedence over
            // the portfolio-wide rule stored under id 0; if none exists, the result is null.
            var rolloverParam = Get((byte) NodesTypes.Market, market) ??
                    Get((byte) NodesTypes.Category, category) ??
                    Get((byte) NodesTypes.PortfolioNode, 0);

            if (rolloverParam is RolloverParamsFirstDayOfExpirationMonth)
            {
                // An expiration on day 17 of a month rolls on day 1 of that same month, and the
                // time of day is dropped.
                return new DateTime(contractExpirationDate.Date.Year, contractExpirationDate.Date.Month, 1);
            }

            if (rolloverParam is RolloverParamsDayOfPreviousMonth)
            {
                // AddMonths(-1) on a January expiration gives December of the year before.
                var previousMonth = contractExpirationDate.Date.AddMonths(-1);
                var year = previousMonth.Year;
                var month = Math.Max(1, Math.Min(12, previousMonth.Month));
                // Day is clamped to the length of the previous month: Day 31 with a March
                // expiration gives the last day of February, 28 or 29.
                var day = Math.Max(1, Math.Min(DateTime.DaysInMonth(year, month), ((RolloverParamsDayOfPreviousMonth)rolloverParam).Day));
                
                return new DateTime(year,
                                    month,
                                    day);
            }

            if (rolloverParam is RolloverParamsDaysBeforeExpration)
            {
                // Unlike the other rules, this keeps the contract's time of day: Days 5 gives the
                // same clock time five days earlier.
                return contractExpirationDate.AddDays(-((RolloverParamsDaysBeforeExpration) rolloverParam).Days);
            }

            return null;
        }

        private static string GetFileLocation()
        {
            string dir = ThreadsafeSingleton<PathManager>.Instance.UserDocumentsDirectory;
            return Path.Combine(dir, @"RolloverSettings.xml");
        }

        /// <summary>
        /// Maps each rule kind to a ParameterType code, 1, 2 or 3, with its number as text in
        /// Parameters; null maps to null, which Set treats as removal.
        /// </summary>
        private static RolloverParamsDataRecord CreateRecord(byte type, long id, IRolloverParam value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is RolloverParamsFirstDayOfExpirationMonth)
            {
                return new RolloverParamsDataRecord
                {
                    NodeType = type,
                    Id = id,
                    ParameterType = 1,
                    Parameters = String.Empty
                };
            }

            if (value is RolloverParamsDaysBeforeExpration)
            {
                return new RolloverParamsDataRecord
                {
                    NodeType = type,
                    Id = id,
                    ParameterType = 2,
                    Parameters = ((RolloverParamsDaysBeforeExpration) value).Days.ToString()
                };
            }

            if (value is RolloverParamsDayOfPreviousMonth)
            {
                return new RolloverParamsDataRecord
                {
                    NodeType = type,
                    Id = id,
                    ParameterType = 3,
                    Parameters = ((RolloverParamsDayOfPreviousMonth)value).Day.ToString()
                };
            }

            throw new ArgumentException("value of unknown type");
        }

        private static IRolloverParam CreateParam(RolloverParamsDataRecord record)
        {
            if (record != null)
            {
                int paramNumber;
                // Empty or non-numeric Parameters become 0, which the first-day rule ignores and
                // Days accepts.
                if (!int.TryParse(record.Parameters, out paramNumber))
                {
                    paramNumber = 0;
                }

                switch (record.ParameterType)
                {
                    // Code 0 gives no rule and skips the warning below; an unknown code or a null
                    // record reaches the warning.
                    case 0:
                        return null;
                    case 1:
                        return new RolloverParamsFirstDayOfExpirationMonth();
                    case 2:
                        return new RolloverParamsDaysBeforeExpration
                               {
                                   Days = paramNumber
                               };
                    case 3:
                        // A number outside 1 to 31, including the 0 fallback, makes the Day setter
                        // throw out of Get.
                        return new RolloverParamsDayOfPreviousMonth
                        {
                            Day = paramNumber
                        };

                }
            }
            
            Log.Warning("Cannot create rollover parameters from: {0}", record);
            return null;
        }
    }

    [Serializable]
    public sealed class RolloverParamsDataRecord
    {
        public override string ToString()
        {
            return string.Format("Id: {0}. Type {1}. ParameterType: {2}. Parameters {3}.",
                                 Id,
                                 NodeType,
                                 ParameterType,
                                 Parameters);
        }

        /// <summary>
        /// XmlSerializer reads and writes these public properties; NodeType and Id form the
        /// dictionary key.
        /// </summary>
        public long Id { get; set; }
        public byte NodeType { get; set; }
        public int ParameterType { get; set; }
        public string Parameters { get; set; }
    }

    public class RolloverParamsFirstDayOfExpirationMonth : IRolloverParam
    {
        public void CopyFrom(IRolloverParam copy)
        {
        }
    }

    public class RolloverParamsDaysBeforeExpration : IRolloverParam
    {
        private int _days;
        public int Days
        {
            get { return _days; }
            set
            {
                if (value < 0)
                {
                    throw new Exception("Value should be zero or greater");
                }

                _days = value;
            }
        }

        public void CopyFrom(IRolloverParam copy)
        {
            Days = ((RolloverParamsDaysBeforeExpration) copy).Days;
        }
    }

    public class RolloverParamsDayOfPreviousMonth : IRolloverParam
    {
        private int day;

        public int Day
        {
            get { return day; }
            set
            {
                // Accepts 31 for every month; GetExpirationDateFor shortens it to the month's
                // length.
                if (value < 1 || value > 31)
                {
                    throw new Exception("Value should be in the range from 1 up to 31");
                }

                day = value;
            }
        }

        public void CopyFrom(IRolloverParam copy)
        {
            Day = ((RolloverParamsDayOfPreviousMonth)copy).Day;
        }
    }

}
