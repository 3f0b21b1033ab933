using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using MarketView;
using ModelView.Models;
using Shared;

namespace ModelView.Views
{
    /// <summary>
    /// A user-drawn line on a chart region's drawing canvas: the line shape, a thumb on each end of a
    /// selected free line to drag that end, and for a free line the profit calculator popup with the
    /// connector from the popup to the line's end. The control covers the whole canvas; only its
    /// shapes take the mouse. An end dragged with its thumb raises Thumb.DragCompletedEvent, which the
    /// manager handles to store the line.
    /// </summary>
    public sealed class CustomLineControl : Canvas, IDisposable
    {
        private const double ThumbSize = 8d;

        private readonly CustomLineManager manager;
        private readonly Line line = new Line();
        private readonly Line connector = new Line();
        private readonly Thumb thumb1 = new Thumb();
        private readonly Thumb thumb2 = new Thumb();
        private Point endpoint1;
        private Point endpoint2;
        private CustomLineKind kind;
        private Color styleStroke;
        private double styleWidth;
        private DoubleCollection styleDashes;
        private bool isLinked;
        private bool disposed;

        internal CustomLineControl(CustomLineManager manager, double x1, double y1, double x2, double y2, string lineStyle, bool useDefaultColor, bool useDefaultThickness)
        {
            this.manager = manager;
            LineStyle = lineStyle;
            UseDefaultColor = useDefaultColor;
            UseDefaultThickness = useDefaultThickness;
            ReadStyle(lineStyle);

            connector.StrokeThickness = 1d;
            connector.StrokeDashArray = new DoubleCollection { 2d, 2d };
            connector.IsHitTestVisible = false;
            connector.Visibility = Visibility.Collapsed;
            Children.Add(line);
            Children.Add(connector);
            foreach (var thumb in new[] { thumb1, thumb2 })
            {
                thumb.Width = ThumbSize;
                thumb.Height = ThumbSize;
                thumb.Cursor = System.Windows.Input.Cursors.SizeAll;
                thumb.Visibility = Visibility.Collapsed;
                thumb.DragStarted += Thumb_DragStarted;
                thumb.DragDelta += Thumb_DragDelta;
                thumb.DragCompleted += Thumb_DragCompleted;
                Children.Add(thumb);
            }
            ApplyStyle();
            SetEndPoints(x1, y1, x2, y2);
        }

        /// <summary>
        /// True while a line of any chart is dragged by one of its end thumbs or by the line itself.
        /// </summary>
        internal static bool IsAnyCustomLineDragging => CustomLine2.IsAnyDragging;

        internal CustomLine2 Model { get; private set; }

        /// <summary>
        /// The style text the line was made with (its stroke, thickness and dashes).
        /// </summary>
        public string LineStyle { get; }

        public bool UseDefaultColor { get; set; }

        public bool UseDefaultThickness { get; set; }

        public CustomLineKind Kind
        {
            get => kind;
            set
            {
                kind = value;
                UpdateGeometry();
            }
        }

        public Point Endpoint1
        {
            get => endpoint1;
            set
            {
                endpoint1 = value;
                UpdateGeometry();
            }
        }

        public Point Endpoint2
        {
            get => endpoint2;
            set
            {
                endpoint2 = value;
                UpdateGeometry();
            }
        }

        /// <summary>
        /// A linked line follows its link; its ends are not dragged on their own.
        /// </summary>
        public bool IsLinked
        {
            get => isLinked;
            set
            {
                isLinked = value;
                UpdateThumbs();
            }
        }

        /// <summary>
        /// The colour drawn: the chart's custom line colour for a line using the default colour.
        /// </summary>
        public Color Stroke => UseDefaultColor && manager?.ViewModel != null ? manager.ViewModel.CustomLineColor : styleStroke;

        /// <summary>
        /// The thickness drawn: the style's own thickness (at least 1) for a line using the default.
        /// </summary>
        public double LineWidth => UseDefaultThickness ? Math.Max(1d, styleWidth) : styleWidth;

        public double ProfitCalcLeft => Popup != null ? Popup.X : Model?.ProfitCalcLeft ?? DataModel.CustomLine.MARGIN;

        public double ProfitCalcTop => Popup != null ? Popup.Y : Model?.ProfitCalcTop ?? DataModel.CustomLine.MARGIN;

        /// <summary>
        /// The profit calculator of a free line; null for other lines and in report mode.
        /// </summary>
        public LinePopupControl Popup { get; private set; }

        /// <summary>
        /// True when the chart is drawn for a report (printing): nothing is written back.
        /// </summary>
        public bool IsPrint => manager != null && manager.IsReportMode;

        internal void SetModel(CustomLine2 model)
        {
            if (Model != null)
                Model.PropertyChanged -= Model_PropertyChanged;
            Model = model;
            if (model == null)
                return;
            kind = model.Kind;
            model.PropertyChanged += Model_PropertyChanged;
            if (Popup == null && kind == CustomLineKind.Free && !IsPrint)
            {
                Popup = new LinePopupControl(this) { Width = Width, Height = Height };
                Popup.X = model.ProfitCalcLeft;
                Popup.Y = model.ProfitCalcTop;
                Children.Add(Popup);
                var (units, selection) = manager.GetProfitCalcUnits();
                Popup.Currency = manager.ViewModel?.MarketFromSymbol(manager.ViewModel.Symbol)?.Currency ?? Currency.None;
                Popup.SetUnitsAndInvestment(model.ProfitCalcUnits ?? units, model.ProfitCalcUnitsSelection ?? selection);
            }
            RefreshFromModel();
        }

        public void SetEndPoints(double x1, double y1, double x2, double y2)
        {
            endpoint1 = new Point(x1, y1);
            endpoint2 = new Point(x2, y2);
            UpdateGeometry();
        }

        /// <summary>
        /// The control takes the size of the canvas it is drawn on.
        /// </summary>
        public void UpdateSize(double width, double height)
        {
            Width = width;
            Height = height;
            if (Popup != null)
            {
                Popup.Width = width;
                Popup.Height = height;
                Popup.EnsureVisible();
            }
            UpdateGeometry();
        }

        /// <summary>
        /// Draws the line again with its stroke, thickness and dashes.
        /// </summary>
        public void ApplyStyle()
        {
            line.Stroke = new SolidColorBrush(Stroke);
            line.StrokeDashArray = styleDashes?.Clone() ?? new DoubleCollection();
            connector.Stroke = line.Stroke;
            RefreshControlThickness();
        }

        public void RefreshControlThickness()
        {
            line.StrokeThickness = LineWidth;
        }

        /// <summary>
        /// Takes the colour, thickness, selection and profit calculator settings of the model.
        /// </summary>
        public void RefreshFromModel()
        {
            var model = Model;
            if (model == null)
                return;
            UseDefaultColor = model.UseDefaultColor;
            UseDefaultThickness = model.UseDefaultThickness;
            if (model.IsStrokeChanged)
                styleStroke = model.Stroke;
            if (model.IsThicknessChanged)
                styleWidth = (int)model.StrokeThickness;
            ApplyStyle();
            UpdateThumbs();
            if (Popup != null)
            {
                Popup.Visibility = model.ShowProfitCalc ? Visibility.Visible : Visibility.Collapsed;
                UpdateProfit();
            }
            SyncConnectorLine();
        }

        /// <summary>
        /// The line's end the profit calculator points at: its later (right-hand) end.
        /// </summary>
        public double GetAnchorX() => Math.Max(endpoint1.X, endpoint2.X);

        public double GetAnchorY() => endpoint1.X > endpoint2.X ? endpoint1.Y : endpoint2.Y;

        /// <summary>
        /// True once the line has a model, a size and valid ends, so the popup can be placed.
        /// </summary>
        public bool IsReady()
        {
            return Model != null && ActualWidth > 0d && ActualHeight > 0d
                && !double.IsNaN(endpoint1.X) && !double.IsNaN(endpoint1.Y) && !double.IsNaN(endpoint2.X) && !double.IsNaN(endpoint2.Y);
        }

        /// <summary>
        /// The user changed the calculator's units: they are stored with the line (and as the
        /// symbol's default), and the profit is shown again.
        /// </summary>
        public void RecalculateProfit()
        {
            var model = Model;
            if (model == null || Popup == null || IsPrint)
                return;
            model.BeginUpdateLocal();
            try
            {
                model.ProfitCalcUnits = Popup.NumberOfUnits;
                model.ProfitCalcUnitsSelection = Popup.SelectedInvestment;
            }
            finally
            {
                model.EndUpdateLocal();
            }
            manager.UpdateProfitCalcUnits(model);
            UpdateProfit();
        }

        /// <summary>
        /// A press on the popup selects the line.
        /// </summary>
        internal void OnPopupMouseDown()
        {
            if (Model != null)
                manager.SelectLine(this);
        }

        /// <summary>
        /// Draws the connector from the popup's centre to the anchor.
        /// </summary>
        internal void SyncConnectorLine()
        {
            if (Popup == null || Popup.Visibility != Visibility.Visible || !IsReady())
            {
                connector.Visibility = Visibility.Collapsed;
                return;
            }
            var center = Popup.GetCenterPoint();
            connector.X1 = center.X;
            connector.Y1 = center.Y;
            connector.X2 = GetAnchorX();
            connector.Y2 = GetAnchorY();
            connector.Visibility = Visibility.Visible;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (Model != null)
            {
                Model.IsDragging = false;
                Model.PropertyChanged -= Model_PropertyChanged;
            }
            foreach (var thumb in new[] { thumb1, thumb2 })
            {
                thumb.DragStarted -= Thumb_DragStarted;
                thumb.DragDelta -= Thumb_DragDelta;
                thumb.DragCompleted -= Thumb_DragCompleted;
            }
            Children.Clear();
            Popup = null;
        }

        private void ReadStyle(string style)
        {
            var setters = StyleExtensions.ParseSetters(style);
            styleStroke = setters == null ? default(Color) : StyleExtensions.GetStyleColor(setters, Shape.StrokeProperty);
            styleWidth = setters == null ? 0d : StyleExtensions.GetStyleDouble(setters, Shape.StrokeThicknessProperty);
            styleDashes = setters == null ? null : StyleExtensions.GetStyleDoubleCollection(setters, Shape.StrokeDashArrayProperty);
        }

        /// <summary>
        /// Price change from the first end to the second (per unit: times the market's point value),
        /// its percentage and the number of bars the line spans.
        /// </summary>
        private void UpdateProfit()
        {
            var model = Model;
            if (model == null || Popup == null)
                return;
            var market = manager.ViewModel?.MarketFromSymbol(manager.ViewModel.Symbol);
            double pointValue = market != null && market.PointValue > 0f ? market.PointValue : 1d;
            double change = model.Y2 - model.Y1;
            Popup.PerUnit = change * pointValue;
            Popup.TrendPercent = model.Y1 != 0d ? change / model.Y1 * 100d : 0d;
            Popup.MarketTrend = change > 0d ? true : change < 0d ? false : (bool?)null;
            Popup.ShowTotalProfit = change != 0d;
            var bars = manager.ViewBars;
            int periods = bars == null ? 0 : bars.Count(b => b.StartTime > model.DataPointX1 && b.StartTime <= model.DataPointX2);
            Popup.NumberOfTradingPeriods = periods.ToString();
        }

        private void UpdateGeometry()
        {
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            switch (kind)
            {
                case CustomLineKind.Horizontal:
                    line.X1 = 0d;
                    line.X2 = width;
                    line.Y1 = line.Y2 = endpoint1.Y;
                    break;
                case CustomLineKind.Vertical:
                    line.X1 = line.X2 = endpoint1.X;
                    line.Y1 = 0d;
                    line.Y2 = height;
                    break;
                default:
                    line.X1 = endpoint1.X;
                    line.Y1 = endpoint1.Y;
                    line.X2 = endpoint2.X;
                    line.Y2 = endpoint2.Y;
                    break;
            }
            SetLeft(thumb1, endpoint1.X - ThumbSize / 2d);
            SetTop(thumb1, endpoint1.Y - ThumbSize / 2d);
            SetLeft(thumb2, endpoint2.X - ThumbSize / 2d);
            SetTop(thumb2, endpoint2.Y - ThumbSize / 2d);
            SyncConnectorLine();
        }

        private void UpdateThumbs()
        {
            var visibility = Model != null && Model.IsSelected && kind == CustomLineKind.Free && !isLinked && !IsPrint
                ? Visibility.Visible
                : Visibility.Collapsed;
            thumb1.Visibility = visibility;
            thumb2.Visibility = visibility;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!disposed)
                RefreshFromModel();
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (Model != null)
                Model.IsDragging = true;
        }

        /// <summary>
        /// Moves the dragged end, kept inside the canvas.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var point = sender == thumb1 ? endpoint1 : endpoint2;
            point = new Point(Math.Min(Math.Max(0d, point.X + e.HorizontalChange), ActualWidth),
                Math.Min(Math.Max(0d, point.Y + e.VerticalChange), ActualHeight));
            if (sender == thumb1)
                Endpoint1 = point;
            else
                Endpoint2 = point;
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (Model != null)
                Model.IsDragging = false;
        }
    }
}
