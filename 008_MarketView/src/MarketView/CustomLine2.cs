using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DataModel;
using ModelView.Models;
using Shared;

namespace MarketView
{
    /// <summary>
    /// A line the user drew on a chart, as the chart and its panes use it: the stored settings of a
    /// DataModel.CustomLine, the stroke and thickness kept in its style text, the selection, and
    /// the functions that format its value and dates.
    /// </summary>
    internal sealed class CustomLine2 : ObservableViewModel, ICustomLine
    {
        private readonly CustomLine data = new CustomLine();
        private Color stroke;
        private LineSize strokeThickness;
        private int updateCount;
        private bool localUpdate;
        private bool changedDuringUpdate;
        private bool isDragging;
        private static int draggingCount;

        public CustomLine2()
        {
            data.PropertyChanged += OnDataPropertyChanged;
        }

        /// <summary>
        /// A line read from a chart; the chart's line is copied, so edits reach it only through SaveTo.
        /// </summary>
        public CustomLine2(CustomLine line)
            : this()
        {
            data.Copy(line);
            Initialize();
        }

        public CustomLine2(CustomLine2 source)
            : this(source, true)
        {
        }

        /// <summary>
        /// A copy of another line; the selection is taken over only when keepSelection is set.
        /// </summary>
        public CustomLine2(CustomLine2 source, bool keepSelection)
            : this()
        {
            CopyFrom(source);
            if (!keepSelection)
                data.IsSelected = false;
        }

        /// <summary>
        /// A new line drawn on bars of the given duration in the given region (0 for every region);
        /// its id is taken from the unique key given.
        /// </summary>
        public CustomLine2(string id, BarDuration duration, string style, int region)
            : this()
        {
            data.ID = Guid.TryParse(id, out var guid) ? BitConverter.ToInt64(guid.ToByteArray(), 0) : id.GetHashCode();
            data.Duration = duration;
            data.Style = style;
            data.Region = region;
            Initialize();
        }

        public event EventHandler SelectedChanged;

        #region Stored settings

        public long Id => data.Id;

        public string Name { get => data.Name; set => data.Name = value; }

        public DateTime DataPointX1 { get => data.DataPointX1; set => data.DataPointX1 = value; }

        public double DataPointDistanceX1 { get => data.DataPointDistanceX1; set => data.DataPointDistanceX1 = value; }

        public DateTime DataPointX2 { get => data.DataPointX2; set => data.DataPointX2 = value; }

        public double DataPointDistanceX2 { get => data.DataPointDistanceX2; set => data.DataPointDistanceX2 = value; }

        public double Y1 { get => data.Y1; set => data.Y1 = value; }

        public double Y2 { get => data.Y2; set => data.Y2 = value; }

        public BarDuration Duration => data.Duration;

        public CustomLineLinkType LinkType { get => data.LinkType; set => data.LinkType = value; }

        public bool IsSelected
        {
            get => data.IsSelected;
            set => SetSelected(value);
        }

        public bool ShowTargetShooter { get => data.ShowTargetShooter; set => data.ShowTargetShooter = value; }

        public bool UseDefaultColor { get => data.UseDefaultColor; set => data.UseDefaultColor = value; }

        public bool UseDefaultThickness { get => data.UseDefaultThickness; set => data.UseDefaultThickness = value; }

        public double ProfitCalcLeft { get => data.ProfitCalcLeft; set => data.ProfitCalcLeft = value; }

        public double ProfitCalcTop { get => data.ProfitCalcTop; set => data.ProfitCalcTop = value; }

        public bool ShowProfitCalc { get => data.ShowProfitCalc; set => data.ShowProfitCalc = value; }

        public decimal? ProfitCalcUnits { get => data.ProfitCalcUnits; set => data.ProfitCalcUnits = value; }

        public string ProfitCalcUnitsSelection { get => data.ProfitCalcUnitsSelection; set => data.ProfitCalcUnitsSelection = value; }

        public bool IsProfitCalcUnitsLastEdit { get => data.IsProfitCalcUnitsLastEdit; set => data.IsProfitCalcUnitsLastEdit = value; }

        public int Region { get => data.Region; set => data.Region = value; }

        public CustomLineKind Kind { get => data.Kind; set => data.Kind = value; }

        public double InitialAngle { get => data.InitialAngle; set => data.InitialAngle = value; }

        public DateTime OriginalStartDate { get => data.OriginalStartDate; set => data.OriginalStartDate = value; }

        public double OriginalStartXDelta { get => data.OriginalStartXDelta; set => data.OriginalStartXDelta = value; }

        #endregion

        #region Drawing state

        public Color Stroke
        {
            get => stroke;
            set
            {
                stroke = value;
                StoreSetter(Shape.StrokeProperty, new SolidColorBrush(value));
            }
        }

        public LineSize StrokeThickness
        {
            get => strokeThickness;
            set
            {
                strokeThickness = value;
                StoreSetter(Shape.StrokeThicknessProperty, (double)(int)value);
            }
        }

        /// <summary>
        /// True when the user chose a stroke of the line's own, stored in its style.
        /// </summary>
        public bool IsStrokeChanged => HasSetter(Shape.StrokeProperty);

        public bool IsThicknessChanged => HasSetter(Shape.StrokeThicknessProperty);

        /// <summary>
        /// Set for a line the user has just drawn, until the chart has placed it.
        /// </summary>
        public bool JustAddedByUser { get; set; }

        /// <summary>
        /// Whether the chart shows the line (and its price on the axis); a line is shown until
        /// hidden.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Set while the user drags the line; IsAnyDragging tells whether any line is dragged.
        /// </summary>
        public bool IsDragging
        {
            get => isDragging;
            set
            {
                if (isDragging == value)
                    return;
                isDragging = value;
                draggingCount += value ? 1 : -1;
            }
        }

        public static bool IsAnyDragging => draggingCount > 0;

        public Func<double, string> ConvertValueFunc { get; set; }

        public Func<DateTime, string> ConvertDateTimeFunc { get; set; }

        /// <summary>
        /// The price of a horizontal line, formatted for the market.
        /// </summary>
        public string HorizontalLineValue => ConvertValueFunc?.Invoke(Y1) ?? Y1.ToString();

        /// <summary>
        /// The line's style text (its stroke and thickness setters).
        /// </summary>
        public string GetLineStyle() => data.Style;

        /// <summary>
        /// Reads the stroke and thickness back from the style text.
        /// </summary>
        public void Initialize()
        {
            var setters = StyleExtensions.ParseSetters(data.Style);
            stroke = setters == null ? default(Color) : StyleExtensions.GetStyleColor(setters, Shape.StrokeProperty);
            strokeThickness = setters == null ? LineSize.None : (LineSize)(int)StyleExtensions.GetStyleDouble(setters, Shape.StrokeThicknessProperty);
        }

        /// <summary>
        /// Returns whether the selection changed; a change raises SelectedChanged.
        /// </summary>
        public bool SetSelected(bool isSelected)
        {
            if (data.IsSelected == isSelected)
                return false;
            data.IsSelected = isSelected;
            SelectedChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        #endregion

        #region Copies and updates

        /// <summary>
        /// Writes the line's settings into a chart's line.
        /// </summary>
        public void SaveTo(CustomLine target)
        {
            target.Copy(data);
        }

        public bool IsSame(CustomLine2 other) => other != null && other.Id == Id;

        public void CopyFrom(CustomLine2 source)
        {
            data.Copy(source.data);
            stroke = source.stroke;
            strokeThickness = source.strokeThickness;
            JustAddedByUser = source.JustAddedByUser;
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Between BeginUpdate and EndUpdate, change notices are held and raised once at the end.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount == 0 || --updateCount > 0)
                return;
            var changed = changedDuringUpdate && !localUpdate;
            changedDuringUpdate = false;
            localUpdate = false;
            if (changed)
                OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// An update the view made itself (moving the profit calculator): no change notice is raised
        /// for it.
        /// </summary>
        public void BeginUpdateLocal()
        {
            BeginUpdate();
            localUpdate = true;
        }

        public void EndUpdateLocal() => EndUpdate();

        public void RaiseChanged() => OnPropertyChanged(string.Empty);

        protected override void OnPropertyChangedArgs(PropertyChangedEventArgs pca)
        {
            if (updateCount > 0)
            {
                changedDuringUpdate = true;
                return;
            }
            base.OnPropertyChangedArgs(pca);
        }

        #endregion

        public override string ToString() => $"{GetType()} = {Name}, {Kind}, {Id}";

        private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private bool HasSetter(DependencyProperty property)
        {
            var setters = StyleExtensions.ParseSetters(data.Style);
            return setters != null && setters.OfType<Setter>().Any(s => s.Property == property);
        }

        private void StoreSetter(DependencyProperty property, object value)
        {
            var style = new System.Windows.Style(typeof(Shape));
            var setters = StyleExtensions.ParseSetters(data.Style);
            if (setters != null)
                foreach (var setter in setters.OfType<Setter>())
                    style.Setters.Add(new Setter(setter.Property, setter.Value));
            data.Style = StyleExtensions.SerializeStyle(StyleExtensions.SetStyleProperty(style, property, value));
        }
    }
}
