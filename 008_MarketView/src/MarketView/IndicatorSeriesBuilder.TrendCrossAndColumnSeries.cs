/*
 * Builds and attaches indicator series to a region's chart. Three methods create trend-cross point
 * series on the right Y axis; they are identical except for which two abbreviation resources they
 * pass to the series. CreateSeries2 makes a generic series with legend item, context menus and
 * bindings. When legend drag-drop is on, it asks GetSeriesContext for a LegendMoveDragHandler,
 * which is built from the chart's catcher elements and the indicator's view model.
 * AddStackedColumnSeries builds on CreateSeries2 and adds two stacked fragments, whose colours
 * come from GetFragmentBrushAndOpacity.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Infragistics.DragDrop;
using ModelView.Commands;
using Utility.Logging;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        /// <summary>
        /// Adds one trend-cross points series tied to baseLine, sharing the region's X axis and
        /// placed on its right Y axis. The series is named ValuePathFormat plus key and titled
        /// ValuePathFormat plus seriesId.
        /// </summary>
        private static void AddPrimaryTrendCrossSeries(RegionAxisManager axisManager, ModelView.Models.ViewIndicatorItem baseLine, long seriesId, string key)
        {
            // The trace only records whether axisManager is non-null. The method still
            // dereferences it below, so a null manager throws when the axes are assigned.
            Log.Trace(string.Format(ResourceStrings.Lookup(155083), axisManager != null));
            ModelView.CustomSeries.TrendCrossPointsSeries series = new ModelView.CustomSeries.TrendCrossPointsSeries();
            series.Name = ValuePathFormat + key;
            series.Title = ValuePathFormat + seriesId;
            series.IsHighlightingEnabled = true;
            series.IsTransitionInEnabled = false;
            series.Thickness = 0.50;
            series.BaseLine = baseLine;
            // The abbreviation pair is the only thing that differs among the three trend-cross
            // methods; this one uses resources 136845 and 136870.
            series.IndicatorToCrossAbbreviation1 = ResourceStrings.Lookup(136845);
            series.IndicatorToCrossAbbreviation2 = ResourceStrings.Lookup(136870);
            series.MarkerType = MarkerType.None;
            series.XAxis = axisManager.XAxis;
            series.YAxis = axisManager.RightYAxis;
            series.Style = ResourceLookup.GetStyleByName(global::Shared.BarHelper.TrendCrossPointsStyleKey);
            ModelView.CustomSeries.TrendCrossPointsSeries crossSeries = series;
            // The series' Z-index is set to MarginSize, which fixes its layering relative to the
            // other series in the chart panel.
            crossSeries.SetValue(Panel.ZIndexProperty, MarginSize);
            // Visibility follows baseLine through the shared helper binding. The returned
            // expression is not used.
            System.Windows.Data.BindingExpressionBase visibilityExpression = crossSeries.SetBinding(UIElement.VisibilityProperty, IndicatorHelpers.CreateBinding(baseLine));
            // The series is added to the chart last, so it enters the chart with its axes, style
            // and bindings already set.
            axisManager.RegionChartControl.Chart.Series.Add(crossSeries);
        }

        /// <summary>
        /// Same construction as the primary variant, except that the first abbreviation comes from
        /// resource 136822 instead of 136845.
        /// </summary>
        private static void AddSecondaryTrendCrossSeries(RegionAxisManager axisManager, ModelView.Models.ViewIndicatorItem baseLine, long seriesId, string key)
        {
            Log.Trace(string.Format(ResourceStrings.Lookup(155083), axisManager != null));
            ModelView.CustomSeries.TrendCrossPointsSeries series = new ModelView.CustomSeries.TrendCrossPointsSeries();
            series.Name = ValuePathFormat + key;
            series.Title = ValuePathFormat + seriesId;
            series.IsHighlightingEnabled = true;
            series.IsTransitionInEnabled = false;
            series.Thickness = 0.50;
            series.BaseLine = baseLine;
            series.IndicatorToCrossAbbreviation1 = ResourceStrings.Lookup(136822);
            series.IndicatorToCrossAbbreviation2 = ResourceStrings.Lookup(136870);
            series.MarkerType = MarkerType.None;
            series.XAxis = axisManager.XAxis;
            series.YAxis = axisManager.RightYAxis;
            series.Style = ResourceLookup.GetStyleByName(global::Shared.BarHelper.TrendCrossPointsStyleKey);
            ModelView.CustomSeries.TrendCrossPointsSeries crossSeries = series;
            crossSeries.SetValue(Panel.ZIndexProperty, MarginSize);
            System.Windows.Data.BindingExpressionBase visibilityExpression = crossSeries.SetBinding(UIElement.VisibilityProperty, IndicatorHelpers.CreateBinding(baseLine));
            axisManager.RegionChartControl.Chart.Series.Add(crossSeries);
        }

        /// <summary>
        /// Uses resources 136822 and 136845. Across the three methods, each uses a different pair
        /// of the three resource ids.
        /// </summary>
        private static void AddTertiaryTrendCrossSeries(RegionAxisManager axisManager, ModelView.Models.ViewIndicatorItem baseLine, long seriesId, string key)
        {
            Log.Trace(string.Format(ResourceStrings.Lookup(155083), axisManager != null));
            ModelView.CustomSeries.TrendCrossPointsSeries series = new ModelView.CustomSeries.TrendCrossPointsSeries();
            series.Name = ValuePathFormat + key;
            series.Title = ValuePathFormat + seriesId;
            series.IsHighlightingEnabled = true;
            series.IsTransitionInEnabled = false;
            series.Thickness = 0.50;
            series.BaseLine = baseLine;
            series.IndicatorToCrossAbbreviation1 = ResourceStrings.Lookup(136822);
            series.IndicatorToCrossAbbreviation2 = ResourceStrings.Lookup(136845);
            series.MarkerType = MarkerType.None;
            series.XAxis = axisManager.XAxis;
            series.YAxis = axisManager.RightYAxis;
            series.Style = ResourceLookup.GetStyleByName(global::Shared.BarHelper.TrendCrossPointsStyleKey);
            ModelView.CustomSeries.TrendCrossPointsSeries crossSeries = series;
            crossSeries.SetValue(Panel.ZIndexProperty, MarginSize);
            System.Windows.Data.BindingExpressionBase visibilityExpression = crossSeries.SetBinding(UIElement.VisibilityProperty, IndicatorHelpers.CreateBinding(baseLine));
            axisManager.RegionChartControl.Chart.Series.Add(crossSeries);
        }

        /// <summary>
        /// Creates a TSeries titled by seriesId and named by title, adds its legend item to the
        /// region legend, and binds its title, tooltip and visibility. If the builder enables
        /// legend drag-drop, it also attaches a drag source. The series is returned without being
        /// added to the chart, so callers must add it themselves.
        /// </summary>
        private static TSeries CreateSeries2<TSeries>(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long seriesId, string title) where TSeries : Series, new()
        {
            TSeries series = new TSeries();
            series.Name = title;
            series.IsHighlightingEnabled = true;
            // The Title binding set further down replaces this seriesId text.
            series.Title = seriesId.ToString();
            series.IsTransitionInEnabled = false;
            series.Thickness = 0.50;
            series.ContextMenu = ResourceLookup.GetAxisContextMenu();
            TSeries created = series;
            created.DataContext = indicator;
            created.LegendItemTemplate = ResourceLookup.GetBandTemplate();
            created.LegendItemBadgeTemplate = ResourceLookup.GetIndicatorTemplate();
            // The legend item gets its own DataContext. It therefore keeps the indicator even when
            // a caller later replaces the series DataContext, as AddStackedColumnSeries does.
            created.LegendItem.DataContext = indicator;
            created.LegendItem.ContextMenu = ResourceLookup.GetLegendContextMenu();
            created.LegendItem.Cursor = Cursors.Hand;
            // An empty or null label collapses the series. The visibility binding applied below
            // then supersedes this value.
            System.Windows.Visibility visibility;
            if (!string.IsNullOrEmpty(indicator.Label))
            {
                visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                visibility = System.Windows.Visibility.Collapsed;
            }
            created.Visibility = visibility;
            axisManager.Legend.AddChild(created.LegendItem);
            // The Source is the label string itself, with no path. Title and tooltip therefore
            // take the label's value at the time of this call. The same Binding object is applied
            // to both properties.
            System.Windows.Data.Binding labelBinding = new Binding();
            labelBinding.Mode = BindingMode.OneWay;
            labelBinding.Source = indicator.Label;
            System.Windows.Data.Binding binding = labelBinding;
            System.Windows.Data.BindingExpressionBase titleExpression = created.SetBinding(Series.TitleProperty, binding);
            System.Windows.Data.BindingExpressionBase toolTipExpression = created.SetBinding(Series.ToolTipProperty, binding);
            System.Windows.Data.BindingExpressionBase visibilityExpression = created.SetBinding(UIElement.VisibilityProperty, IndicatorHelpers.CreateBinding(indicator));
            if (builder.EnableLegendDragDrop)
            {
                // GetSeriesContext can return a fallback instead of a real handler. The
                // null-conditional access and the null check below mean the legend item is simply
                // left without a drag source whenever no drag source is obtained.
                Infragistics.DragDrop.DragSource dragSource = GetSeriesContext<TSeries>(created, indicator, axisManager)?.MoveLegendDragSource;
                if ((object)dragSource != null)
                    created.LegendItem.SetValue(DragDropManager.DragSourceProperty, dragSource);
            }
            return created;
        }

        /// <summary>
        /// Checks its inputs in a fixed order: series, indicator, axis manager, region chart,
        /// chart, the four catcher elements, the view indicator and the view model. The first null
        /// it finds stops the checks and returns the result of CreateSeries for that step's
        /// resource message. Only when all of them are present does it build a
        /// LegendMoveDragHandler.
        /// </summary>
        public static LegendMoveDragHandler GetSeriesContext<TSeries>(TSeries series, IChartIndicator indicator, RegionAxisManager axisManager) where TSeries : Series, new()
        {
            if ((object)series == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155174)); }
            if (indicator == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155187)); }
            if (axisManager == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(154207)); }
            RegionChartControl regionChart = axisManager.RegionChartControl;
            if (regionChart == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155196)); }
            Infragistics.Controls.Charts.XamDataChart chart = regionChart.Chart;
            if ((object)chart == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155257)); }
            System.Windows.FrameworkElement catcher = regionChart.Catcher;
            if ((object)catcher == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155330)); }
            System.Windows.FrameworkElement rightCatcherBottom = regionChart.RightCatcherBottom;
            if ((object)rightCatcherBottom == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155407)); }
            System.Windows.FrameworkElement rightCatcherRight = regionChart.RightCatcherRight;
            if ((object)rightCatcherRight == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155506)); }
            System.Windows.FrameworkElement priceCatcher = regionChart.PriceCatcher;
            if ((object)priceCatcher == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155603)); }
            ModelView.Models.ViewIndicator viewIndicator = indicator.GetViewIndicator();
            if (viewIndicator == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155690)); }
            // The view model must be a ChartViewModel2. Any other type gives a null cast and takes
            // the fallback path.
            ChartViewModel2 viewModel = viewIndicator.ViewModel as ChartViewModel2;
            if (viewModel == null) { return CreateSeries<TSeries>(ResourceStrings.Lookup(155737)); }
            // The selection message identifies the view model, the indicator, its copy, its axis
            // and the region, all of which the drag handler receives.
            IndicatorSelectionMessage message = new IndicatorSelectionMessage(viewModel.Id, indicator.IndicatorId, indicator.Abbreviation, viewIndicator.Indicator.CopyId, indicator.Axis, axisManager.Region);
            return new LegendMoveDragHandler(chart, catcher, rightCatcherBottom, rightCatcherRight, priceCatcher, viewModel, viewIndicator, message);
        }

        private static void PlaceholderColumnSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long seriesId, string title)
        {
        }

        /// <summary>
        /// Builds a stacked column series with two fragments on the indicator's own Y axis and adds
        /// it to the chart. A double-click on either the series or its legend item runs the
        /// indicator properties command.
        /// </summary>
        private static void AddStackedColumnSeries(IndicatorSeriesBuilder builder, RegionAxisManager axisManager, IChartIndicator indicator, long seriesId, string title)
        {
            // The indicator must be a ViewIndicator. The cast result is dereferenced without a
            // check, so any other type throws here.
            ModelView.Models.ViewIndicator viewIndicator = indicator as ModelView.Models.ViewIndicator;
            string name = viewIndicator.Abbreviation;
            // For example, abbreviation "ABC" with CopyId 3 becomes "ABC", then the text of
            // resource 144558, then "3". When CopyId is null the abbreviation is used alone.
            if (viewIndicator.Indicator.CopyId != null)
            {
                name = name + ResourceStrings.Lookup(144558) + viewIndicator.Indicator.CopyId;
            }
            Infragistics.Controls.Charts.StackedColumnSeries columnSeries = CreateSeries2<Infragistics.Controls.Charts.StackedColumnSeries>(builder, axisManager, (IChartIndicator)viewIndicator, seriesId, name);
            // Removes the visibility binding that CreateSeries2 set, so the path-based binding
            // below is the only thing controlling visibility.
            BindingOperations.ClearBinding(columnSeries, System.Windows.UIElement.VisibilityProperty);
            System.Windows.Data.Binding visibilityBinding = new Binding(ResourceStrings.Lookup(95969));
            visibilityBinding.Converter = new BooleanToVisibilityConverter();
            visibilityBinding.FallbackValue = false;
            visibilityBinding.Mode = BindingMode.OneWay;
            visibilityBinding.Source = viewIndicator;
            System.Windows.Data.Binding binding = visibilityBinding;
            System.Windows.Data.BindingExpressionBase visibilityExpression = columnSeries.SetBinding(System.Windows.UIElement.VisibilityProperty, binding);
            System.Windows.DataTemplate footerTemplate = ResourceLookup.GetFooterTemplate();
            object legendTemplate = ResourceLookup.GetLegendDataTemplate();
            columnSeries.LegendItemTemplate = ResourceLookup.GetCandleTemplate();
            columnSeries.Tag = footerTemplate;
            // The series DataContext becomes the legend data template object, replacing the
            // indicator set by CreateSeries2. The legend item keeps the indicator.
            columnSeries.DataContext = legendTemplate;
            columnSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            columnSeries.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            columnSeries.LegendItem.SetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty, ViewCommands.IndicatorProperties);
            columnSeries.LegendItem.SetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty, indicator);
            columnSeries.MarkerType = MarkerType.None;
            columnSeries.XAxis = axisManager.XAxis;
            // GetOrCreateYAxis supplies the indicator's own Y axis instead of the shared right
            // axis that the trend-cross series use.
            columnSeries.YAxis = axisManager.GetOrCreateYAxis(indicator);
            // The items source path is the text of resource 155804 formatted with seriesId. It is
            // resolved against the series DataContext assigned above.
            System.Windows.Data.BindingExpression itemsSourceExpression = columnSeries.SetBinding(global::Infragistics.Controls.Charts.Series.ItemsSourceProperty, string.Format(ResourceStrings.Lookup(155804), seriesId));
            // The first fragment is added to the series collection first and so is drawn as the
            // lower stack; swapping the two Add calls at the end reverses the stacking order.
            System.ValueTuple<System.Windows.Media.SolidColorBrush, double> firstStyle = GetFragmentBrushAndOpacity(viewIndicator, ResourceStrings.Lookup(155869));
            System.Windows.Media.SolidColorBrush brush = firstStyle.Item1;
            double opacity = firstStyle.Item2;
            Infragistics.Controls.Charts.StackedFragmentSeries firstFragment = new StackedFragmentSeries();
            firstFragment.ValueMemberPath = ResourceStrings.Lookup(155890);
            firstFragment.Title = ResourceStrings.Lookup(155899);
            firstFragment.Brush = brush;
            firstFragment.Opacity = opacity;
            Infragistics.Controls.Charts.StackedFragmentSeries lowerFragment = firstFragment;
            System.ValueTuple<System.Windows.Media.SolidColorBrush, double> secondStyle = GetFragmentBrushAndOpacity(viewIndicator, ResourceStrings.Lookup(155920));
            brush = secondStyle.Item1;
            opacity = secondStyle.Item2;
            Infragistics.Controls.Charts.StackedFragmentSeries secondFragment = new StackedFragmentSeries();
            secondFragment.ValueMemberPath = ResourceStrings.Lookup(155941);
            secondFragment.Title = ResourceStrings.Lookup(155946);
            secondFragment.Brush = brush;
            secondFragment.Opacity = opacity;
            Infragistics.Controls.Charts.StackedFragmentSeries upperFragment = secondFragment;
            columnSeries.Series.Add(lowerFragment);
            columnSeries.Series.Add(upperFragment);
            axisManager.RegionChartControl.Chart.Series.Add(columnSeries);
        }

        /// <summary>
        /// Looks up the indicator item whose abbreviation matches and reads the brush colour and
        /// opacity from its resolved style. If no item matches or no style is found, it returns
        /// gray at opacity 1.
        /// </summary>
        private static System.ValueTuple<System.Windows.Media.SolidColorBrush, double> GetFragmentBrushAndOpacity(ModelView.Models.ViewIndicator indicator, string abbreviation)
        {
            // SingleOrDefault returns null when nothing matches, but throws if two items share the
            // same abbreviation.
            ModelView.Models.ViewIndicatorItem item = indicator.IndicatorItems.SingleOrDefault((System.Func<ModelView.Models.ViewIndicatorItem, bool>)
                delegate (ModelView.Models.ViewIndicatorItem candidate)
                {
                    return candidate.Abbreviation == abbreviation;
                });
            if (item != null)
            {
                System.Windows.Style style = ResolveItemStyle(item, abbreviation);
                if ((object)style != null)
                {
                    // A new SolidColorBrush is built from the style's brush colour, so each
                    // fragment gets its own brush instance.
                    return new System.ValueTuple<System.Windows.Media.SolidColorBrush, double>(new SolidColorBrush(StyleExtensions.GetStyleColor(style, global::Infragistics.Controls.Charts.Series.BrushProperty)), StyleExtensions.GetStyleDouble(style, System.Windows.UIElement.OpacityProperty));
                }
            }
            return new System.ValueTuple<System.Windows.Media.SolidColorBrush, double>(Brushes.Gray, 1);
        }
    }
}
