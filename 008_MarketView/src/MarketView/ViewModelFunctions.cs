using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using DataModel;
using ModelView.Models;
using Shared;

namespace MarketView
{
    /// <summary>
    /// The indicator tree's reads and writes of the indicator catalogue (IndicatorManager): indicators
    /// by group, the item keys of their lines and columns, and saving an indicator with them.
    /// </summary>
    internal static class ViewModelFunctions
    {
        public static IndicatorManager GetAllIndicators() => IndicatorManager.Instance;

        public static List<Indicator> GetIndicators(IndicatorManager indicators) => indicators.GetIndicators().ToList();

        /// <summary>
        /// The catalogue's indicators of the group, in the group's order.
        /// </summary>
        public static List<Indicator> GetMatchingIndicators(IndicatorManager indicators, IndicatorGroupType groupType)
        {
            return indicators.GetIndicatorsByGroupType(groupType).OrderBy(x => x.GroupOrdinal).ToList();
        }

        /// <summary>
        /// An indicator whose group the tree shows no node for.
        /// </summary>
        public static bool ShouldAddUnmatchedItem(Indicator indicator)
        {
            return !ViewIndicator.GetGroupsForPresentation().Contains(indicator.GroupType);
        }

        /// <summary>
        /// The key of the indicator's item (its line's and columns' ItemKey); an empty item
        /// abbreviation gives the indicator's own key.
        /// </summary>
        public static string GetAbbreviation(Indicator indicator, string itemAbbreviation)
        {
            return string.IsNullOrEmpty(itemAbbreviation) ? indicator.FullAbbreviation() : indicator.FullAbbreviation(itemAbbreviation);
        }

        /// <summary>
        /// Runs the formula through the registered formula verifier again, so the stored formula is
        /// the verified one.
        /// </summary>
        public static void ConfigurePriceIndicatorBaseFormula(Indicator indicator)
        {
            indicator.Formula = indicator.Formula;
        }

        /// <summary>
        /// Stores the indicator with its lines and columns in the catalogue; with checkSettings the
        /// catalogue is written at once, else at the next UpdateComputeSettings.
        /// </summary>
        public static void UpdateIndicatorRelatedEntities(IndicatorManager indicators, Indicator indicator, List<Line> lines, List<Column> columns, bool checkSettings)
        {
            indicators.UpdateIndicator(indicator, lines, columns, checkSettings);
        }

        /// <summary>
        /// Gives the indicator's items the lines (chart) and columns (history grid, IntelliScan grid)
        /// that the template's views hold for them.
        /// </summary>
        public static void ApplyTemplate(TreeViewIndicator indicator, Template template, bool chart, bool historyGrid, bool intelliScanGrid)
        {
            var lines = chart ? template.GetTemplateView<Chart>()?.GetLines() : null;
            var columns = new List<Column>();
            if (historyGrid)
                columns.AddRange(template.GetTemplateView<HistoryGrid>()?.GetColumns() ?? new Column[0]);
            if (intelliScanGrid)
                columns.AddRange(template.GetTemplateView<IntelliScanGrid>()?.GetColumns() ?? new Column[0]);

            foreach (var item in indicator.IndicatorItems)
            {
                var key = GetAbbreviation(indicator.Indicator, item.Abbreviation);
                var line = lines?.FirstOrDefault(x => x.ItemKey == key);
                if (line != null)
                    indicator.SetLine(item.Id, line);
                var column = columns.FirstOrDefault(x => x.ItemKey == key);
                if (column != null)
                    indicator.SetColumn(item.Id, column);
            }
        }
    }

    /// <summary>
    /// Writes the indicator catalogue after a batch of indicator changes.
    /// </summary>
    internal static class DataModelFunctions
    {
        public static void UpdateComputeSettings() => IndicatorManager.Instance.SaveIndicators();
    }
}
