using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ModelView.Features.ChartSimple
{
    /// <summary>
    /// A vertical scale from MinRange (bottom) to MaxRange (top), labelled at both ends, with a
    /// marker at ReturnValue; shows the relative performance beside a collapsed performance region.
    /// </summary>
    public class PerformanceGauge : UserControl
    {
        public static readonly DependencyProperty MinRangeProperty =
            DependencyProperty.Register(nameof(MinRange), typeof(double), typeof(PerformanceGauge), new PropertyMetadata(0d, OnValueChanged));

        public static readonly DependencyProperty MaxRangeProperty =
            DependencyProperty.Register(nameof(MaxRange), typeof(double), typeof(PerformanceGauge), new PropertyMetadata(0d, OnValueChanged));

        public static readonly DependencyProperty ReturnValueProperty =
            DependencyProperty.Register(nameof(ReturnValue), typeof(double), typeof(PerformanceGauge), new PropertyMetadata(0d, OnValueChanged));

        internal readonly Grid c_grid = new Grid { Width = 40 };
        internal readonly TextBlock c_maxLabel = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        internal readonly TextBlock c_minLabel = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        private readonly Canvas scale = new Canvas();
        private readonly Rectangle marker = new Rectangle { Height = 3, Fill = Brushes.Gray };

        public PerformanceGauge()
        {
            c_grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            c_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
            c_grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(scale, 1);
            Grid.SetRow(c_minLabel, 2);
            scale.Children.Add(marker);
            c_grid.Children.Add(c_maxLabel);
            c_grid.Children.Add(scale);
            c_grid.Children.Add(c_minLabel);
            Content = c_grid;
            scale.SizeChanged += (s, e) => Update();
            Update();
        }

        public double MinRange
        {
            get => (double)GetValue(MinRangeProperty);
            set => SetValue(MinRangeProperty, value);
        }

        public double MaxRange
        {
            get => (double)GetValue(MaxRangeProperty);
            set => SetValue(MaxRangeProperty, value);
        }

        public double ReturnValue
        {
            get => (double)GetValue(ReturnValueProperty);
            set => SetValue(ReturnValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((PerformanceGauge)d).Update();

        /// <summary>
        /// The marker's height on the scale is the value's share of the range, kept within the
        /// scale; an empty range puts it at the bottom.
        /// </summary>
        private void Update()
        {
            c_maxLabel.Text = MaxRange.ToString("F2", CultureInfo.CurrentCulture);
            c_minLabel.Text = MinRange.ToString("F2", CultureInfo.CurrentCulture);

            var range = MaxRange - MinRange;
            var share = range > 0 ? Math.Max(0d, Math.Min(1d, (ReturnValue - MinRange) / range)) : 0d;
            marker.Width = scale.ActualWidth;
            Canvas.SetTop(marker, Math.Max(0d, (1d - share) * scale.ActualHeight - marker.Height / 2));
        }
    }
}
