/*
 * Memoises exchanges and holidays by exchange id in two static dictionaries, filling them on first
 * lookup through DataMgr.Exchanges. Initialize empties both and reloads every exchange at once.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel;

namespace BusinessServer
{
    internal static class ExchangeCache
    {
        private static Dictionary<long, List<Holiday>> exchangeHolidays = [];
        private static Dictionary<long, Exchange> exchanges = [];

        internal static List<Holiday> GetHolidays(long exchangeId) {
            if (!exchangeHolidays.ContainsKey(exchangeId)) {
                // A null result is stored too, so the same id is not queried again until
                // Initialize runs.
                exchangeHolidays[exchangeId] = DataMgr.Exchanges.GetHolidaysByExchangeId(exchangeId);
            }
            return exchangeHolidays[exchangeId];
        }

        internal static Exchange GetExchange(long exchangeId) {
            if (!exchanges.ContainsKey(exchangeId)) {
                // A null from GetExchangeById is cached as well, so a missing id is not looked up
                // again until Initialize.
                exchanges[exchangeId] = DataMgr.Exchanges.GetExchangeById(exchangeId);
            }
            return exchanges[exchangeId];
        }

        public static void Initialize() {
            exchanges.Clear();
            exchangeHolidays.Clear();
            // ToDictionary throws if two exchanges share an ID.
            exchanges = DataMgr.Exchanges.GetExchanges().ToDictionary(a => a.ID, a => a);
        }
    }
}
