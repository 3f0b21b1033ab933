namespace ModelView.Properties
{
    /// <summary>
    /// Named strings of the program's string table, read through the UiStrings resource; the table
    /// is not in the sources, so every entry reads empty.
    /// </summary>
    internal static class Resources
    {
        internal static string FilterTop10 => Text(nameof(FilterTop10));
        internal static string FilterTop10Percent => Text(nameof(FilterTop10Percent));
        internal static string FilterBottom10 => Text(nameof(FilterBottom10));
        internal static string FilterBottom10Percent => Text(nameof(FilterBottom10Percent));
        internal static string String_Options_Tab => Text(nameof(String_Options_Tab));
        internal static string String_Options_Tab_Chart => Text(nameof(String_Options_Tab_Chart));
        internal static string Factory_Html_Default_NewTemplate => Text(nameof(Factory_Html_Default_NewTemplate));
        internal static string String_Error_MessageBox_Generic_Title => Text(nameof(String_Error_MessageBox_Generic_Title));
        internal static string String_ChartSector_Tooltip_InstrumentName => Text(nameof(String_ChartSector_Tooltip_InstrumentName));
        internal static string String_ChartSector_Tooltip_HeaderTitle => Text(nameof(String_ChartSector_Tooltip_HeaderTitle));
        internal static string MsgInPredictedTrueRangeSeries => Text(nameof(MsgInPredictedTrueRangeSeries));

        private static string Text(string name) => MarketView.UiStrings.ResourceManager.GetString(name, MarketView.UiStrings.Culture) ?? string.Empty;
    }
}
