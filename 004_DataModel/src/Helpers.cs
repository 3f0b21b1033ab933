using System;

namespace DataModel
{
    /// <summary>
    /// Texts that describe a market for headings.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The symbol's name, the market's name, the details and the bar time of a ticker. The
        /// details name the market, the symbol and the bar: on one line, on two (market, then the
        /// rest) or on one line each for a tab heading. A bar without a time text shows its date.
        /// </summary>
        public static (string DisplaySymbol, string MarketName, string Details, string BarTime) ComputeTickerSummary(
            ComplexMarket complexMarket, Market market, Symbol symbol, string barTime, DateTime startDate, ProfitCalcSummaryFormatting formatting)
        {
            var marketName = complexMarket?.MarketName ?? market?.Name ?? "";
            var time = string.IsNullOrEmpty(barTime) ? startDate.ToShortDateString() : barTime;
            var description = symbol?.Description ?? "";
            string details;
            switch (formatting)
            {
                case ProfitCalcSummaryFormatting.TwoLines:
                    details = marketName + "\n" + description + " " + time;
                    break;
                case ProfitCalcSummaryFormatting.TabHeader:
                    details = marketName + "\n" + description + "\n" + time;
                    break;
                default:
                    details = marketName + " " + description + " " + time;
                    break;
            }

            return (symbol?.Name, marketName, details, time);
        }
    }
}
