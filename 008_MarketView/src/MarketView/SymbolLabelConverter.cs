/*
 * Builds a chart tab label from a chart tab, read through a DataContextSpy, and a selected
 * LookForwardBar. The tab's symbol and market, plus the bar's formatted time and start date, go to
 * DataModel.Helpers.ComputeTickerSummary. Its details text is flattened to one line and followed
 * by the display symbol. Missing inputs give null, and any exception is posted to CrashLogger and
 * leaves an empty label.
 */
using Common;
using System;
using System.Linq;
using ModelView.ViewModels;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class SymbolLabelConverter : System.Windows.Data.IMultiValueConverter
    {
        public SymbolLabelConverter() { }

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var controlMarketStatus = (values?[0] as ModelView.Views.Helpers.DataContextSpy)?.DataContext as IChartTab;
                var market = controlMarketStatus != null ? controlMarketStatus.MarketFromSymbol(controlMarketStatus.Symbol) : null;
                var selectedBar = (values?[1] as DataModel.LookForwardBar);
                if (controlMarketStatus?.Symbol.Symbol == null || selectedBar == null || market == null)
                {
                    return null;
                }

                var (displaySymbol, _, Details, _) = DataModel.Helpers.ComputeTickerSummary(controlMarketStatus.Symbol.Market, market, controlMarketStatus.Symbol.Symbol, selectedBar.BarTimeFormatted, selectedBar.StartDate, DataModel.ProfitCalcSummaryFormatting.TabHeader);
                if (Details == null) { return null; }
                // When there are several lines, the first is dropped and the rest are joined with
                // spaces: X, Y and Z on separate lines become "Y Z". A single line is kept as is.
                string[] dividedString = Details.Split('\n');
                if (dividedString.Length > 1)
                {
                    Details = string.Join(" ", dividedString.Skip(1));
                }

                return displaySymbol == null ? Details : $"{Details} {displaySymbol}";
            }
            catch (Exception e)
            {
                CrashLogger.PostFatal("", e);
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
