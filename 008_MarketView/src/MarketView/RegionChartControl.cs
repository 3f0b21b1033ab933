using System;
using System.Windows;
using Infragistics.Controls.Charts;
using ModelView.Controls;

namespace MarketView
{
    /// <summary>
    /// One region (pane) of a chart: its data chart, the canvases drawn over it and the refreshes
    /// its owner asks for.
    /// </summary>
    internal interface RegionChartControl : ChartControl, IDisposable
    {
        XamDataChart Chart { get; }

        /// <summary>
        /// The element that catches the mouse over the region.
        /// </summary>
        FrameworkElement Catcher { get; }

        /// <summary>
        /// The elements that catch the mouse under and beside the right axis, and over the price
        /// axis.
        /// </summary>
        FrameworkElement RightCatcherBottom { get; }

        FrameworkElement RightCatcherRight { get; }

        FrameworkElement PriceCatcher { get; }

        AnnotationsCanvas AnnotationCanvas { get; }

        bool IsVisible { get; }

        void SetCategoryStyleHandling(bool value);

        void RefreshLayout();

        void RefreshOverlays();

        void RefreshRegions(bool redraw, bool refreshAnnotations);

        void Redraw();

        void RecreateStrikePriceWindows();

        void UpdateRegionsAndCrosshair(double? mouseX);
    }
}
