using System.Windows;

namespace MarketView
{
    internal static partial class ResourceLookup
    {
        internal static Style GetIndicatorStyle(ModelView.Models.ViewIndicatorItem viItem)
        {
            return GetIndicatorStyle(viItem.BaseAbbreviation);
        }

        internal static Style GetItemStyle(IChartIndicator indicator)
        {
            return GetStyleByName(indicator.BaseAbbreviation);
        }

        /// <summary>
        /// The key comes from a composite format looked up in ResourceStrings, filled with the
        /// indicator abbreviation as {0} and the suffix as {1}.
        /// </summary>
        internal static Style GetFormattedItemStyle(IChartIndicator indicator, string suffix)
        {
            return FindResource<Style>(string.Format(ResourceStrings.Lookup(14094), indicator.BaseAbbreviation, suffix));
        }

        /// <summary>
        /// The key is the item label prefixed with "CM_", so a label "X" resolves "CM_X".
        /// FindResource throws if no such resource exists, while a resource of another type yields
        /// null.
        /// </summary>
        internal static Style GetIndicatorItemStyle(ModelView.Models.ViewIndicator indicator, DataModel.IndicatorItem dataItem)
        {
            string key = IndicatorHelpers.GetItemLabel(indicator, dataItem);
            string baseName = $"CM_{key}";
            return Application.Current.FindResource(baseName) as Style;
        }
    }
}
