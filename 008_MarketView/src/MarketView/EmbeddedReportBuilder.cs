namespace MarketView
{
    using Infragistics.Windows.Reporting;

    /// <summary> Helps report from other controls; uses the scope of this project. </summary>
    internal static class EmbeddedReportBuilder
    {
        /// <summary>
        /// Print a visual into the Report
        /// </summary>
        /// <param name="visual"> The visual to print in the report </param>
        internal static void PrintVisual(System.Windows.Media.Visual visual)
        {
            // Builds a one-section report around the visual; the visual is printed as it is
            // currently laid out.
            var report = new Report();
            var section = new EmbeddedVisualReportSection(visual);
            report.Sections.Add(section);
            report.Print(true, false);
        }//PrintVisual
    }//CLASS
}//NAMESPACE
