/*
 * Exposes parts of a chart view (the data chart, its drawing and annotation canvases, legend and
 * several chartView grids) and places annotation blocks on the drawing canvas. PositionAnnotation
 * finds the block for an indicator and picks a corner or a custom point from the indicator's
 * PositionCriteria. It records the chosen corner on the host, then calls RefreshAnnotationGroups
 * so that blocks sharing a corner are arranged together. GetStrengthOffset supplies the vertical
 * gap kept clear in a corner, and PositionAlongBars picks the top or bottom right corner from
 * where the last bar sits.
 */
using System;
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Infragistics.Controls.Charts;
    using ModelView.Controls;
    using ModelView.CustomSeries;
    using ModelView.Models;
    using ModelView.Views;
    using Shared;

    internal sealed partial class ChartPanel : UserControl
    {
        public RegionAxisManager ChartRegionModel
        {
            get { return chartRegionModel; }
        }

        public ChartViewModel2 ViewModel
        {
            get { return viewModel; }
        }

        public XamDataChart Chart
        {
            get { return DataChart; }
        }

        /// <summary>
        /// Returns the regions container grid of chartView; the next three properties likewise
        /// return chartView's items, dashboard container and toolbar grids.
        /// </summary>
        public FrameworkElement Catcher
        {
            get { return chartView.RegionsContainerGrid; }
        }

        public FrameworkElement RightCatcherRight
        {
            get { return chartView.ItemsGrid; }
        }

        public FrameworkElement RightCatcherBottom
        {
            get { return chartView.DashboardContainerGrid; }
        }
        public FrameworkElement PriceCatcher
        {
            get { return chartView.ToolbarGrid; }
        }

        public TextBlock SeriesCurrentDateTime
        {
            get { return SeriesCurrentDateTimeBlock; }
        }

        public Canvas DrawingCanvas
        {
            get { return drawingCanvas; }
        }

        /// <summary>
        /// Always false; there is no setter.
        /// </summary>
        public bool AutoFitControls { get { return false; } }

        public AnnotationsCanvas AnnotationCanvas
        {
            get { return AnnotationsLayer; }
        }

        public CustomLegend Legend
        {
            get { return LegendControl; }
        }

        /// <summary>
        /// Converts the current mouse X over the plot grid into a category axis value for the part
        /// of the data currently shown.
        /// </summary>
        public double? GetRegionPosition()
        {
            var p = Mouse.GetPosition(plotGrid);
            // The vertical coordinate is not checked; only a pointer outside the plot grid's width
            // yields null.
            if (p.X.IsBetween(0d, plotGrid.ActualWidth))
            {
                // The window rect carries the current zoom and pan, the viewport rect the pixel
                // area, and the inversion flag flips direction, so the same pixel maps to
                // different axis values as the user zooms.
                var sp = new ScalerParams(DataChart.WindowRect, DataChart.ViewportRect, CategoryAxis.IsInverted);
                return CategoryAxis.GetUnscaledValue(p.X, sp);
            }
            return null;
        }

        private bool ToolTipInChartHorizontally
        {
            get { return toolTipInChartHorizontally; }
            set { toolTipInChartHorizontally = value; }
        }

        private bool ToolTipInChartVertically
        {
            get { return toolTipInChartVertically; }
            set { toolTipInChartVertically = value; }
        }
      
        /// <summary>
        /// Canvas.Left and Canvas.Top are attached properties, so they move d only while it is a
        /// child of a Canvas.
        /// </summary>
        private void SetCanvasPosition(DependencyObject d, double x, double y)
        {
            d.SetValue(Canvas.LeftProperty, x);
            d.SetValue(Canvas.TopProperty, y);
        }

        /// <summary>
        /// Updates the position of annotation block based on the model 
        /// </summary>
        private void PositionAnnotation(IIndicatorHost d, IChartIndicator sb)
        {
            var filter = new IndicatorFilter();
            filter.Indicator = sb;
            var canvas = chartRegionModel.RegionChartControl.DrawingCanvas;
            
            // Only the first gauge on the drawing canvas that matches the indicator is
            // moved; when none matches, nothing is placed and groups are not refreshed.
            var ab = canvas.Children.OfType<UserControl>().FirstOrDefault(filter.IsIndicatorMatch);
            
            if (ab == null)
                return;

            var marginFromTop = 0d;
            // Only the four fixed corners reserve a strength offset up front; Custom and Undefined
            // start at zero, and the along-bars path computes its own.
            if (filter.Indicator.PositionCriteria != PositionCriteria.Undefined &&
                filter.Indicator.PositionCriteria != PositionCriteria.Custom)
                marginFromTop = GetStrengthOffset(filter.Indicator.PositionCriteria);

            // Right edge less the block's width, right margin and a 20 pixel gap; e.g. canvas 800,
            // block 150, right margin 10 gives 620.
            var CanvasWidth = canvas.ActualWidth - ab.ActualWidth - ab.Margin.Right - 20d;
            var CanvasHeight = canvas.ActualHeight - ab.ActualHeight - ab.Margin.Bottom;
            // Records the requested criteria first; PositionAlongBars may overwrite it with the
            // corner it actually picks.
            d.ActualPosition = filter.Indicator.PositionCriteria;

            switch (filter.Indicator.PositionCriteria)
            {
                case PositionCriteria.LeftTop:
                    SetCanvasPosition(ab, 0, 0 + marginFromTop);
                    break;
                case PositionCriteria.RightTop:
                    SetCanvasPosition(ab, CanvasWidth, 0 + marginFromTop);
                    break;
                case PositionCriteria.LeftBottom:
                    // Bottom corners subtract the offset to lift the block above the strength
                    // bars; e.g. canvas height 400, block 60, bottom margin 0, offset 24 gives a
                    // top of 316.
                    SetCanvasPosition(ab, 0, CanvasHeight - marginFromTop);
                    break;
                case PositionCriteria.RightBottom:
                    SetCanvasPosition(ab, CanvasWidth, CanvasHeight - marginFromTop);
                    break;
                case PositionCriteria.Custom:
                    // PositionX and PositionY are fractions of the parent canvas size and mark the
                    // block's centre; e.g. 0.5 on an 800 wide canvas with a 150 wide block gives a
                    // left of 325.
                    if ((filter.Indicator.PositionX != 0.0) || (filter.Indicator.PositionY != 0.0))
                    {
                        SetCanvasPosition(ab,
                                          filter.Indicator.PositionX*
                                          ((ab.Parent as Canvas).ActualWidth) -
                                          ab.ActualWidth/2,
                                          filter.Indicator.PositionY*
                                          ((ab.Parent as Canvas).ActualHeight) -
                                          ab.ActualHeight/2);
                    }
                    else
                    {
                        // Both fractions at zero count as no custom point, so the block is placed
                        // like an Undefined one.
                        PositionAlongBars(d, ab, marginFromTop, CanvasWidth, CanvasHeight);
                    }
                    break;
                case PositionCriteria.Undefined:
                    PositionAlongBars(d, ab, marginFromTop, CanvasWidth, CanvasHeight);
                    break;
            }
            // Runs after every placement so that blocks now sharing a corner are rearranged.
            RefreshAnnotationGroups();
        }
        //Автоматически выставляет lineAnnotation повыше, либо пониже в зависимости от близости баров
        private void PositionAlongBars(IIndicatorHost d, UserControl ab, double marginFromTop, double canvasWidth, double canvasHeight)
        {
            // With no valid bars the margin stays zero and the block goes to the top right with no
            // offset, keeping the ActualPosition the caller set.
            var margin = 0d;
            var bars = viewModel.ViewBars;
            
            var annotationBars = bars.Where(DelegateCache.Instance.IsBarValid).ToList();
            if (annotationBars.IsAny())
            {
                // Compares the last bar's high with the range of all valid bars; e.g. max 110, min
                // 90, last high 108 gives 2 < 18, so the bars sit near the top and the block goes
                // to the bottom. A tie goes to the top.
                var lastBarHigh = annotationBars.Last().High;
                var max = annotationBars.Max<IBar>(DelegateCache.Instance.GetBarHighValue);
                var min = annotationBars.Min<IBar>(DelegateCache.Instance.GetBarLowValue);
                //если бары находятся ближе к верху canvas
                if (Math.Abs(lastBarHigh - max) < Math.Abs(lastBarHigh - min))
                {
                    // The incoming marginFromTop is replaced here by the offset for the corner
                    // actually chosen.
                    marginFromTop = GetStrengthOffset(PositionCriteria.RightBottom);
                    d.ActualPosition = PositionCriteria.RightBottom;
                    margin = canvasHeight - marginFromTop;
                }
                else
                {
                    marginFromTop = GetStrengthOffset(PositionCriteria.RightTop);
                    d.ActualPosition = PositionCriteria.RightTop;
                    margin += marginFromTop;
                }
            }
            // Horizontally the block always goes to the right edge computed by the caller.
            SetCanvasPosition(ab, canvasWidth, margin);
        }
        private void RefreshAnnotationGroups()
        {
            // The grouping works on this panel's DrawingCanvas and every UserControl on it, not
            // only the block just placed.
            var grouping = new CriteriaGrouping();
            grouping.Owner = this;
            grouping.LayoutCanvas = DrawingCanvas;

            var annotationsBlocks = grouping.LayoutCanvas.Children.OfType<UserControl>();

            if(annotationsBlocks.IsNone())
                return;

            //фильтрация AnnotationBlockми по позиции
            grouping.PositionsByCriteria = annotationsBlocks
                .GroupBy(DelegateCache.Instance.GetActualPosition)
                .Where(DelegateCache.Instance.IsNotNeutralCriteria)
                .ToDictionary(
                    DelegateCache.Instance.GetGroupPositionCriteria, DelegateCache.Instance.ToGroupList);

            // Only corners accepted by HasMultiplePositions are arranged; if none are, nothing
            // moves.
            var corners = grouping.PositionsByCriteria.Keys.Where(grouping.HasMultiplePositions);

            if(corners.IsNone()) 
                return;

            corners.ForEach(grouping.ArrangePositions);
        }

        ///<summary>
        ///Finds proper header margin based on indicator params
        /// </summary>
        /// <param name="corner">
        ///A <see cref="PositionCriteria"/> corner the annotation block is placed in
        /// </param>
        /// <returns>
        /// A <see cref="System.Double"/> Suitable header margin of Annotation block, if there is no miniChart it will return big margins
        /// </returns>
        private double GetStrengthOffset(PositionCriteria corner)
        {
            // Used as the gap in top corners when the indicator's style gives no bar height,
            // leaving room for the header and its close button.
            var topGap = 20; // если окажется, что нет миниЧарта - нужен нормальный отступ для хедера c закрывающей кнопкой
            var indicatorItem = viewModel.Indicators
                .SelectMany(a => a.IndicatorItems)
                .FirstOrDefault(a => a.ViewModelObject is DataModel.Line || a.ViewModelObject is DataModel.Column); // берем первый попавшийся индикатор
            // Only the first indicator item found is looked at; if it is absent or not in the
            // Main region, no offset is reserved.
            if (indicatorItem == null || indicatorItem.Parent.Region != Region.Main)
                return 0;

            var indicator = indicatorItem.ViewModelObject as DataModel.Line;

            // A Column item, as opposed to a Line, reserves only the plain top gap.
            if (indicator == null)
                return corner == PositionCriteria.RightTop || corner == PositionCriteria.LeftTop ? topGap : 0;

            Style panelStyle;
            // An empty style or one that does not parse also falls back to the plain top gap.
            if ((string.IsNullOrEmpty(indicator.Style))
                || (
                       (panelStyle = indicator.Style.ParseStyleOrDefault(null)) == null
                   )
                )
            {
                return corner == PositionCriteria.RightTop || corner == PositionCriteria.LeftTop ? topGap : 0;
            }
            // The bar height and bar position are read from the Line's style properties for
            // TriStateStrengthSeries.
            var barheight = StyleExtensions.GetStyleDouble(panelStyle, TriStateStrengthSeries.BarHeightProperty);
            var position = StyleExtensions.GetTriStatePosition(panelStyle, TriStateStrengthSeries.PositionProperty);

            switch (position)
            {
                case TriStatePosition.Stretch:
                    return 0;
                case TriStatePosition.Bottom:
                    return (corner == PositionCriteria.RightBottom || corner == PositionCriteria.LeftBottom) ? barheight : 0;
                case TriStatePosition.Top:
                    return (corner == PositionCriteria.RightTop || corner == PositionCriteria.LeftTop) ? barheight : 0;
                case TriStatePosition.BottomWithStrength:
                    // The WithStrength variants reserve three bar heights on their side; e.g. bar
                    // height 8 with TopWithStrength in RightTop gives 24, and 0 in any bottom
                    // corner. The Stretch variants reserve nothing.
                    return (corner == PositionCriteria.RightBottom || corner == PositionCriteria.LeftBottom) ? 3 * barheight : 0;
                case TriStatePosition.TopWithStrength:
                    return (corner == PositionCriteria.RightTop || corner == PositionCriteria.LeftTop) ? 3 * barheight : 0;
                case TriStatePosition.StretchWithStrength:
                    return 0;
                default:
                    return 0;
            }
        }
    }
}
