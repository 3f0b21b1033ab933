/*
 * Handles two confirmation-guarded refresh actions and builds a printable landscape report of the
 * chart. Each click handler asks a Yes/No question, awaits a view-model refresh and then calls
 * ResetRegions. GenerateReport walks the valid indicators grouped by region, creates one chart
 * panel per region and lets a shared IndicatorSeriesBuilder add series to it. Each panel is then
 * hosted in LegendItems, measured and arranged at the embedded size, and added as a report
 * section. Dashboard indicators go into one final section. It also switches annotation editing off
 * on the shared view model.
 */
namespace ModelView.Features.ChartSimple
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Infragistics.Windows.Reporting;
    using MarketView;
    using Models;
    using Shared;
    using Utility.Helpers;

    public partial class ChartSimpleView : UserControl
    {
        /// <summary>
        /// Proceeds only on a Yes answer, which is also the dialog's default. ResetRegions runs
        /// after the awaited refresh, so regions are rebuilt against the refreshed data.
        /// </summary>
        public async void NewTradeClick(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(ResourceStrings.Lookup(214018), ResourceStrings.Lookup(109496), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                return;

            await viewModel.RefreshAsync();
            ResetRegions();
        }

        /// <summary>
        /// Same flow as NewTradeClick, but it awaits the alternate refresh.
        /// </summary>
        public async void RenkoBoxClick(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(ResourceStrings.Lookup(214168), ResourceStrings.Lookup(109496), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                return;

            await viewModel.RefreshAlternateAsync();
            ResetRegions();
        }

        /// <summary>
        /// Throws InvalidOperationException when no indicator passes IsValidForView; otherwise
        /// every section is sized to embeddedWidth by embeddedHeight.
        /// </summary>
        private async Task<Report> GenerateReport(double embeddedWidth, double embeddedHeight)
        {
            var charts = new List<(FrameworkElement, ChartPanel)>();
            var secondChartPane = new IndicatorSeriesBuilder(this, false);
            var document = new Report();
            // Wide content is tiled across pages in mosaic mode, and repeated content starts on a
            // new page.
            document.ReportSettings.HorizontalPaginationMode = HorizontalPaginationMode.Mosaic;
            document.ReportSettings.PageOrientation = Infragistics.Windows.Reporting.PageOrientation.Landscape;
            document.ReportSettings.RepeatType = RepeatType.PageBreak;
            ResourceLookup.ApplyReportTemplates(document, this);
            document.DataContext = DataContext;
            var company = Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
            document.PageFooter = company.Copyright;

            var ViewType = viewModel;
            // Editing is switched off on the view model itself, so it stays off after the report
            // is built.
            ViewType.AnnotationsEditing = false;

            // OrderBy is stable, so indicators keep their original order within a region. Sections
            // follow the order in which regions first appear here.
            var indicators = ViewType.ChartModel.Indicators.Where(IsValidForView).OrderBy(x => x.Region).ToList();
            if (indicators.IsNone())
            {
                throw new InvalidOperationException(ResourceStrings.Lookup(214322));
            }

            // Maps each region to its chart model, so only the first registered indicator of a
            // region builds a panel.
            var regions = new RegionIndicatorMap();
            DockPanel first = null;
            // These flags become true once any indicator uses an Earnings or Valuation axis. They
            // later decide whether panels are narrowed.
            var earningsLicensed = false;
            var valuationLicensed = false;

            foreach (var item in indicators)
            {
                earningsLicensed |= item.Axis == AxisType.Earnings;
                valuationLicensed |= item.Axis == AxisType.Valuation;

                if (!regions.Contains(item.Region))
                {
                    var dockPanel = new DockPanel
                    {
                        LastChildFill = true,
                        IsHitTestVisible = true,
                        IsEnabled = true,
                        Margin = new Thickness(0, 0, 0, 0),
                        Width = embeddedWidth,
                        Height = embeddedHeight,
                        HorizontalAlignment = HorizontalAlignment.Left
                    };

                    // Holds the Chart region's panel for AddPerformanceGauge. It stays null if no
                    // indicator is in Region.Chart.
                    if (item.Region == Region.Chart)
                        first = dockPanel;
                    
                    var viewChartModelHost = new ChartPanel(this, dockPanel, ViewType, item.Region, true);
                    viewChartModelHost.ApplyStyling();
                    dockPanel.Children.Add(viewChartModelHost);
                    var model = viewChartModelHost.ChartRegionModel;
                    model.CustomLineBehavior = new CustomLineManager(this, model, HandleMouseMove, HandleMouseLeftButtonClick, true);
                    secondChartPane.AddColumnSeries(model);
                    model.CustomLineBehavior.RebuildLines();
                    
                    // Add to list of charts to be printed
                    if (!(item.HasGauge() && !item.IsActive is true))
                    {
                        charts.Add((dockPanel, viewChartModelHost));
                        if (model.Region == Region.Chart)
                        {
                            // The earnings series is added only to the main Chart region and only
                            // when the application is earnings-licensed.
                            if (ApplicationContext.Instance.IsEarningsLicensed)
                            {
                                secondChartPane.AddEarningsSeries(model);
                            }
                        }

                        regions.AddRegion(model.Region, model);
                    }
                }
                
                // Every indicator that is not left out adds its series to its region's model.
                // Strike-price indicators become line series, and all others become indicator
                // series.
                if (!(item.HasGauge() && !item.IsActive is true))
                {
                    if (item.IsStrikePrice())
                    {
                        secondChartPane.AddLineSeries(regions[item.Region], item);
                    }
                    else
                    {
                        secondChartPane.AddIndicatorSeries(regions[item.Region], item, false);
                    }

                    if (IndicatorHelpers.IsPrimaryOrSecondaryBase(item))
                    {
                        AttachVolumeStyleHandler(regions[item.Region], item);
                    }

                    // Smart Money Finder
                    if (item.IsSmartMoneyFinder())
                    {
                        AttachSmfStyleHandler(regions[item.Region], item);
                    }
                    AttachSeriesStyleHandlers(regions[item.Region]);
                    AttachVolumeMomentumHandlers(regions[item.Region]);
                }

                // A gauge indicator outside the dashboard also gets a series on the main Chart
                // region, with the final flag set to true.
                if (item.HasGauge())
                {
                    if (!item.InDashboard)
                    {
                        secondChartPane.AddIndicatorSeries(regions[Region.Chart], item, true);
                    }
                }
            }

            // Runs after the loop so that every region's model already exists.
            AddPerformanceGauge(regions, first, charts);

            // The panels are placed in LegendItems so they join the visual tree and can be laid
            // out before capture.
            LegendItems.Width = embeddedWidth;

            foreach (var tuple in charts)
            {
                var (dockPanel, host) = tuple;
                // The width is cut by 14 only with valuation but no earnings indicators. For
                // example, an ActualWidth of 800 becomes 786.
                if (!earningsLicensed && valuationLicensed)
                {
                    dockPanel.Width = dockPanel.ActualWidth - 14;
                }

                var dockPanelContainer = new Border {Height = embeddedHeight, Width = embeddedWidth};
                dockPanelContainer.Child = dockPanel;
                LegendItems.Items.Add(dockPanelContainer);
                // The chart is rebuilt first, then measured and arranged at the fixed size, so the
                // embedded section captures a laid-out visual.
                host.RebuildChart(true);

                dockPanel.Measure(new Size(embeddedWidth, embeddedHeight));
                dockPanel.Arrange(new Rect(0, 0, embeddedWidth, embeddedHeight));
                dockPanelContainer.UpdateLayout();

                var embedSection = new EmbeddedVisualReportSection(dockPanelContainer);
                document.Sections.Add(embedSection);
            }

            // This deferred query runs twice: once for IsAny and once in the foreach.
            var indicatorsForFooter = indicators.Where(IsDashboardIndicator);
            if (indicatorsForFooter.IsAny())
            {
                var indicatorsDp = new DashboardView();
                var indicatorsContainer = new Border { Height = embeddedHeight, Width = embeddedWidth };
                indicatorsContainer.Child = indicatorsDp;
                foreach (var viewIndicator in indicatorsForFooter)
                {
                    secondChartPane.RouteIndicator(viewIndicator, indicatorsDp);
                }
                LegendItems.Items.Add( indicatorsContainer );
                // Sizing is applied after routing, so the dashboard lays out with all its
                // indicators present.
                indicatorsDp.ApplySize( embeddedWidth, embeddedHeight );
                indicatorsContainer.UpdateLayout();

                var embedSection = new EmbeddedVisualReportSection(indicatorsContainer);
                document.Sections.Add(embedSection);
            }

            // Yielding at ContextIdle lets pending layout, binding and rendering finish before the
            // report is returned.
            await Dispatcher.Yield( DispatcherPriority.ContextIdle );
            return document;
        }
    }
}
