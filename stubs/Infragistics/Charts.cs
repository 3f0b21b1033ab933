// Stand-in (compile only) for the chart controls of the third-party WPF control library used by 008_MarketView.
// Plain WPF types that hold values and raise the events the project subscribes to; nothing is drawn or scaled.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Infragistics.Controls.Charts
{
    public enum GridMode { None, BehindSeries }
    public enum MarkerType { None }
    public enum UnknownValuePlotting { DontPlot }
    public enum PriceDisplayType { Candlestick, OHLC }

    public class ScalerParams
    {
        public ScalerParams(Rect windowRect, Rect viewportRect, bool isInverted) { IsInverted = isInverted; }
        public bool IsInverted { get; set; }
    }

    public class AxisRange
    {
        public AxisRange(double minimum, double maximum) { }
    }

    public class AxisLabelSettings : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class TickmarkValuesInitializationParameters
    {
        public double PortValue { get; set; }
        public double StarboardValue { get; set; }
    }

    public class TickmarkValues : DependencyObject
    {
        public virtual void Initialize(TickmarkValuesInitializationParameters initializationParameters) { }
        public virtual IEnumerable<double> MajorValues() => Enumerable.Empty<double>();
    }

    public class LinearTickmarkValues : TickmarkValues { }

    public class Axis : Control
    {
        public bool IsInverted { get; set; }
        public SeriesViewer SeriesViewer { get; set; }
        public double Interval { get; set; }
        public AxisLabelSettings LabelSettings { get; set; } = new AxisLabelSettings();
        public DataTemplate LabelTemplate { get; set; }
        public virtual double GetScaledValue(double unscaledValue, ScalerParams p) => unscaledValue;
        public virtual double GetUnscaledValue(double scaledValue, ScalerParams p) => scaledValue;
        protected virtual object GetLabel(object dataItem) => dataItem;
    }

    public class CategoryAxisBase : Axis
    {
        public int ItemsCount { get; set; }
        public double Gap { get; set; }
    }

    public class CategoryXAxis : CategoryAxisBase { }

    public class NumericYAxis : Axis
    {
        public double MinimumValue { get; set; } = double.NaN;
        public double MaximumValue { get; set; } = double.NaN;
        public double ActualMinimumValue { get; set; }
        public double ActualMaximumValue { get; set; }
        public double ComputedMaximumValue => ActualMaximumValue;
        public double ValueMargin { get; set; }
        public bool UseEnhancedIntervalManagement { get; set; }
        public bool IsAutoCalculatedTickCount { get; set; }
        public TickmarkValues TickmarkValues { get; set; }
    }

    public class AssigningCategoryStyleEventArgs : EventArgs
    {
        public int StartIndex { get; set; }
        public int EndIndex { get; set; }
        public bool IsNegativeShape { get; set; }
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
        public double Opacity { get; set; } = 1;
        public Func<int, int, object[]> GetItems { get; set; } = (start, end) => new object[0];
    }

    public class AssigningCategoryMarkerStyleEventArgs : AssigningCategoryStyleEventArgs { }

    public class Series : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(Series));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Series));
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(Series));
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness", typeof(double), typeof(Series), new PropertyMetadata(1.5));
        public static readonly DependencyProperty DashArrayProperty = DependencyProperty.Register("DashArray", typeof(DoubleCollection), typeof(Series));

        public System.Collections.IEnumerable ItemsSource { get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object Title { get => GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Brush Brush { get => (Brush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }
        public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }
        public DoubleCollection DashArray { get => (DoubleCollection)GetValue(DashArrayProperty); set => SetValue(DashArrayProperty, value); }
        public Brush Stroke { get => Brush; set => Brush = value; }
        public double StrokeThickness { get => Thickness; set => Thickness = value; }
        public DoubleCollection StrokeDashArray { get => DashArray; set => DashArray = value; }
        public Brush Outline { get; set; }
        public Brush NegativeBrush { get; set; }
        public bool IsHighlightingEnabled { get; set; }
        public bool IsTransitionInEnabled { get; set; }
        public Visibility LegendItemVisibility { get; set; }
        public DataTemplate LegendItemTemplate { get; set; }
        public DataTemplate LegendItemBadgeTemplate { get; set; }
        public ContentControl LegendItem { get; set; } = new ContentControl();
        public SeriesViewer SeriesViewer { get; set; }
        public Rect ViewportRect { get; set; }
        public Rect ViewportWorldRect { get; set; }
        public Rect ActualPlotAreaRect { get; set; }
        public Canvas RootCanvas { get; } = new Canvas();
        public Canvas PlotAreaCanvas => RootCanvas;
        protected Canvas XCanvas => RootCanvas;
        protected SeriesViewer GetSeriesViewer() => SeriesViewer;
        protected Rect Viewport => ViewportRect;
        protected Canvas Content => RootCanvas;
        public bool IsCustomCategoryStyleAllowed { get; set; }
        public event EventHandler<AssigningCategoryStyleEventArgs> AssigningCategoryStyle;
        public event DependencyPropertyChangedEventHandler DependencyPropertyChanged;

        public void RenderSeries(bool animate) => RenderSeriesOverride(animate);
        public virtual object GetItem(Point worldPoint) => null;
        protected virtual void RenderSeriesOverride(bool animate) { }
        protected virtual void ViewportRectChangedOverride(Rect oldViewportRect, Rect newViewportRect) { }
        protected virtual void WindowRectChangedOverride(Rect oldWindowRect, Rect newWindowRect) { }
        protected virtual AxisRange GetRange(Axis axis) => null;
        protected virtual void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue) { }
        protected void PropertyUpdated(string propertyName, object oldValue, object newValue) => PropertyUpdatedOverride(this, propertyName, oldValue, newValue);
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) { base.OnPropertyChanged(e); DependencyPropertyChanged?.Invoke(this, e); }
    }

    public class MarkerSeries : Series
    {
        public static readonly DependencyProperty MarkerBrushProperty = DependencyProperty.Register("MarkerBrush", typeof(Brush), typeof(MarkerSeries));
        public MarkerType MarkerType { get; set; }
        public event EventHandler<AssigningCategoryMarkerStyleEventArgs> AssigningCategoryMarkerStyle;
    }

    public class CategorySeries : MarkerSeries
    {
        public CategoryAxisBase XAxis { get; set; }
        public NumericYAxis YAxis { get; set; }
        public CategoryAxisBase ActualCategoryAxis => XAxis;
    }

    public class HorizontalAnchoredCategorySeries : CategorySeries { public string ValueMemberPath { get; set; } }
    public class LineSeries : HorizontalAnchoredCategorySeries { public UnknownValuePlotting UnknownValuePlotting { get; set; } }
    public class AreaSeries : HorizontalAnchoredCategorySeries { public UnknownValuePlotting UnknownValuePlotting { get; set; } }
    public class ColumnSeries : HorizontalAnchoredCategorySeries { }
    public class PointSeries : HorizontalAnchoredCategorySeries { }
    public class RangeAreaSeries : CategorySeries { }
    public class StackedColumnSeries : HorizontalAnchoredCategorySeries { public ObservableCollection<StackedFragmentSeries> Series { get; } = new ObservableCollection<StackedFragmentSeries>(); }
    public class StackedFragmentSeries : DependencyObject { public string ValueMemberPath { get; set; } public string Title { get; set; } public Brush Brush { get; set; } public double Opacity { get; set; } = 1; }
    public class ColumnFragment : ColumnSeries { internal StackedColumnSeries ParentSeries { get; set; } }

    public class FinancialSeries : CategorySeries { }

    public class FinancialPriceSeries : FinancialSeries
    {
        public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register("DisplayType", typeof(PriceDisplayType), typeof(FinancialPriceSeries));
        public PriceDisplayType PriceDisplayType { get => (PriceDisplayType)GetValue(DisplayTypeProperty); set => SetValue(DisplayTypeProperty, value); }
        public IEnumerable<Path> SeriesElementPaths => RootCanvas.Children.OfType<Path>();
        public string OpenMemberPath { get; set; }
        public string HighMemberPath { get; set; }
        public string LowMemberPath { get; set; }
        public string CloseMemberPath { get; set; }
    }

    public class SeriesCollection : ObservableCollection<Series>
    {
        public Series this[string name] => this.FirstOrDefault(s => s.Name == name);
    }

    public class XamDataChart : SeriesViewer
    {
        public ObservableCollection<Axis> Axes { get; } = new ObservableCollection<Axis>();
    }

    public class ItemLegend : ContentControl { }
    public class DataContext { public object Item { get; set; } }
}

namespace Infragistics.Controls
{
    public class SeriesViewer : Control
    {
        public Charts.SeriesCollection Series { get; } = new Charts.SeriesCollection();
        public Rect WindowRect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect ActualWindowRect => WindowRect;
        public Rect ViewportRect { get; set; }
        public Thickness PlotAreaMargin { get; set; }
        public Brush PlotAreaBackground { get; set; }
        public event EventHandler RefreshCompleted;
    }
}
