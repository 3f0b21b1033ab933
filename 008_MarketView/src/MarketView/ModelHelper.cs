/*
 * Lets the user drag a chart's legend entry onto parts of the chart view so an indicator can be
 * moved to another region or axis. LegendMoveDragHandler builds one DragSource when it is
 * constructed and carries a LegendViewState as its data object. At drag start it shows drop panels
 * based on the view model's indicators and fills the state's Items from the matching chart series.
 * On drop it resolves the target region and axis, writes them into the carried message and sends
 * it through the messenger; drop and drag end both hide the panels again. ChartLineLink only pairs
 * a CustomLine2 with a link type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Infragistics.Controls.Charts;
using Infragistics.DragDrop;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.Views;
using Shared;
using Utility.Helpers;
using Utility.Wpf.Helpers;

namespace MarketView
{
    /// <summary>
    /// Plain holder with no behaviour; both properties read and write their backing fields
    /// directly.
    /// </summary>
    sealed class ChartLineLink
    {
        private CustomLine2 _line;
        private Shared.CustomLineLinkType _linkType;

        public ChartLineLink()
        {
        }

        public CustomLine2 Line
        {
            get
            {
                return _line;
            }
            set
            {
                _line = value;
            }
        }

        public Shared.CustomLineLinkType LinkType
        {
            get
            {
                return _linkType;
            }
            set
            {
                _linkType = value;
            }
        }
    }

   sealed class LegendMoveDragHandler {
       private readonly ChartViewModel2 _chartSimpleViewModel;
       private readonly XamDataChart _chart;
       private readonly FrameworkElement _fieldSelectIndicatorLeft;
       private readonly FrameworkElement _fieldSelectIndicatorRight;
       private readonly FrameworkElement _panelDragDisplayHeader;
       private readonly FrameworkElement _hintsPanel;
       private readonly DragSource _moveLegendDragSource;
       public LegendMoveDragHandler(XamDataChart xamDataChart, FrameworkElement panelDragDisplayHeader, FrameworkElement fieldSelectIndicatorRight,
           FrameworkElement hintsPanel, FrameworkElement fieldSelectIndicatorLeft, ChartViewModel2 chartSimpleViewModel, ViewIndicator viewIndicator,
           IndicatorSelectionMessage dropMessage) {
           _chart = xamDataChart;
           _fieldSelectIndicatorRight = fieldSelectIndicatorRight;
           _fieldSelectIndicatorLeft = fieldSelectIndicatorLeft;
           _panelDragDisplayHeader = panelDragDisplayHeader;
           _hintsPanel = hintsPanel;
           _chartSimpleViewModel = chartSimpleViewModel;

           // This one state object is reused by every drag from this source; Items starts empty
           // and is replaced at each drag start.
           var data = new LegendViewState {
               Items = new List<LegendItemEntry>(),
               ViewIndicator = viewIndicator,
               SourceChart = _chart,
               Message = dropMessage
           };
           _moveLegendDragSource = GetMoveLegendDragSource(data);
       }
       public DragSource MoveLegendDragSource {
           get {
               return _moveLegendDragSource;
           }
       }
       private DragSource GetMoveLegendDragSource(LegendViewState dragData) {
           var source = new DragSource();

           source.IsDraggable = true;
           source.DragTemplate = ResourceLookup.GetOhlcTemplate();
           source.DataObject = dragData;
           // Only drop targets listening on this channel key accept the drag.
           source.DragChannels.Add(ResourceStrings.Lookup(151945));
           source.DragStart += (s, e) => {
               // Views that are part of a tiled tab cancel here, before any panel is made visible,
               // so nothing has to be restored.
               if (_chartSimpleViewModel.IsPartOfTiledTab) {
                   e.Cancel = true;
                   return;
               }
               _panelDragDisplayHeader.Visibility = Visibility.Visible;
               var hasChartIndicator = _chartSimpleViewModel.Indicators.IsAny(i => {
                   return i.Region == Region.Middle && i.GetIsValidForView(_chartSimpleViewModel);
               });
               // The left panel appears only when no valid indicator already sits in the legend
               // region. The right panel appears when a valid middle-region indicator exists;
               // otherwise the hints panel is shown instead.
               if (_chartSimpleViewModel.Indicators.IsNone(i => i.Region == Region.Legend && i.GetIsValidForView(_chartSimpleViewModel))) {
                   _fieldSelectIndicatorLeft.Visibility = Visibility.Visible;
               }
               if (hasChartIndicator) {
                   _fieldSelectIndicatorRight.Visibility = Visibility.Visible;
               }
               else {
                   _hintsPanel.Visibility = Visibility.Visible;
               }
               var data = e.Data as LegendViewState;
               // Each chart item of the indicator contributes every series of the source chart
               // that IsSeriesMatch accepts, so one item matching two series yields two legend
               // entries.
               var allSeries = data.ViewIndicator.IndicatorItems.Where(i => i.IsChart)
                   .SelectMany(i => data.SourceChart.Series.Where(s => IsSeriesMatch(s, i)));
               data.Items = allSeries.Select(s => new LegendItemEntry {
                   BadgeTemplate = s.LegendItemBadgeTemplate,
                   Name = s.Title?.ToString(),
                   Series = new SeriesStyle(s),
               })
               .ToList();
           };
           // The message is sent only when a region is found; a drop that resolves to Region.None
           // still hides the panels but sends nothing.
           source.Drop += (s, e) => {
               var data = e.Data as LegendViewState;
               RestoreVisualsInDropTarget();
               var targetRegion = GetDropRegion(e.DropTarget);
               if (targetRegion != Region.None) {
                   data.Message.TargetRegion = targetRegion;
                   data.Message.TargetAxis = GetTargetAxis(e.DropTarget, data.ViewIndicator.Axis);
                   Utility.Messaging.Messenger.Default.Send(data.Message);
               }
           };
           source.DragEnd += (s, e) => {
               RestoreVisualsInDropTarget();
           };
           source.DragCancel += (s, e) => {
               if(e.DropTarget.FindParent<ChartSimpleView>()==null)
                   e.Cancel = true;
           };
           // DragOver shows and DragLeave hides the ChartIndicatorDragDisplay tied to the element
           // under the pointer, if that element has one.
           source.DragLeave += (s, e) => {
               DisplayChartIndicatorDragDisplay(e.DropTarget, false);
           };
           source.DragOver += (s, e) => {
               DisplayChartIndicatorDragDisplay(e.DropTarget, true);
           };
           return source;
       }
       /// <summary>
       /// Hides each panel's drag display and collapses the panel itself; runs on drop and again on
       /// drag end.
       /// </summary>
       private void RestoreVisualsInDropTarget() {
           DisplayChartIndicatorDragDisplay(_panelDragDisplayHeader, false);
           _panelDragDisplayHeader.Visibility = Visibility.Collapsed;
           DisplayChartIndicatorDragDisplay(_fieldSelectIndicatorRight, false);
           _fieldSelectIndicatorRight.Visibility = Visibility.Collapsed;
           DisplayChartIndicatorDragDisplay(_hintsPanel, false);
           _hintsPanel.Visibility = Visibility.Collapsed;
           DisplayChartIndicatorDragDisplay(_fieldSelectIndicatorLeft, false);
           _fieldSelectIndicatorLeft.Visibility = Visibility.Collapsed;
       }
       /// <summary>
       /// Checks run in order: the left indicator panel maps to Legend; then any ChartPanel
       /// ancestor supplies its own region; then the enclosing ChartSimpleView picks the nearest
       /// region, told whether the target is anything other than the header panel. For example, a
       /// drop on the header panel with no ChartPanel ancestor calls FindNearestRegion(false).
       /// </summary>
       private Region GetDropRegion(UIElement dropTarget) {
           if (dropTarget == _fieldSelectIndicatorLeft) {
               return Region.Legend;
           }
           var isRightPanel = dropTarget != _panelDragDisplayHeader;

           var chartIndicatorViewDisplay = dropTarget?.FindParent<ChartPanel>();
           if (chartIndicatorViewDisplay != null) {
               return chartIndicatorViewDisplay.ChartRegion;
           }

           var chartSimpleView = dropTarget?.FindParent<ChartSimpleView>();
           if (chartSimpleView == null) {
               return Region.None;
           }
           return chartSimpleView.FindNearestRegion(isRightPanel);
       }
       /// <summary>
       /// Falls back to the indicator's own axis when the target has no display or the display has
       /// no axis value.
       /// </summary>
       private AxisType GetTargetAxis(UIElement element, AxisType axis) {
           var axisDisplayIndicator = GetDisplay(element);
           var displayAxis = axisDisplayIndicator?.Axis;
           return displayAxis.HasValue ? displayAxis.Value : axis;
       }
       private void DisplayChartIndicatorDragDisplay(UIElement target, bool isDisplaying) {
           var display = GetDisplay(target);
           if (display != null) {
               display.Visibility = isDisplaying ? Visibility.Visible : Visibility.Collapsed;
               display.UpdateDisplay();
           }
       }

       /// <summary>
       /// For a chart, the display is searched among the children of the chart's parent Panel; for
       /// a Grid, among the grid's own children. Any other element, including null, yields null
       /// because type patterns never match null.
       /// </summary>
       private static ChartIndicatorDragDisplay GetDisplay(UIElement dropTarget) {
           ChartIndicatorDragDisplay display;
           switch (dropTarget) {
               case XamDataChart chart:
                   display = (chart.Parent as System.Windows.Controls.Panel)
                       ?.FindFirstChild<ChartIndicatorDragDisplay>();
                   break;
               case System.Windows.Controls.Grid grid:
                   display = grid.FindFirstChild<ChartIndicatorDragDisplay>();
                   break;
               default:
                   display = null;
                   break;
           }
           return display;
       }

       /// <summary>
       /// A SeriesIndex of -1 matches on the hash text alone, whether or not the series is visible.
       /// Any other index needs the qualified abbreviation as tag and a visible series. A tag that
       /// is not a string becomes null here and can only match a null right-hand side.
       /// </summary>
       internal static bool IsSeriesMatch(Series series, ViewIndicatorItem indicatorItem) {
           if (indicatorItem.SeriesIndex == -1) {
               return series.Tag as string == indicatorItem.AbbreviationHash.ToString();
           }

           return series.Tag as string == IndicatorHelpers.GetQualifiedAbbreviation(indicatorItem) && series.IsVisible;
       }
   }
}
