using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DataModel;

namespace ModelView.Controls
{
    /// <summary>
    /// The layer over a chart region that holds its user-drawn annotations (free lines, text,
    /// rectangles and ellipses). It builds them from the chart's annotation models and back, lets
    /// the user select one (which puts an AnnotationAdorner over it) and keeps data-linked ones in
    /// place when the chart is resized.
    /// </summary>
    public class AnnotationsCanvas : Canvas
    {
        public static readonly DependencyProperty AnnotationColorProperty = DependencyProperty.RegisterAttached("AnnotationColor", typeof(Color?), typeof(AnnotationsCanvas), new PropertyMetadata(null, (d, e) => ApplyLook(d as UIElement)));
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.RegisterAttached("Thickness", typeof(double), typeof(AnnotationsCanvas), new PropertyMetadata(2d, (d, e) => ApplyLook(d as UIElement)));
        public static readonly DependencyProperty TextSizeProperty = DependencyProperty.RegisterAttached("TextSize", typeof(double), typeof(AnnotationsCanvas), new PropertyMetadata(12d, (d, e) => ApplyLook(d as UIElement)));
        public static readonly DependencyProperty DataLinkedProperty = DependencyProperty.RegisterAttached("DataLinked", typeof(bool), typeof(AnnotationsCanvas), new PropertyMetadata(false));
        public static readonly DependencyProperty LinkProperty = DependencyProperty.RegisterAttached("Link", typeof(ChartAnnotationLink), typeof(AnnotationsCanvas), new PropertyMetadata(default(ChartAnnotationLink)));
        public static readonly DependencyProperty KindProperty = DependencyProperty.RegisterAttached("Kind", typeof(AnnotationKind), typeof(AnnotationsCanvas), new PropertyMetadata(AnnotationKind.Free));

        private FrameworkElement selected;
        private AnnotationAdorner selectedAdorner;
        private bool editable = true;

        /// <summary>
        /// Raised when an annotation is added, removed, moved, resized or restyled.
        /// </summary>
        public event EventHandler AnnotationsChanged;

        public static Color? GetAnnotationColor(UIElement element) => (Color?)element.GetValue(AnnotationColorProperty);

        public static void SetAnnotationColor(UIElement element, Color? value) => element.SetValue(AnnotationColorProperty, value);

        public static double GetThickness(UIElement element) => (double)element.GetValue(ThicknessProperty);

        public static void SetThickness(UIElement element, double value) => element.SetValue(ThicknessProperty, value);

        public static double GetTextSize(UIElement element) => (double)element.GetValue(TextSizeProperty);

        public static void SetTextSize(UIElement element, double value) => element.SetValue(TextSizeProperty, value);

        public static bool GetDataLinked(UIElement element) => (bool)element.GetValue(DataLinkedProperty);

        public static void SetDataLinked(UIElement element, bool value) => element.SetValue(DataLinkedProperty, value);

        /// <summary>
        /// Records where the annotation now stands relative to the chart's current size, so a
        /// data-linked annotation can be put back after a resize, and reports the change.
        /// </summary>
        public static void UpdateLink(FrameworkElement annotation)
        {
            if (!(annotation?.Parent is AnnotationsCanvas canvas))
                return;

            var link = (ChartAnnotationLink)annotation.GetValue(LinkProperty);
            link.ValueX = GetLeft(annotation);
            link.ValueY = GetTop(annotation);
            link.OriginalWidth = annotation.Width;
            link.OriginalHeight = annotation.Height;
            link.OriginalChartWidth = canvas.ActualWidth;
            link.OriginalChartHeight = canvas.ActualHeight;
            annotation.SetValue(LinkProperty, link);
            canvas.OnAnnotationsChanged();
        }

        public void RemoveElement(FrameworkElement annotation)
        {
            if (annotation == selected)
                Deselect();
            Children.Remove(annotation);
            OnAnnotationsChanged();
        }

        public void RemoveSelected()
        {
            if (selected != null)
                RemoveElement(selected);
        }

        public void RemoveAllAnnotations()
        {
            Deselect();
            Children.Clear();
            OnAnnotationsChanged();
        }

        /// <summary>
        /// Puts data-linked annotations back in place for the chart's current size: position and
        /// size scale with the chart from the size recorded in their link.
        /// </summary>
        public void Refresh()
        {
            foreach (var annotation in Children.OfType<FrameworkElement>().Where(GetDataLinked))
            {
                var link = (ChartAnnotationLink)annotation.GetValue(LinkProperty);
                if (link.OriginalChartWidth <= 0 || link.OriginalChartHeight <= 0 || ActualWidth <= 0 || ActualHeight <= 0)
                    continue;

                double scaleX = ActualWidth / link.OriginalChartWidth;
                double scaleY = ActualHeight / link.OriginalChartHeight;
                SetLeft(annotation, link.ValueX * scaleX);
                SetTop(annotation, link.ValueY * scaleY);
                if (link.OriginalWidth > 0)
                    annotation.Width = link.OriginalWidth * scaleX;
                if (link.OriginalHeight > 0)
                    annotation.Height = link.OriginalHeight * scaleY;
            }
        }

        public void UpdateAnnotationControls() => Refresh();

        /// <summary>
        /// The annotation models of this layer for the given chart region.
        /// </summary>
        public List<Annotation> CreateAnnotationModels(int region)
        {
            var result = new List<Annotation>();
            foreach (var element in Children.OfType<FrameworkElement>())
            {
                var kind = (AnnotationKind)element.GetValue(KindProperty);
                var link = (ChartAnnotationLink)element.GetValue(LinkProperty);
                result.Add(new Annotation
                {
                    Region = region,
                    Kind = (int)kind,
                    PathData = (element as Path)?.Data?.ToString(),
                    Text = (element as TextBox)?.Text,
                    Left = GetLeft(element),
                    Top = GetTop(element),
                    Width = element.Width,
                    Height = element.Height,
                    Thickness = kind == AnnotationKind.Text ? GetTextSize(element) : GetThickness(element),
                    Color = GetAnnotationColor(element)?.ToString(),
                    Linked = GetDataLinked(element),
                    Date = link.Date,
                    LinkValueX = link.ValueX,
                    LinkValueY = link.ValueY,
                    LinkOriginalWidth = link.OriginalWidth,
                    LinkOriginalHeight = link.OriginalHeight,
                    LinkOriginalScaleX = link.OriginalScaleX,
                    LinkOriginalScaleY = link.OriginalScaleY,
                    LinkOriginalScaleOneX = link.OriginalScaleOneX,
                    LinkOriginalScaleOneY = link.OriginalScaleOneY,
                    LinkOriginalIntervalX = link.OriginalIntervalX,
                    LinkOriginalIntervalY = link.OriginalIntervalY,
                    ChartOriginalWidth = link.OriginalChartWidth,
                    ChartOriginalHeight = link.OriginalChartHeight
                });
            }
            return result;
        }

        /// <summary>
        /// Replaces the layer's annotations with controls built from the models. On the simple
        /// chart they are shown only, and cannot be selected.
        /// </summary>
        public void CreateAnnotationControls(IEnumerable<Annotation> annotations, bool isSimpleChart)
        {
            Deselect();
            Children.Clear();
            editable = !isSimpleChart;
            if (annotations == null)
                return;

            foreach (var model in annotations)
            {
                var kind = (AnnotationKind)model.Kind;
                FrameworkElement element;
                switch (kind)
                {
                    case AnnotationKind.Text:
                        element = new TextBox { Text = model.Text, Background = Brushes.Transparent, BorderThickness = new Thickness(0), IsReadOnly = isSimpleChart };
                        break;
                    case AnnotationKind.Rectangle:
                        element = new Rectangle();
                        break;
                    case AnnotationKind.Ellipse:
                        element = new Ellipse();
                        break;
                    default:
                        element = new Path { Data = string.IsNullOrEmpty(model.PathData) ? null : Geometry.Parse(model.PathData), Stretch = Stretch.Fill };
                        break;
                }

                element.SetValue(KindProperty, kind);
                if (model.Width > 0)
                    element.Width = model.Width;
                if (model.Height > 0)
                    element.Height = model.Height;
                SetLeft(element, model.Left);
                SetTop(element, model.Top);
                if (kind == AnnotationKind.Text)
                {
                    if (model.Thickness > 0)
                        SetTextSize(element, model.Thickness);
                }
                else if (model.Thickness > 0)
                {
                    SetThickness(element, model.Thickness);
                }
                if (!string.IsNullOrEmpty(model.Color))
                    SetAnnotationColor(element, (Color)ColorConverter.ConvertFromString(model.Color));
                SetDataLinked(element, model.Linked);
                element.SetValue(LinkProperty, new ChartAnnotationLink
                {
                    Date = model.Date,
                    ValueX = model.LinkValueX,
                    ValueY = model.LinkValueY,
                    OriginalWidth = model.LinkOriginalWidth,
                    OriginalHeight = model.LinkOriginalHeight,
                    OriginalScaleX = model.LinkOriginalScaleX,
                    OriginalScaleY = model.LinkOriginalScaleY,
                    OriginalScaleOneX = model.LinkOriginalScaleOneX,
                    OriginalScaleOneY = model.LinkOriginalScaleOneY,
                    OriginalIntervalX = model.LinkOriginalIntervalX,
                    OriginalIntervalY = model.LinkOriginalIntervalY,
                    OriginalChartWidth = model.ChartOriginalWidth,
                    OriginalChartHeight = model.ChartOriginalHeight
                });
                ApplyLook(element);
                element.MouseLeftButtonDown += HandleAnnotationMouseDown;
                Children.Add(element);
            }
        }

        private void HandleAnnotationMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!editable || !(sender is FrameworkElement annotation) || annotation == selected)
                return;

            Deselect();
            var layer = AdornerLayer.GetAdornerLayer(annotation);
            if (layer == null)
                return;

            selected = annotation;
            selectedAdorner = new AnnotationAdorner(annotation);
            layer.Add(selectedAdorner);
        }

        private void Deselect()
        {
            if (selectedAdorner != null)
            {
                selectedAdorner.RevertChanges();
                AdornerLayer.GetAdornerLayer(selected)?.Remove(selectedAdorner);
            }
            selected = null;
            selectedAdorner = null;
        }

        private void OnAnnotationsChanged() => AnnotationsChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Gives the element its colour, line thickness and text size, and reports the change.
        /// </summary>
        private static void ApplyLook(UIElement element)
        {
            var color = element == null ? null : GetAnnotationColor(element);
            if (element is Shape shape)
            {
                if (color.HasValue)
                    shape.Stroke = new SolidColorBrush(color.Value);
                shape.StrokeThickness = GetThickness(shape);
            }
            else if (element is TextBox text)
            {
                if (color.HasValue)
                    text.Foreground = new SolidColorBrush(color.Value);
                text.FontSize = GetTextSize(text);
            }
            ((element as FrameworkElement)?.Parent as AnnotationsCanvas)?.OnAnnotationsChanged();
        }
    }
}
