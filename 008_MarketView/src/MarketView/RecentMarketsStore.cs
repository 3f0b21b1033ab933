/*
 * Keeps one process-wide list of recently opened markets, read from application settings at
 * startup and written back to them. Each entry is a RecentMarket, stored as a tilde-separated
 * string that Parse reads and Format writes. UpdateRecentMarkets puts chart and/or grid entries
 * for a symbol at the front and trims the list, but it neither notifies nor saves. Callers follow
 * it with RaiseChanged, which fires OnChanged and then persists the list. Errors while loading or
 * updating are logged and leave the list empty or unchanged.
 */
using ModelView.Commands;
using ModelView.Models;
using ModelView.ViewModels;
using ModelView.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class RecentMarketsStore
    {
        public RecentMarket[] RecentOpenMarkets { get; private set; }
        public EventHandler OnChanged { get; set; }

        /// <summary>
        /// Private, so the static instance below is the only one. A failure while reading settings
        /// is logged and leaves an empty list instead of propagating.
        /// </summary>
        private RecentMarketsStore()
        {
            try
            {
                // Each stored string goes through Parse, which returns null for empty or malformed
                // strings.
                if (ModelView.Properties.Settings.Default.RecentOpenedMarkets != null)
                    this.RecentOpenMarkets = ModelView.Properties.Settings.Default.RecentOpenedMarkets.OfType<string>().Select(v => RecentMarket.Parse(v)).WhereAssigned().ToArray();
                else
                    this.RecentOpenMarkets = new RecentMarket[] { };
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, "Although this is not a critical error, please report this issue to help avoid this in future.");
                this.RecentOpenMarkets = new RecentMarket[] { };
            }
        }
        private static readonly RecentMarketsStore instance = new RecentMarketsStore();
        public static RecentMarketsStore Instance => instance;

        public void UpdateRecentMarkets(ViewSymbol symbol, ViewKind defKind)
        {
            try
            {
                var newEntries = new List<RecentMarket>();
                // A symbol opened as both chart and grid yields two entries, with the chart entry
                // first.
                if (defKind.HasFlag(ViewKind.Chart))
                {
                    var chartEntry = RecentMarket.FromViewSymbol(symbol, false);
                    if (chartEntry != null)
                        newEntries.Add(chartEntry);
                }
                if (defKind.HasFlag(ViewKind.Grid))
                {
                    var gridEntry = RecentMarket.FromViewSymbol(symbol, true);
                    if (gridEntry != null)
                        newEntries.Add(gridEntry);
                }
                if (newEntries.IsAny())
                {
                    // New entries come first, so they win over older duplicates and move to the
                    // front. Example: stored [A|False, B|False, C|True] plus new [A|False, A|True]
                    // gives [A|False, A|True, B|False, C|True].
                    var currentCollection = newEntries.Concat(this.RecentOpenMarkets).DistinctBy(v => v.Name + "|" + v.IsGrid.ToString()).ToArray();
                    // Only the first RecentItemsToKeep entries survive, so the oldest entries fall
                    // off the end.
                    this.RecentOpenMarkets = currentCollection.Take(ModelView.Properties.Settings.Default.RecentItemsToKeep).ToArray();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogError(ex, "Although this is not a critical error, please report this issue to help avoid this in future.");
            }
        }

        /// <summary>
        /// OnChanged handlers run before the list is written to settings.
        /// </summary>
        public void RaiseChanged()
        {
            var handler = OnChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            SaveChanges();
        }

        private void SaveChanges()
        {
            // Reuses the existing settings collection by clearing it, and creates one only when
            // settings hold none.
            if (ModelView.Properties.Settings.Default.RecentOpenedMarkets == null)
                ModelView.Properties.Settings.Default.RecentOpenedMarkets = new System.Collections.Specialized.StringCollection();
            else
                ModelView.Properties.Settings.Default.RecentOpenedMarkets.Clear();
            ModelView.Properties.Settings.Default.RecentOpenedMarkets.AddRange(this.RecentOpenMarkets.Select(v => v.Format()).ToArray());
            var saveXml = SettingsExtensions.SaveWithRetry(ModelView.Properties.Settings.Default);
        }
    }

    internal sealed class RecentMarket
    {
        internal string Name { get; private set; }
        internal long MarketId { get; private set; }
        internal string SymbolName { get; private set; }
        internal bool IsGrid { get; private set; }
        internal long SymbolId { get; private set; }

        /// <summary>
        /// Expects Name~MarketId with optional ~SymbolName~IsGrid~SymbolId, and returns null for
        /// empty input, fewer than two parts or a non-numeric id. Example: "Foo(X)~12~X~True~7"
        /// gives MarketId 12, SymbolName X, IsGrid true, SymbolId 7.
        /// </summary>
        internal static RecentMarket Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            var parts = value.Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
                return null;
            long ml;
            if (!long.TryParse(parts[1], out ml))
                return null;
            var result = new RecentMarket()
            {
                Name = parts[0],
                MarketId = ml,
            };
            if (parts.Length > 2)
            {
                result.SymbolName = parts[2];
            }
            bool isGrid;
            // Optional trailing fields that fail to parse keep their defaults of false and 0.
            if (parts.Length > 3)
            {
                if (bool.TryParse(parts[3], out isGrid))
                {
                    result.IsGrid = isGrid;
                }
            }
            long symbolId;
            if (parts.Length > 4)
            {
                if (long.TryParse(parts[4], out symbolId))
                {
                    result.SymbolId = symbolId;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for a null symbol. A missing Market or Symbol gives an id of 0, and a
        /// missing Symbol leaves empty parentheses in Name.
        /// </summary>
        internal static RecentMarket FromViewSymbol(ViewSymbol vs, bool isGrid)
        {
            if (vs == null)
                return null;

            return new RecentMarket()
            {
                Name = vs.MarketName + '(' + (vs.Symbol?.ToString()) + ')',
                MarketId = vs.Market?.MarketId ?? 0,
                SymbolName = vs.Symbol?.ToString(),
                IsGrid = isGrid,
                SymbolId = vs.Symbol?.Id ?? 0
            };
        }

        internal string Format()
        {
            // Writes the five fields in the order Parse reads them; bools come out as True or
            // False, which bool.TryParse accepts.
            return String.Format("{0}~{1}~{2}~{3}~{4}", this.Name, this.MarketId, this.SymbolName, this.IsGrid, this.SymbolId);
        }
    }

}
