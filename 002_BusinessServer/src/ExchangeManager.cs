/*
 * Singleton that answers exchange and holiday queries through an INonVolatileSchemaManager.
 * Startup must supply that manager before any query, and every member locks the shared syncRoot,
 * so a query never runs while the manager is being swapped.
 */
using System.Collections.Generic;
using System.Linq;
using DataModel;
using Shared;

namespace BusinessServer {

    public sealed class ExchangeManager : ThreadsafeSingleton<ExchangeManager> {
        private INonVolatileSchemaManager schemaManager;

        private ExchangeManager() {
        }

        public void Startup(INonVolatileSchemaManager schemaManager) {
            lock (syncRoot) {
                // A null manager is rejected with ArgumentException, which leaves any earlier
                // manager in place.
                this.schemaManager = schemaManager ?? throw new System.ArgumentException("schemaManager");
            }
        }

        public List<Exchange> GetExchanges() {
            lock(syncRoot) {
                return schemaManager.LoadExchanges("");
            }
        }

        public Exchange GetExchangeById(long exchangeId) {
            lock(syncRoot) {
                // Builds the filter text from the numeric id; for example, 42 gives "Id = 42".
                // FirstOrDefault yields null when no exchange matches.
                string select = $"Id = {exchangeId}";
                return schemaManager.LoadExchanges(select).FirstOrDefault();
            }
        }

        public List<Holiday> GetHolidaysByExchangeId(long exchangeId) {
            lock (syncRoot) {
                string select = $"ExchangeId = {exchangeId}";
                return schemaManager.LoadHolidays(select);
            }
        }

        private INonVolatileSchemaManager Schema {
            get { return schemaManager; }
        }
    }
}
