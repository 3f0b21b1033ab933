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
