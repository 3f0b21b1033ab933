// Stand-in (compile only) for the reporting (print and print preview) classes of the third-party WPF
// control library used by 008_MarketView. They hold the report's settings and sections; nothing is printed.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Infragistics.Windows.Reporting.Events;

namespace Infragistics.Windows.Reporting
{
    public enum PageOrientation { Portrait, Landscape }
    public enum PrintStatus { Cancelled }
    public enum HorizontalPaginationMode { Mosaic, Scale }
    public enum RepeatType { PageBreak }

    public class ReportSettings
    {
        public HorizontalPaginationMode HorizontalPaginationMode { get; set; }
        public RepeatType RepeatType { get; set; }
        public PageOrientation PageOrientation { get; set; }
        public Thickness Margin { get; set; }
    }

    public abstract class ReportSection { }
    public class EmbeddedVisualReportSection : ReportSection { public EmbeddedVisualReportSection(Visual sourceVisual) { } }

    public class Report
    {
        public ReportSettings ReportSettings { get; } = new ReportSettings();
        public Collection<ReportSection> Sections { get; } = new Collection<ReportSection>();
        public object DataContext { get; set; }
        public object PageHeader { get; set; }
        public object PageFooter { get; set; }
        public DataTemplate PageContentTemplate { get; set; }
        public DataTemplate PageHeaderTemplate { get; set; }
        public DataTemplate PageFooterTemplate { get; set; }
        public event EventHandler<PrintEndedEventArgs> PrintEnded;
        public void Print(bool showPrintDialog, bool showProgressDialog) => PrintEnded?.Invoke(this, new PrintEndedEventArgs { Status = PrintStatus.Cancelled });
    }

    public class ReportProgressControl : Control { public Report Report { get; set; } }
    public class XamReportPreview : Control { public void GeneratePreview(Report report, bool showPrintButton, bool isAsync) { } }
}

namespace Infragistics.Windows.Reporting.Events
{
    public class PrintEndedEventArgs : EventArgs { public PrintStatus Status { get; set; } }
}
