/*
 * Keeps transition dates for continuous futures contracts in a process-wide map from symbol id to
 * dates sorted newest first. The map is filled on the first request under one lock. An empty
 * answer from BusinessMgr is not cached, and no new fetch is tried for 60 seconds after it; Clear
 * forces a fresh fetch.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Utility.Logging;

// ReSharper disable once CheckNamespace
namespace BusinessServer
{
    public static class TransitionDatesCache
    {
        private static readonly Dictionary<long, ContinuousContractTransitionDateData[]> _cache = new Dictionary<long, ContinuousContractTransitionDateData[]>();
        private static readonly object _sync = new object();
        private static DateTime _lastFailedChecked = DateTime.MinValue;


        public static ContinuousContractTransitionDateData[] GetInDescendingDateOrder(Symbol symbol)
        {
            if (symbol.ContractType != ContractType.FutureContinuous)
                return new ContinuousContractTransitionDateData[0];

            lock (_sync)
            {
                // Load runs inside the lock because it reads and writes the shared map and the
                // failure time.
                Load();

                // The cached array itself is returned, so a change made by one caller is seen by
                // later callers.
                if (_cache.ContainsKey(symbol.Id))
                    return _cache[symbol.Id];

                // No data for symbol.
                return new ContinuousContractTransitionDateData[0];
            }
        }

        public static ContinuousContractTransitionDateData[] GetInDescendingDateOrder(IEnumerable<Symbol> symbols)
        {
            // SingleOrDefault throws if the sequence holds more than one continuous contract.
            var continuousContract = symbols.SingleOrDefault(x => x.ContractType == ContractType.FutureContinuous);

            if (continuousContract == null)
                return new ContinuousContractTransitionDateData[0];

            return GetInDescendingDateOrder(continuousContract);
        }

        public static void Clear()
        {
            lock (_sync)
            {
                _cache.Clear();
            }
        }

        private static void Load()
        {
            // Once anything is cached, no reload happens until Clear, even for symbols that had no
            // data.
            if (_cache.Count > 0)
                return;

            // Example: after a failed fetch at 10:00:00, a call at 10:00:30 computes 09:59:30,
            // which is earlier than the failure, so it returns; calls from 10:01:00 on fetch
            // again.
            var now = DateTime.Now;

            // If last check failed, recheck only after 60 seconds
            if (now.AddSeconds(-60) < _lastFailedChecked) return;

            var data = BusinessMgr.Instance.GetAllContinuousContractTransitionDates();

            if (data.Count == 0)
            {
                _lastFailedChecked = now;
                Log.Warning("Transition Dates has not been received, recheck after a minute");
                return;
            }
       
            foreach (var key in data.Keys)
            {
                _cache.Remove(key);
                _cache.Add(key, data[key].OrderByDescending(x => x.Date).ToArray());
            }
        }
    }
}
