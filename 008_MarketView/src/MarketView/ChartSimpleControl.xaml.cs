/*
 * Shows one chart region of a WPF market chart and handles its input. The region constructor
 * stores the view, view model and region, then builds a RegionAxisManager over the panel's legend
 * and axes. An AxisStyler and a CrosshairSynchronizer both share that manager, and the constructor
 * binds the crosshair mode and the container's collapse state. RebuildChart styles the axes, then
 * fills markers, series styles, annotations and risk-management series. Mouse handlers record
 * whether a press began on a custom line popup, and the Delete command removes a custom line or
 * updates a risk-management item before asking the view to update its regions.
 */
using Infragistics.Controls.Charts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility;
using Utility.Helpers;
using Utility.Wpf.Controls;
using DataModel;
using ModelView;
using ModelView.Features.ChartSimple;
using Shared;
using ModelView.Views;
using ModelView.Models;
using ModelView.Controls;


namespace MarketView
{
    internal sealed partial class ChartPanel : UserControl, RegionChartControl, ChartControl, ICrosshairPlotView, IComponentConnector
    {
        /// <summary>
        /// These are assigned only by the region constructor; after the parameterless constructor
        /// they stay null, so the members that use them depend on that constructor.
        /// </summary>
        readonly ChartSimpleView chartView;
        readonly ChartViewModel2 viewModel;
        readonly RegionAxisManager chartRegionModel;
        readonly AxisStyler crosshairController;
        readonly CrosshairSynchronizer stateModel;
        readonly Region region;
        readonly bool isEmbedded;

        /// <summary>
        /// Set true by the preview mouse-down handler when a custom line popup is hit, and cleared
        /// on every preview left-button up, so it covers one press at a time.
        /// </summary>
        bool customLineMouseDown;
        Point dragStartPoint;
        readonly Style primaryStyle;
        readonly Style secondaryStyle;
        readonly DataTemplate itemTemplate;
        readonly DataTemplate seriesTemplate;
        readonly DataTemplate legendTemplate;

        /// <summary>
        /// Defaults to None; the region constructor binds it to CrosshairMode on the DataContext,
        /// and each change runs OnCrosshairModeChanged.
        /// </summary>
        public static readonly DependencyProperty CrossHairTypeProperty =
            DependencyProperty.Register("CrossHairType", typeof(CrosshairMode), typeof(ChartPanel), new PropertyMetadata(CrosshairMode.None, OnCrosshairModeChanged));

        bool toolTipInChartHorizontally;
        bool toolTipInChartVertically;
        bool isXAxisShown;

        public static readonly IValueConverter GridModeConverter = new BoolToGridModeConverter();

        /// <summary>
        /// The container's SubChartRegionsPanel.IsCollapsed follows this value one way, so setting
        /// it on the panel collapses the dock panel.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(ChartPanel), new PropertyMetadata(false, OnChartPanelChanged));

        /// <summary>
        /// Set by RefreshLayout: Collapsed for Region.Y and Visible for every other region.
        /// </summary>
        public static readonly DependencyProperty RegionControlVisibilityProperty =
            DependencyProperty.Register("RegionControlVisibility", typeof(Visibility), typeof(ChartPanel));

        public static readonly DependencyProperty OpacitySourceProperty =
            DependencyProperty.Register("OpacitySource", typeof(double), typeof(ChartPanel), new PropertyMetadata(1d));

        bool isInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartPanel"/> class.
        /// </summary>
        public ChartPanel()
        {
            this.InitializeComponent();

            InitializeCommands();

            primaryStyle = (Style)this.Resources["ChartLabelStyle"];
            secondaryStyle = (Style)this.Resources["ChartMarkerStyle"];
            itemTemplate = (DataTemplate)this.Resources["HoverLayerTemplate"];
            seriesTemplate = (DataTemplate)this.Resources["LatestValueLabelTemplate"];
            legendTemplate = (DataTemplate)this.Resources["HighlightedTemplate"];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartPanel"/> class.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="xamDockManager">The parent.</param>
        /// <param name="chart">The chart.</param>
        /// <param name="region">The region.</param>
        /// <param name="isX">if set to <c>true</c> the panel is embedded.</param>
        internal ChartPanel(ChartSimpleView root, DockPanel xamDockManager, ChartViewModel2 chart, Region region, bool isX)
        {
            chartView = root;
            viewModel = chart;
            this.region = region;
            isEmbedded = isX;

            this.InitializeComponent();
            InitializeCommands();

            primaryStyle = (Style)this.Resources["ChartLabelStyle"];
            secondaryStyle = (Style)this.Resources["ChartMarkerStyle"];
            itemTemplate = (DataTemplate)this.Resources["HoverLayerTemplate"];
            seriesTemplate = (DataTemplate)this.Resources["LatestValueLabelTemplate"];
            legendTemplate = (DataTemplate)this.Resources["HighlightedTemplate"];

            // Takes the named XAML elements, so it must come after InitializeComponent; the styler
            // and synchronizer created below use this same manager instance.
            chartRegionModel = new RegionAxisManager(region, LegendControl, xamDockManager, this, CategoryAxis, rightYAxis, leftYAxis);

            BindingExpressionBase collapseSubBinding = xamDockManager.SetBinding(SubChartRegionsPanel.IsCollapsedProperty, new Binding("IsCollapsed") { Source = this, Mode = BindingMode.OneWay });

            // Both value axes show two decimals, so 12.5 displays as 12.50.
            leftYAxis.StringFormat = "F2";
            rightYAxis.StringFormat = "F2";

            RefreshLayout();

            crosshairController = new AxisStyler(viewModel, chartRegionModel);
            stateModel = new CrosshairSynchronizer(viewModel, chartRegionModel);

            // The path resolves against the panel's DataContext, not against the view model field.
            var crossHairBinding = this.SetBinding(CrossHairTypeProperty, "CrosshairMode");

            this.PreviewMouseLeftButtonDown += ChartSimpleControl_PreviewMouseLeftButtonDown;
            // Runs on every left-button release, so a later press that misses the popups starts
            // with the flag false.
            this.PreviewMouseLeftButtonUp += (s, g) => { customLineMouseDown = false; };
            this.MouseLeftButtonUp += OnMouseClick;
        }

        public void RefreshLayout()
        {
            var isXAxisShown = this.IsXAxisShown;

            // For example, a panel for Region.Y hides the region controls, while any other region
            // shows them.
            RegionControlVisibility = region != Region.Y ? Visibility.Visible : Visibility.Collapsed;

            // Labels appear only when the X axis is shown and Evergreen is off; with Evergreen on
            // they are collapsed, and the axis offset is not preserved.
            var showXAxisLabels = isXAxisShown && !ApplicationContext.Instance.Evergreen;
            CategoryAxis.LabelSettings.Visibility = showXAxisLabels ? Visibility.Visible : Visibility.Collapsed;
            SubChartRegionsPanel.SetIsXAxisOffsetPreserved(this, showXAxisLabels);

            UpdateMinorTicks();
            UpdateOpacity();
        }


        public IEnumerable<ViewIndicator> GetIndicators()
        {
            // Returns the view model's collection itself rather than a snapshot.
            return viewModel.Indicators;
        }

        public bool MouseStartedAtCustomLine
        {
            get
            {
                return customLineMouseDown;
            }
        }

        private void ChartSimpleControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Custom lines without a popup are skipped, and the loop stops at the first line whose
            // popup is under the pointer.
            var customLines = drawingCanvas.Children.OfType<CustomLineControl>();

            foreach (var customLine in customLines)
            {
                var popup = customLine.Popup;

                if (popup != null)
                {
                    if (VisualTreeHelper.HitTest(popup, e.GetPosition(popup)) != null)
                        customLineMouseDown = true;
                }

                if (customLineMouseDown)
                    break;
            }

            // Every press highlights all risk-management tool series, whether or not one of them
            // was hit.
            SetToolSeriesVisibility(true, false);

            // Only a hit element whose DataContext is a risk-management tool series is notified;
            // an empty hit or a non-FrameworkElement visual does nothing.
            var hr = VisualTreeHelper.HitTest(DataChart, e.GetPosition(DataChart));
            var element = hr?.VisualHit as FrameworkElement;
            if (element != null)
            {
                if (element.DataContext is RiskManagementToolSeries refX)
                {
                    refX.NotifyVisualsHit();
                }
            }
        }

        /// <summary>
        /// Both flags are applied to each series in order, so passing true and true highlights and
        /// then unhighlights every series, and false and false changes nothing.
        /// </summary>
        public void SetToolSeriesVisibility(bool isHighlighted, bool unhighlightOthers)
        {
            var chartSeries = DataChart.Series.OfType<RiskManagementToolSeries>();
            foreach (var chartSeriesItem in chartSeries)
            {
                if (isHighlighted)
                {
                    chartSeriesItem.HighlightSeries();
                }

                if (unhighlightOthers)
                {
                    chartSeriesItem.UnhighlightSeries();
                }
            }
        }

        public CrosshairMode CrossHairType {
            get { return (CrosshairMode)GetValue(CrossHairTypeProperty); }
            set { SetValue(CrossHairTypeProperty, value); }
        }

        void InitializeCommands()
        {
            var keyBinding = ModelView.CommandHandlers.CreateKeyBinding(ApplicationCommands.Delete, HandleDeleteKey, CanHandleDeleteKey);
            this.CommandBindings.Add(keyBinding);
        }

        /// <summary>
        /// Enabled when the view model has any custom line or any risk-management item for this
        /// panel's region.
        /// </summary>
        void CanHandleDeleteKey(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = viewModel.CustomLines.IsAny() || viewModel.GetRiskManagementForRegion(ChartRegionModel.Region).IsAny();
        }

        /// <summary>
        /// The command parameter picks the action: a custom line takes precedence, then a
        /// risk-management item. Any other parameter, or null, does nothing even when CanExecute
        /// was true.
        /// </summary>
        void HandleDeleteKey(object sender, ExecutedRoutedEventArgs e)
        {
            var cl = e.Parameter as CustomLine2;
            if (cl != null)
            {
                // The view resets its custom lines first, then the model drops the line, then all
                // regions are updated.
                chartView.ResetCustomLines(cl);
                viewModel.RemoveCustomLine(cl);
                chartView.UpdateRegions(null);
                return;
            }

            var rm = e.Parameter as RiskManagement;
            if (rm != null)
            {
                viewModel.UpdateRiskManagement(rm);
                chartView.UpdateRegions(null);
                return;
            }
        }

        /// <summary>
        /// Fixed when the panel is constructed.
        /// </summary>
        public Region ChartRegion
        {
            get { return region; }
        }

        public void RebuildChart(bool isSimpleChart)
        {
            // Logs the region name at info level on each rebuild.
            LogHelper.Info(string.Format("{0}", this.ChartRegion));
            // Any failure is logged and swallowed, so steps finished before the exception stay
            // applied and the later ones are skipped.
            try
            {
                crosshairController.ApplyAxisStyles(this.ActualWidth, primaryStyle, secondaryStyle, itemTemplate, seriesTemplate, legendTemplate, this);

                // A new collection is built on each rebuild, with the bar marker added before the
                // region markers, and it then replaces the overlay's previous collection in one
                // assignment.
                var markers = new MarkerCollection();
                UpdateBarMarker(markers);
                ApplyRegionMarkers(markers);
                chartOverlay.Collection = markers;

                StylePricePaths();
                StyleCustomSeries();

                // Annotations are created and then updated, and only when annotations are
                // licensed.
                if (ApplicationContext.Instance.IsAnnotationsLicensed)
                {
                    var ca = viewModel.GetAnnotationsForRegion(this.ChartRegion);
                    this.AnnotationsLayer.CreateAnnotationControls(ca, isSimpleChart);
                    this.AnnotationsLayer.UpdateAnnotationControls();
                }

                UpdateMinorTicks();

                // Risk-management series are added only for RME users and only on the Region.Y
                // panel.
                if (ApplicationContext.Instance.IsRMEUser)
                {
                    if (ChartRegion == Region.Y)
                        AddRiskManagementSeries();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex, "Chart region could not be built");
            }
        }

        private void AddRiskManagementSeries()
        {
            // Existing tool series are keyed by their RiskManagement item; if two series share one
            // item, ToDictionary throws and RebuildChart's catch logs it.
            var existing = DataChart.Series.OfType<RiskManagementToolSeries>().ToDictionary(s => s.RiskManagement);

            var riskManagement = viewModel.GetRiskManagementForRegion(ChartRegion);

            foreach (var r in riskManagement)
            {
                // Only items with no series yet get a new one. For example, a chart with series
                // for A and B and a model returning B and C adds C, keeps B and removes A.
                if (!existing.ContainsKey(r))
                {
                    var s = RiskManagementToolSeries.Create(r, this.ChartRegionModel);
                    DataChart.Series.Add(s);
                    existing[r] = s;
                }

                // Runs for new and existing series alike, so every rebuild pushes the current
                // model state into each series. Series whose item is no longer returned are
                // removed from the chart below.
                existing[r].UpdateFromModel(ViewModel);
            }

            // Removes every series whose item the model no longer returns for this region.
            foreach (var stale in existing.Where(p => !riskManagement.Contains(p.Key)).ToList())
                DataChart.Series.Remove(stale.Value);
        }
    }
}
