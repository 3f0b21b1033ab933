/*
 * Colours individual columns and markers of indicator series in the chart, and copies the chart to
 * the clipboard as an image. The attach and detach methods hook the static category-style handlers
 * onto a region's last column series. Each handler then runs per category and reads the bar at
 * args.StartIndex from the series' ChartViewModel2 DataContext. Most handlers also read the
 * indicator's computed values, keyed by the item's AbbreviationHash. They set Fill, and in one
 * case Opacity, or leave the defaults when data is missing. Fallback brushes come from theme
 * resources through EnsureBrush.
 */
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Themes;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Wpf.Helpers;
using ModelView.Views.Helpers;

namespace ModelView.Features.ChartSimple
{
    public partial class ChartSimpleView : UserControl
    {
        /// <summary>
        /// Only the last ColumnSeries in the region's chart is checked. The handler is hooked only
        /// when that series' data item resolves to the given indicator, so nothing is attached if
        /// the indicator's series is not the last column series.
        /// </summary>
        private void AttachVolumeStyleHandler(RegionAxisManager manager, ViewIndicator indicator)
        {
            ColumnSeries lastColumnSeries = manager?.RegionChartControl?.Chart?.Series?.OfType<ColumnSeries>().LastOrDefault();
            if (lastColumnSeries?.GetControl<Control>()?.GetDataItemFromControl() is ViewIndicatorItem viewIndicatorItem
                && viewIndicatorItem.GetViewIndicator() == indicator)
            {
                lastColumnSeries.AssigningCategoryStyle += HandleVolumeSeriesAssigningCategoryStyle;
            }
        }
        private void DetachVolumeStyleHandler(Series series)
        {
            if (series is not ColumnSeries columnSeries)
            {
                return;
            }
            columnSeries.AssigningCategoryStyle -= HandleVolumeSeriesAssigningCategoryStyle;
        }
        /// <summary>
        /// Same selection rule as AttachVolumeStyleHandler, but hooks the SMF handler.
        /// </summary>
        private void AttachSmfStyleHandler(RegionAxisManager manager, ViewIndicator indicator)
        {
            ColumnSeries lastColumnSeries = manager?.RegionChartControl?.Chart?.Series?.OfType<ColumnSeries>().LastOrDefault();
            if (lastColumnSeries?.GetControl<Control>()?.GetDataItemFromControl() is ViewIndicatorItem viewIndicatorItem
                && viewIndicatorItem.GetViewIndicator() == indicator)
            {
                lastColumnSeries.AssigningCategoryStyle += HandleSMFSeriesAssigningCategoryStyle;
            }
        }
        private void DetachSmfSeriesStyleHandler(Series series)
        {
            if (series is not ColumnSeries columnSeries)
            {
                return;
            }
            columnSeries.AssigningCategoryStyle -= HandleVolumeSeriesAssigningCategoryStyle;
        }

        /// <summary>
        /// Styles markers by sign alone: a negative value gets the style's NegativeBrush, or the
        /// EnsureBrush fallback. Zero, positive and missing values keep the series default.
        /// </summary>
        private static void HandleTTMSqueezeDiffSeriesAssigningCategoryMarkerStyle(object sender, AssigningCategoryMarkerStyleEventArgs args)
        {
            if (sender is not Series series)
            {
                return;
            }
            if (series.DataContext is not ChartViewModel2 dataPlot)
            {
                return;
            }
            if (dataPlot.ViewBars?.IsValidIndex(args.StartIndex) != true)
            {
                return;
            }
            if (series.GetControl<Control>()?.GetDataItemFromControl() is not ViewIndicatorItem viewIndicatorItem)
            {
                return;
            }

            long abbreviationHash = viewIndicatorItem.AbbreviationHash;
            if (!dataPlot.CalculatedValuesByColumn.ContainsKey(abbreviationHash))
            {
                return;
            }

            CalculatedValues values = dataPlot.CalculatedValuesByColumn[abbreviationHash];
            // ElementAtOrDefault returns null past the end, so a short value list leaves the
            // marker unstyled rather than throwing.
            object? value = values?.ElementAtOrDefault(args.StartIndex)?.Value;
            if (value == null)
            {
                return;
            }
            // The unboxing cast requires the stored value to be a boxed float; any other type
            // throws InvalidCastException.
            if ((float)value < 0f)
            {
                args.Fill = StyleExtensions.GetStyleBrush(series.Style, ItemAttachedProperties.NegativeBrushProperty) ?? EnsureBrush(series, ResourceLookup.GetForegroundBrush());
            }
        }
        /// <summary>
        /// Colours by direction and sign against the previous value. With previous -3 and current
        /// -1, the value is rising and negative, so it gets NegativeBrush. With previous 2 and
        /// current 1, it is falling and non-negative, so it keeps its default fill.
        /// </summary>
        private static void HandleTTMSqueezeSeriesAssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
            if (sender is not Series series)
            {
                return;
            }
            if (series.DataContext is not ChartViewModel2 dataPlot)
            {
                return;
            }
            // Both the current and the preceding index must be valid bars, so the first category
            // is never restyled.
            if (dataPlot.ViewBars?.IsValidIndex(args.StartIndex) != true || dataPlot.ViewBars?.IsValidIndex(args.StartIndex - 1) != true)
            {
                return;
            }
            if (series.GetControl<Control>()?.GetDataItemFromControl() is not ViewIndicatorItem viewIndicatorItem)
            {
                return;
            }
            long abbreviationHash = viewIndicatorItem.AbbreviationHash;
            if (!dataPlot.CalculatedValuesByColumn.ContainsKey(abbreviationHash))
            {
                return;
            }
            CalculatedValues values = dataPlot.CalculatedValuesByColumn[abbreviationHash];
            object? value = values?.ElementAtOrDefault(args.StartIndex)?.Value;
            object? previousValue = dataPlot.CalculatedValuesByColumn[abbreviationHash]?.ElementAtOrDefault(args.StartIndex - 1)?.Value;
            if (value == null || previousValue == null)
            {
                return;
            }
            float current = (float)value;
            if ((float)previousValue < current)
            {
                if (current >= 0f)
                {
                    args.Fill = StyleExtensions.GetStyleBrush(series.Style, ItemAttachedProperties.PositiveBrush2Property) ?? EnsureBrush(series, ResourceLookup.GetSelectionBrush());
                }
                else
                {
                    args.Fill = StyleExtensions.GetStyleBrush(series.Style, ItemAttachedProperties.NegativeBrushProperty) ?? EnsureBrush(series, ResourceLookup.GetHoverBrush());
                }
            }
            else if (current < 0f)
            {
                args.Fill = StyleExtensions.GetStyleBrush(series.Style, ItemAttachedProperties.NegativeBrush2Property) ?? EnsureBrush(series, ResourceLookup.GetAxisBrush());
            }
        }

        /// <summary>
        /// Compares each bar's volume with the one before it. Higher gets the series Brush or the
        /// accent brush, lower gets NegativeBrush, and equal gets NeutralBrush.
        /// </summary>
        private static void HandleVolumeSeriesAssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
            if (sender is not Series series)
            {
                return;
            }
            if (series.DataContext is not ChartViewModel2 dataPlot)
            {
                return;
            }
            if (dataPlot.ViewBars?.IsValidIndex(args.StartIndex) != true)
            {
                return;
            }
            float volume = dataPlot.ViewBars[args.StartIndex].Volume;
            // The bar's own PreviousVolume is used only for index 0. Later bars compare with the
            // prior bar's Volume instead; volumes 100 then 80 make the second column take the
            // lower-volume brush.
            float previousVolume = dataPlot.ViewBars[args.StartIndex].PreviousVolume;
            if (args.StartIndex > 0)
            {
                previousVolume = dataPlot.ViewBars[args.StartIndex - 1].Volume;
            }
            if (volume > previousVolume)
            {
                args.Fill = StyleExtensions.GetStyleBrush<Brush>(series.Style?.Setters, Series.BrushProperty) ?? ResourceLookup.GetAccentBrush();
            }
            else if (volume < previousVolume)
            {
                args.Fill = StyleExtensions.GetStyleBrush<Brush>(series.Style?.Setters, ItemAttachedProperties.NegativeBrushProperty) ?? EnsureBrush(series, ResourceLookup.GetForegroundBrush());
            }
            else
            {
                args.Fill = StyleExtensions.GetStyleBrush<Brush>(series.Style?.Setters, ItemAttachedProperties.NeutralBrushProperty) ?? EnsureBrush(series, ResourceLookup.GetNegativeBrush());
            }
        }
        /// <summary>
        /// Reads the values attached to the series through CalculatedValuesProperty, not from
        /// CalculatedValuesByColumn, and applies the negative brush only to values below zero.
        /// </summary>
        private static void HandleSMFSeriesAssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
            if (sender is not Series series)
            {
                return;
            }
            if (series.DataContext is not ChartViewModel2 dataPlot)
            {
                return;
            }
            if (dataPlot.ViewBars?.IsValidIndex(args.StartIndex) != true)
            {
                return;
            }
            if ((series.GetPropertyValue(ViewIndicator.CalculatedValuesProperty) as CalculatedValues)[args.StartIndex].NumericValue < 0f)
            {
                args.Fill = StyleExtensions.GetStyleBrush<Brush>(series.Style?.Setters, ItemAttachedProperties.NegativeBrushProperty) ?? EnsureBrush(series, ResourceLookup.GetForegroundBrush());
            }
        }

        /// <summary>
        /// Needs a valid previous bar, although only the current value is used. Opacity scales with
        /// magnitude: 0.2 + 0.8 * |m| / 100, so m = 50 gives 0.6 and m = -100 gives 1.0.
        /// </summary>
        private static void HandleVolumeMomentumSeriesAssigningCategoryStyle(object sender, AssigningCategoryStyleEventArgs args)
        {
            if (sender is not Series series)
            {
                return;
            }
            if (series.DataContext is not ChartViewModel2 dataPlot)
            {
                return;
            }
            if (dataPlot.ViewBars?.IsValidIndex(args.StartIndex) != true)
            {
                return;
            }
            if (dataPlot.ViewBars?.IsValidIndex(args.StartIndex - 1) != true)
            {
                return;
            }
            if (series.GetControl<Control>()?.GetDataItemFromControl() is not ViewIndicatorItem viewIndicatorItem)
            {
                return;
            }

            long abbreviationHash = viewIndicatorItem.AbbreviationHash;
            if (!dataPlot.CalculatedValuesByColumn.ContainsKey(abbreviationHash))
            {
                return;
            }

            CalculatedValues values = dataPlot.CalculatedValuesByColumn[abbreviationHash];
            object? value = values?.ElementAtOrDefault(args.StartIndex)?.Value;

            if (value == null)
            {
                return;
            }

            float momentum = (float)value;

            args.Opacity = 0.2 + 0.8 * Math.Abs(momentum) / 100.0;

            // The fill comes from linear brushes in the style: NegativeBrush for negative
            // momentum, and the series Brush for zero and above.
            if (momentum < 0f)
            {
                args.Fill = StyleExtensions.GetStyleLinearBrush(series.Style, ItemAttachedProperties.NegativeBrushProperty);
            }
            else
            {
                args.Fill = StyleExtensions.GetStyleLinearBrush(series.Style, Series.BrushProperty);
            }
        }

        /// <summary>
        /// A series flagged as custom-styled uses its own Brush setter, or the accent brush,
        /// instead of the theme default passed in. This keeps user colours on categories that the
        /// handlers restyle.
        /// </summary>
        private static SolidColorBrush EnsureBrush(Series series, SolidColorBrush defaultColor)
        {
            if (ItemAttachedProperties.GetIsCustomStyle(series))
            {
                return StyleExtensions.GetStyleBrush(series.Style, Series.BrushProperty) ?? ResourceLookup.GetAccentBrush();
            }
            return defaultColor;
        }

        private void CopyChartToClipboard()
        {
            // The wait cursor is disposed and the busy button hidden even when rendering fails.
            // Any exception is only logged, so the clipboard is left unchanged.
            using (new WaitCursor())
            {
                BusyScope.SetButtonVisibility(true);
                try
                {
                    Thickness margin = new Thickness(4.0, 24.0, 4.0, 4.0);
                    // Text is white on dark themes and black on light ones, so it contrasts with
                    // the rendered background.
                    SolidColorBrush textColor = ((!ThemeHelper.IsLightTheme) ? Brushes.White : Brushes.Black);
                    RenderTargetBitmap image = ChartGrid.GetImageFromVisual(margin, textColor);
                    RenderTitle(ref image);
                    RenderCopyright(ref image);
                    Clipboard.SetImage(image);
                }
                catch (Exception ex)
                {
                    ex.Log(null);
                }
                finally
                {
                    BusyScope.SetButtonVisibility(false);
                }
            }
        }
    }
}
