using Infragistics.Windows.Reporting;

namespace MarketView
{
    /// <summary>
    /// A view hosted in a document pane of the main window: the commands the window hands on to it
    /// (copy, properties, print) and its saved layout.
    /// </summary>
    internal interface IContentView
    {
        void NotifyGotFocus();

        void Copy(object parameter);

        void Properties(object parameter);

        /// <summary>
        /// The report that prints the view; ReportCompleted is called when it has been printed.
        /// </summary>
        Report GenerateReport();

        void ReportCompleted();

        string GetViewLayout();
    }
}
