namespace MarketView
{
    /// <summary>
    /// The stages ExportService reports in ExportServiceCallbackData.Stage: loading each grid's
    /// data (0), writing the Excel workbook (1), writing the XML data set (2).
    /// </summary>
    internal static class ExportStage
    {
        public const int Exporting = 0;
        public const int Printing = 1;
        public const int Distributing = 2;
    }
}
