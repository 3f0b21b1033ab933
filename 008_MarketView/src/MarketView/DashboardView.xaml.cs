/*
 * Lays out indicator gauges, the Viewbox-wrapped children of a drawing canvas, in one centered row
 * of equal squares, and lets the user drag them with the mouse. It also shows a date that follows
 * the chart crosshair or falls back to the newest primary date. The host view model is read from
 * DataContext on load or in ApplySize, and the crosshair methods return early until it is set.
 * Releasing a drag re-arranges in frozen mode, which renumbers DashboardOrder from the on-screen
 * positions and marks the portfolio dirty. Collapse state and height are kept in fields, so a
 * collapsed dashboard can later restore its height.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using ModelView.ViewModels;
using Utility.Helpers;
using ModelView.Features.ChartSimple;
using Utility.Wpf.Controls;
using System.Windows.Media;
using ModelView.Models;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal sealed partial class DashboardView : UserControl, ChartControl
    {
        /// <summary>
        /// Gap in device-independent pixels between neighbouring gauges, used both when sizing the
        /// row and when stepping to the next gauge's left edge.
        /// </summary>
        private static readonly double _space = 4;

        #region Fields

        /// <summary>
        /// Defaults to false; a change refreshes the shown date and gauges and marks the portfolio
        /// dirty through UpdateChartView(false), which does not capture the height.
        /// </summary>
        public static readonly DependencyProperty FollowCrosshairProperty =
            DependencyProperty.Register("FollowCrosshair", typeof(bool), typeof(DashboardView), new PropertyMetadata(false, OnFollowCrosshairChanged));
        public bool FollowCrosshair
        {
            get { return (bool)GetValue(FollowCrosshairProperty); }
            set { SetValue(FollowCrosshairProperty, value); }
        }

        private static void OnFollowCrosshairChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DashboardView)d).FollowCrosshairChanged();
        }
        private void FollowCrosshairChanged()
        {
            UpdateCrosshairDate();
            UpdateChartView(false);
        }

        ChartSimpleView _view;
        Point _last;
        ChartViewModel2 _host;
        bool _dashboardCollapsed;
        /// <summary>
        /// Holds the height to restore on expand until SetDashboardLayout or UpdateChartView(true)
        /// replaces it.
        /// </summary>
        double _dashboardHeight = ChartSimpleView2.DefaultDashboardHeight;

        #endregion

        public DashboardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts only when following the crosshair with a known host; a null crosshair date makes
        /// UpdateCrosshairDate fall back to the newest primary date.
        /// </summary>
        public void ClearCrosshair()
        {
            if (!FollowCrosshair || _host == null)
            {
                return;
            }
            _host.CrosshairDate = null;
            UpdateCrosshairDate();
        }

        public Canvas DrawingCanvas { get { return drawingCanvasControl; } }
        public bool AutoFitControls { get { return true; } }

        /// <summary>
        /// False as soon as any Viewbox-wrapped indicator host holds a bull/bear or AI outlook
        /// indicator; other canvas children are ignored.
        /// </summary>
        public bool AllowFollowCrossHair
        {
            get
            {
                return !DrawingCanvas.Children.OfType<Viewbox>()
                    .Select(group => group.Child).OfType<IIndicatorHost>()
                    .IsAny(eachChild => eachChild.Indicator.IsBullBear() || eachChild.Indicator.IsAIOutlook());
            }
        }

        /// <summary>
        /// Collapsing sets the grid height to zero but still stores the given height, so
        /// HandleLoaded can restore it once expanded.
        /// </summary>
        internal void SetDashboardLayout(bool dashboardCollapsed, double dashboardHeightIfNotCollapsed)
        {
            if (dashboardCollapsed)
            {
                ContentGrid.Height = 0;
            }
            else
            {
                ContentGrid.Height = dashboardHeightIfNotCollapsed;
            }
            this._dashboardCollapsed = dashboardCollapsed;
            this._dashboardHeight = dashboardHeightIfNotCollapsed;
        }

        public Grid TheContent
        {
            get { return ContentGrid; }
        }

        public bool DashboardCollapsed
        {
            get { return _dashboardCollapsed; }
            private set { this._dashboardCollapsed = value; }
        }
        public double DashboardHeight
        {
            get { return _dashboardHeight; }
            private set { this._dashboardHeight = value; }
        }

        /// <summary>
        /// Counts every canvas child, not only Viewbox-wrapped gauges.
        /// </summary>
        public int GaugeCount
        {
            get { return DrawingCanvas.Children.Count; }
        }

        public Canvas CrosshairCanvas
        {
            get { throw new InvalidOperationException(); }
        }
        internal void InvalidateCanvasLayout()
        {
            DrawingCanvas.Children.Clear();
        }
        internal void SetButtonVisibility(bool hideButtons)
        {
            CloseButton.Visibility = hideButtons ? Visibility.Hidden : Visibility.Visible;
            FollowCheckBox.Visibility = CloseButton.Visibility;
        }
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            _host.OnDashboardClosed();
        }

        /// <summary>
        /// Frozen mode sorts by current Canvas.Left, so the order matches where the user dropped
        /// the gauges; otherwise it sorts by the stored DashboardOrder, and children without an
        /// indicator host keep their left position as key.
        /// </summary>
        private static double GetSortKey(Viewbox viewbox, bool frozen)
        {
            double key = Canvas.GetLeft(viewbox);
            if (!frozen)
            {
                if (viewbox.Child is IIndicatorHost asHost)
                {
                    key = asHost.Indicator.DashboardOrder;
                }
            }
            return key;
        }

        /// <summary>
        /// Returns early when no Viewbox holds a Control, which also covers an empty canvas and
        /// avoids dividing by a zero count. Example: a 400x100 canvas with 3 gauges gives (400-8)/3
        /// = 130.67 per slot, so the side is min(130.67, 100) = 100; the row is 308 wide and starts
        /// at (400-308)/2 = 46, giving lefts of 46, 150 and 254.
        /// </summary>
        internal void ArrangeCache(bool frozen)
        {
            var children = DrawingCanvas.Children.OfType<Viewbox>().OrderBy(each => GetSortKey(each, frozen)).ToList();
            if (children.Select(each => each.Child).OfType<Control>().IsNone())
            {
                return;
            }
            var pixelsPerWidth = (DrawingCanvas.ActualWidth - (children.Count() - 1) * _space) / children.Count();
            var pixels = DrawingCanvas.ActualHeight;
            // The side never exceeds the canvas height and is never below 25, even if the row then
            // overflows; the start position is clamped to 0 below.
            var widthOfItem = Math.Max(25, Math.Min(pixelsPerWidth, pixels));
            var newSize = new Size(widthOfItem * children.Count() + _space * (children.Count() - 1), widthOfItem);
            var midPoint = DrawingCanvas.ActualHeight / 2.0;
            var left = Math.Max(0, (DrawingCanvas.ActualWidth - newSize.Width) / 2.0);
            for (int index = 0; index < children.Count(); index++)
            {
                var each = children[index];
                var theViewBox = each;
                each.Height = widthOfItem;
                theViewBox.Width = widthOfItem;
                var top = midPoint - widthOfItem / 2.0;
                each.SetValue(Canvas.LeftProperty, left);
                // Each gauge is pushed 10 pixels below the vertically centered position.
                each.SetValue(Canvas.TopProperty, top + 10);
                left += each.Width + _space;
                // Numbers start at 1 in left-to-right order, so the next unfrozen arrange
                // reproduces this layout.
                if (frozen)
                {
                    if (each.Child is IIndicatorHost asHost)
                    {
                        asHost.Indicator.DashboardOrder = index + 1;
                    }
                }
            }
            // Continuing from the gauge count, each host indicator with a gauge and a non-null
            // Indicator gets the next number in host list order; this path needs _host to be set.
            if (frozen)
            {
                var i = children.Count();
                foreach (var each in _host.Indicators.Where(indicator => indicator.HasGauge() && indicator.Indicator != null))
                {
                    each.DashboardOrder = ++i;
                }
            }
        }

        public void UpdateChartView(bool updatePortfolio)
        {
            // A successful parent lookup is cached; a null result is not kept, so the next call
            // searches again.
            ChartSimpleView updatedView = _view ?? (_view = this.FindParent<ChartSimpleView>());
            if (updatePortfolio && !_dashboardCollapsed)
            {
                // The height is captured only when saving to the portfolio and only while
                // expanded, so a collapsed dashboard keeps the height to restore.
                _dashboardHeight = ContentGrid.ActualHeight;
            }
            // Runs whether or not the height was captured: any busy state on the parent is cleared
            // and the portfolio is marked dirty.
            updatedView?.ApplyBusyState(false);
            PortfolioViewModel.MarkAsDirty();
        }
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The host is read once the control is loaded; until then the crosshair methods do
            // nothing.
            _host = this.DataContext as ChartViewModel2;
            if (!this._dashboardCollapsed)
            {
                this.ContentGrid.Height = this._dashboardHeight;
            }
        }

        private void HandleCanvasSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-lays out by stored DashboardOrder, so resizing never reorders the gauges.
            ArrangeCache(false);
        }

        internal void UpdateCrosshairDate()
        {
            if (_host == null)
            {
                return;
            }
            // Starting from MaxValue means that without a usable crosshair date the clamp below
            // picks the newest primary date.
            var date = DateTime.MaxValue;
            if (_host.DashboardFollowsCrosshair)
            {
                var crosshairDate = _host.CrosshairDate;
                // The crosshair date is used only in ShowAll or VerticalOnly mode; other modes
                // fall back to the newest date.
                if (crosshairDate.HasValue && _host.CrosshairMode.In(CrosshairMode.ShowAll, CrosshairMode.VerticalOnly))
                {
                    date = crosshairDate.Value;
                }
            }
            // if crosshairDate is null then use newest
            if (date.Ticks > _host.PrimaryDurationNewest.Ticks)
            {
                date = _host.PrimaryDurationNewest;
            }
            DateText.Text = date.ToString(_host.DateFormat);
            // Every gauge gets the same date, so all of them show values for the date in DateText.
            foreach (var gauge in DrawingCanvas.Children.OfType<Viewbox>().Select(each => each.Child).OfType<IIndicatorHost>())
            {
                gauge.SetLastUpdate(date);
            }
        }

        /// <summary>
        /// Only FrameworkElement items get the drag handlers, but the row is re-arranged in every
        /// case.
        /// </summary>
        private void ApplyShiftFlexToItemIfNeedBe(object sender, DependencyObject item)
        {
            var asFrameworkElement = item as FrameworkElement;
            if (asFrameworkElement != null)
            {
                asFrameworkElement.MouseLeftButtonDown += HandleChildMouseLeftButtonDown;
                asFrameworkElement.MouseMove += HandleChildMouseMove;
                asFrameworkElement.MouseLeftButtonUp += HandleChildMouseLeftButtonUp;
            }
            ArrangeCache(false);
        }
        /// <summary>
        /// Removes the same three handlers attached above, then re-lays out the remaining gauges.
        /// </summary>
        private void ApplyShiftFlexToItem(object sender, DependencyObject item)
        {
            var asFrameworkElement = item as FrameworkElement;
            if (asFrameworkElement != null)
            {
                asFrameworkElement.MouseLeftButtonDown -= HandleChildMouseLeftButtonDown;
                asFrameworkElement.MouseMove -= HandleChildMouseMove;
                asFrameworkElement.MouseLeftButtonUp -= HandleChildMouseLeftButtonUp;
            }
            ArrangeCache(false);
        }

        private void HandleChildMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var asFrameworkElement = sender as FrameworkElement;
            if (asFrameworkElement != null)
            {
                // The press point is kept in canvas coordinates as the drag origin, and capture
                // keeps move and up events coming even when the pointer leaves the gauge.
                _last = Mouse.GetPosition(DrawingCanvas);
                asFrameworkElement.CaptureMouse();
            }
        }

        private void HandleChildMouseMove(object sender, MouseEventArgs e)
        {
            var asFrameworkElement = sender as FrameworkElement;
            if (asFrameworkElement != null)
            {
                // Moves happen only while this gauge holds capture. The gauge shifts by the delta
                // since the last point and is clamped inside the canvas: on a 400-wide canvas a
                // 100-wide gauge at 290 moved by +30 stops at 300.
                if (Mouse.Captured == asFrameworkElement)
                {
                    var sizeAndPosition = Mouse.GetPosition(DrawingCanvas);
                    var left = Math.Max(
                        0,
                        Math.Min(DrawingCanvas.ActualWidth - asFrameworkElement.ActualWidth,
                        Canvas.GetLeft(asFrameworkElement) + sizeAndPosition.X - _last.X));
                    var top = Math.Max(
                        0,
                        Math.Min(DrawingCanvas.ActualHeight - asFrameworkElement.ActualHeight,
                        Canvas.GetTop(asFrameworkElement) + sizeAndPosition.Y - _last.Y));
                    Canvas.SetLeft(asFrameworkElement, left);
                    Canvas.SetTop(asFrameworkElement, top);
                    // Storing the new point makes each move apply only the incremental delta.
                    _last = sizeAndPosition;
                }
            }
        }
        private void HandleChildMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var asFrameworkElement = sender as FrameworkElement;
            if (asFrameworkElement != null)
            {
                if (Mouse.Captured == asFrameworkElement)
                {
                    // Capture is released before the frozen arrange, which snaps the gauges back
                    // into a row in drop order and saves that order.
                    Mouse.Capture(null);
                    ArrangeCache(true);
                    PortfolioViewModel.MarkAsDirty();
                }
            }
        }

        /// <summary>
        /// Prepares a static report rendering: the report theme is applied, the interactive
        /// controls are hidden and the date is always shown.
        /// </summary>
        internal void ApplySize(double width, double height)
        {
            _host = this.DataContext as ChartViewModel2;
            Themes.ThemeHelper.SetReportTheme(this);

            FollowCheckBox.Visibility = Visibility.Collapsed;
            CloseButton.Visibility = Visibility.Collapsed;
            MiddleBorder.Background = Brushes.Transparent;
            BottomBorder.Visibility = Visibility.Collapsed;

            DateText.Visibility = Visibility.Visible;

            UpdateCrosshairDate();

            // Measuring and arranging at the given size sets the canvas ActualWidth and
            // ActualHeight that ArrangeCache reads.
            this.Measure(new Size(width, height));
            this.Arrange(new Rect(0, 0, width, height));
            ArrangeCache(false);
        }
    }
}
