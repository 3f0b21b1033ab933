using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using DataModel;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.CustomSeries;

namespace ModelView.Controls
{
    /// <summary>
    /// The chart series of one risk management tool: a reward zone from the entry (base) price
    /// to the target and a risk zone to the stop, from the tool's bar over its days, or to the
    /// last bar when it has none. A hit on the series opens the tool's properties.
    /// </summary>
    internal sealed class RiskManagementToolSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        private const double FadedOpacity = 0.5;

        private ChartViewModel2 viewModel;
        private RiskManagementPropertiesEditor editor;

        private RiskManagementToolSeries(RiskManagement riskManagement)
        {
            RiskManagement = riskManagement;
            Opacity = FadedOpacity;
        }

        public RiskManagement RiskManagement { get; }

        /// <summary>
        /// True while the tool's properties dialog is open.
        /// </summary>
        public bool IsInConfigureMode => editor != null;

        /// <summary>
        /// A series on the region's category axis and price (right) axis.
        /// </summary>
        public static RiskManagementToolSeries Create(RiskManagement riskManagement, RegionAxisManager region)
        {
            return new RiskManagementToolSeries(riskManagement)
            {
                XAxis = region.XAxis,
                YAxis = region.RightYAxis
            };
        }

        /// <summary>
        /// Takes the chart's bars and draws the zones again.
        /// </summary>
        public void UpdateFromModel(ChartViewModel2 chartViewModel)
        {
            viewModel = chartViewModel;
            RenderSeries(false);
        }

        public void HighlightSeries() => Opacity = 1d;

        public void UnhighlightSeries() => Opacity = FadedOpacity;

        /// <summary>
        /// Opens the tool's properties; on OK the zones move with the entry price and the tool is
        /// handed back to the chart.
        /// </summary>
        public void NotifyVisualsHit()
        {
            if (IsInConfigureMode || viewModel == null)
                return;

            var settings = new RiskSettings { BaseValue = RiskManagement.BaseValue, StartDate = RiskManagement.Date, IsRiskRewardLocked = RiskManagement.RatioLocked };
            editor = new RiskManagementPropertiesEditor { DataContext = settings, Owner = Window.GetWindow(this) };
            try
            {
                editor.Populate(viewModel);
                if (editor.ShowDialog() == true)
                {
                    var shift = settings.BaseValue - RiskManagement.BaseValue;
                    RiskManagement.BaseValue = settings.BaseValue;
                    RiskManagement.HighValue += shift;
                    RiskManagement.LowValue += shift;
                    RiskManagement.Date = settings.StartDate;
                    RiskManagement.RatioLocked = settings.IsRiskRewardLocked;
                    viewModel.UpdateRiskManagement(RiskManagement);
                }
            }
            finally
            {
                editor = null;
            }
        }

        /// <summary>
        /// Closes an open properties dialog without taking its changes.
        /// </summary>
        public void InitiateCancellingAttemptToUpDate()
        {
            if (editor != null)
                editor.DialogResult = false;
        }

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            var bars = viewModel?.ViewBars?.ToList();
            if (bars == null || bars.Count == 0)
                yield break;

            var start = bars.FindIndex(bar => bar.StartTime.Date == RiskManagement.Date.Date);
            if (start < 0)
                yield break;

            var end = RiskManagement.Days > 0 ? Math.Min(bars.Count - 1, start + RiskManagement.Days) : bars.Count - 1;
            var xParams = new ScalerParams(SeriesViewer.WindowRect, ViewportRect, XAxis.IsInverted);
            var yParams = new ScalerParams(SeriesViewer.WindowRect, ViewportRect, YAxis.IsInverted);
            var left = XAxis.GetScaledValue(start, xParams);
            var right = XAxis.GetScaledValue(end + 1, xParams);
            var entry = YAxis.GetScaledValue(RiskManagement.BaseValue, yParams);

            // A short position earns below the entry and risks above it.
            var (reward, risk) = RiskManagement.IsShortPosition
                ? (RiskManagement.LowValue, RiskManagement.HighValue)
                : (RiskManagement.HighValue, RiskManagement.LowValue);
            yield return CreateZone(left, right, entry, YAxis.GetScaledValue(reward, yParams), RiskManagement.RewardColor ?? RiskManagement.DefaultRewardColor);
            yield return CreateZone(left, right, entry, YAxis.GetScaledValue(risk, yParams), RiskManagement.RiskColor ?? RiskManagement.DefaultRiskColor);
        }

        private Rectangle CreateZone(double left, double right, double y1, double y2, string color)
        {
            var zone = new Rectangle
            {
                Width = Math.Abs(right - left),
                Height = Math.Abs(y2 - y1),
                Fill = (Brush)new BrushConverter().ConvertFromString(color),
                Opacity = 0.4,
                DataContext = this
            };
            System.Windows.Controls.Canvas.SetLeft(zone, Math.Min(left, right));
            System.Windows.Controls.Canvas.SetTop(zone, Math.Min(y1, y2));
            return zone;
        }
    }
}
