using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using BusinessServer;
using DataModel;
using ModelView.Models;
using ModelView.ViewModels;

namespace ModelView.Views
{
    /// <summary>
    /// The market properties window of one market or symbol, with a tab per kind (market,
    /// symbols, intermarket, correlation, seasonality). One window is kept per item; while it is
    /// open the portfolio holds its MarketDetails, so it opens again with the portfolio.
    /// </summary>
    internal sealed class MarketPropertiesView : Window
    {
        private static readonly Dictionary<object, MarketPropertiesView> OpenWindows = new Dictionary<object, MarketPropertiesView>();

        private readonly TabControl tabs = new TabControl();
        private readonly MarketDetails details;
        private object item;

        private MarketPropertiesView(object item, MarketDetails details)
        {
            this.details = details ?? new MarketDetails();
            Width = 480;
            Height = 360;
            Content = tabs;
            foreach (UserSettingsManager.MarketPropertiesTabKind kind in Enum.GetValues(typeof(UserSettingsManager.MarketPropertiesTabKind)))
            {
                tabs.Items.Add(new TabItem { Header = kind.ToString(), Content = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap } });
            }

            RestorePlacement(this.details.SizeAndPosition);
            ShowItem(item);
            Closed += (s, e) =>
            {
                OpenWindows.Remove(this.item ?? this);
                PortfolioViewModel.Instance.RemoveMarketDetails(this);
            };
        }

        /// <summary>
        /// Shows the item's window on the tab, opening it when none is open.
        /// </summary>
        public static MarketPropertiesView ShowInstance(object item, UserSettingsManager.MarketPropertiesTabKind? tab, MarketDetails details)
        {
            var key = item ?? new object();
            if (!OpenWindows.TryGetValue(key, out var window))
            {
                window = new MarketPropertiesView(item, details) { Owner = Application.Current?.MainWindow };
                OpenWindows[key] = window;
                PortfolioViewModel.Instance.AddMarketDetails(window);
            }

            if (tab.HasValue)
                window.tabs.SelectedIndex = (int)tab.Value;
            else if (details != null)
                window.tabs.SelectedIndex = details.SelectedIndex;

            window.Show();
            window.Activate();
            return window;
        }

        public static MarketPropertiesView ShowMarketPropertiesView(ViewSymbol symbol, UserSettingsManager.MarketPropertiesTabKind? tab, MarketDetails details) => ShowInstance(symbol, tab, details);

        public static MarketPropertiesView GetInstance(ViewSymbol symbol) => ShowInstance(symbol, null, null);

        public static MarketPropertiesView Open(object item, UserSettingsManager.MarketPropertiesTabKind? tab, MarketDetails details) => ShowInstance(item, tab, details);

        public static MarketPropertiesView ShowPropertiesDialog(ViewSymbol symbol) => ShowInstance(symbol, null, null);

        public static MarketPropertiesView CreateAndOpenMarketPropertiesWindow(object item) => ShowInstance(item, null, null);

        /// <summary>
        /// Shows another symbol in this window, on the tab.
        /// </summary>
        public Task ShowSymbolAsync(ViewSymbol symbol, UserSettingsManager.MarketPropertiesTabKind? tab)
        {
            OpenWindows.Remove(item ?? this);
            OpenWindows[symbol ?? (object)this] = this;
            ShowItem(symbol);
            if (tab.HasValue)
                tabs.SelectedIndex = (int)tab.Value;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The window's state for the portfolio: what it shows, its tab and its placement.
        /// </summary>
        public MarketDetails GetModel()
        {
            details.SelectedIndex = tabs.SelectedIndex;
            details.SizeAndPosition = string.Join(",", new[] { Left, Top, Width, Height }.Select(v => v.ToString(CultureInfo.InvariantCulture)));
            return details;
        }

        public void CloseView() => Close();

        /// <summary>
        /// Fills the tabs with what is known of the market and its symbols; a market shows its
        /// current contract, else its first.
        /// </summary>
        private void ShowItem(object value)
        {
            item = value;
            var symbol = value as ViewSymbol ?? (value as Models.ViewMarket)?.Symbols?.FirstOrDefault(s => s.IsCurrent) ?? (value as Models.ViewMarket)?.Symbols?.FirstOrDefault();
            var market = symbol?.Market;
            Title = symbol != null ? $"{symbol.MarketName} ({symbol.Name})" : value?.ToString() ?? "";
            if (symbol != null)
            {
                details.SymbolId = (int)symbol.Id;
                details.MarketId = (int)symbol.MarketId;
            }

            SetText(UserSettingsManager.MarketPropertiesTabKind.Market, market == null ? Title :
                string.Join(Environment.NewLine, market.MarketName, market.CategoryName, market.GroupName, market.ExchangeSymbol));
            SetText(UserSettingsManager.MarketPropertiesTabKind.Symbols, market == null ? "" :
                string.Join(Environment.NewLine, market.GetSymbols().Select(s => $"{s.Name}  {s.Description}")));
            if (symbol != null)
                LoadDataTabs(symbol);
        }

        /// <summary>
        /// Fills the seasonality tab (date, average return, buy and sell rank) and the correlation
        /// tab (the other symbol, days, average) from the data service.
        /// </summary>
        private async void LoadDataTabs(ViewSymbol symbol)
        {
            var shown = item;
            try
            {
                var seasonality = await Task.Run(() => BusinessMgr.Instance.GetSeasonalityData(symbol.Symbol));
                var correlations = await Task.Run(() => BusinessMgr.Instance.GetCorrelations(new[] { symbol.Id })) ?? new Shared.TODataService.SymbolCorrelationData[0];
                var others = correlations.Select(c => (long)(c.SymbolId1 == symbol.Id ? c.SymbolId2 : c.SymbolId1)).ToList();
                var symbols = DataMgr.Instance.GetSymbols(others);
                // Another item may have been shown meanwhile.
                if (item != shown)
                    return;
                SetText(UserSettingsManager.MarketPropertiesTabKind.Seasonality, string.Join(Environment.NewLine,
                    (seasonality?.Items ?? new Shared.TODataService.SeasonalityDataItem[0]).Select(i => $"{i.Date:d}  {i.AvgReturn}  {i.BuyAvgRank}  {i.SellAvgRank}")));
                SetText(UserSettingsManager.MarketPropertiesTabKind.Correlation, string.Join(Environment.NewLine,
                    correlations.Select((c, i) => $"{symbols.FirstOrDefault(s => s.Id == others[i])?.Name ?? others[i].ToString()}  {c.Days}  {c.Average}")));
            }
            catch (Exception ex)
            {
                Utility.Logging.Log.Error(ex, "The seasonality and correlations could not be loaded");
            }
        }

        private void SetText(UserSettingsManager.MarketPropertiesTabKind kind, string text)
        {
            ((TextBlock)((TabItem)tabs.Items[(int)kind]).Content).Text = text;
        }

        /// <summary>
        /// Restores "left,top,width,height" as GetModel writes it; other text keeps the defaults.
        /// </summary>
        private void RestorePlacement(string sizeAndPosition)
        {
            var parts = (sizeAndPosition ?? "").Split(',');
            if (parts.Length != 4)
                return;

            var values = new double[4];
            for (int i = 0; i < 4; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return;
            }

            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = values[0];
            Top = values[1];
            Width = values[2];
            Height = values[3];
        }
    }
}
