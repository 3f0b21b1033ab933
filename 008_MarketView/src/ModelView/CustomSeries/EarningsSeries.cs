/*
 * Draws an earnings marker on a price chart for each earnings record that falls on a displayed
 * bar. The series reads its records from ItemsSource and its bars from the chart view model. It
 * first clears earlier earnings infoboxes from InfoCanvas, then yields one callout per matching
 * bar. An extra callout goes on a trailing look-forward bar when an upcoming report lies within a
 * week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel;
using DataProvider;
using Infragistics.Controls.Charts;
using MarketView;
using Shared;
using Utility;

namespace ModelView.CustomSeries
{
    public class EarningsSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        #region fields

        /// <summary>
        /// Set once in the constructor, so the one-week window does not move forward while this
        /// series instance lives.
        /// </summary>
        private readonly DateTime _oneWeekAhead;

        #endregion

        public EarningsSeries()
        {
            var now = DateTime.Now;
            _oneWeekAhead = now.AddDays(7);
        }

        #region public properties

        public System.Windows.Controls.Canvas InfoCanvas { get; set; }

        #endregion

        #region public methods

        protected override IEnumerable<UIElement> CreateUIElements()
        {
            // Yields no elements unless the items are earnings records, the context is the chart
            // view model and the axis has categories.
            if (!(ItemsSource is IEnumerable<EarningsRecord> earnings) ||
                !(DataContext is ChartViewModel2 viewModel) ||
                XAxis.ItemsCount == 0)
            {
                yield break;
            }

            var viewer = GetSeriesViewer();
            var xScalerParams = new ScalerParams(viewer.WindowRect, ViewportRect, XAxis.IsInverted);
            var yScalerParams = new ScalerParams(viewer.WindowRect, ViewportRect, YAxis.IsInverted);

            // Infoboxes left from earlier renders are removed before new callouts are built, so
            // they do not pile up.
            RemoveOldEarningsInfoboxes();

            foreach (var earning in earnings)
            {
                // Start and End are both the bar's start date, so a record matches only the first
                // bar starting on that same calendar day.
                var barIndexesPositions = viewModel.ViewBars
                    .Select((bar, i) => new { Start = bar.StartTime.Date, End = bar.StartTime.Date, Index = i })
                    .FirstOrDefault(b => b.Start <= earning.Date.Date && earning.Date.Date <= b.End);

                var viewBarIndex = barIndexesPositions?.Index ?? -1;

                if (viewBarIndex >= 0)
                {
                    var viewBar = viewModel.ViewBars.ElementAtOrDefault(viewBarIndex);

                    // Adding 0.5 centers the callout in the bar's category slot; for example,
                    // index 3 maps to position 3.5.
                    var xPos = XAxis.GetScaledValue(viewBarIndex + 0.5, xScalerParams);

                    yield return CreateEarningsCallout(xPos, ViewportRect.Top, viewModel, earning, viewBar is LookForwardBar);
                }
            }

            // The record must fall between the look-forward bar's start and the one-week limit,
            // and only the first such record is used.
            if (viewModel.ViewBars.LastOrDefault() is LookForwardBar lfBar &&
                earnings.FirstOrDefault((e) => e.Date >= lfBar.StartTime && e.Date <= _oneWeekAhead) is EarningsRecord forwardEarning)
            {
                var barIndexsOfLfBar = XAxis.GetScaledValue(viewModel.ViewBars.Count - 1 + 0.5, xScalerParams);
                yield return CreateEarningsCallout(barIndexsOfLfBar, ViewportRect.Top, viewModel, forwardEarning,
                    lfBar.StartTime.Date == forwardEarning.Date);
            }
        }

        private void RemoveOldEarningsInfoboxes()
        {
            if (InfoCanvas != null)
            {
                var infoboxes = InfoCanvas.Children.OfType<System.Windows.Controls.ContentControl>().Where((c) => c.Content is EarningPointControl.EarningPointData).ToList();
                foreach (var item in infoboxes)
                {
                    InfoCanvas.Children.Remove(item);
                }
            }
        }

        private EarningPointControl CreateEarningsCallout(double xPos, double yPos, ChartViewModel2 viewModel, EarningsRecord earning, bool isVisible)
        {
            EarningPointControl earningsCallout = new EarningPointControl(xPos, yPos, InfoCanvas, viewModel, earning, isVisible);
            // Keeps the callout inside the right edge with a 2-pixel margin: for xPos 500, width
            // 100 and right edge 520, xPos becomes 468 and the left edge 418.
            if (xPos + earningsCallout.ActualWidth / 2 > this.ViewportWorldRect.Right)
            {
                xPos = this.ViewportWorldRect.Right - earningsCallout.ActualWidth / 2 - 2;
            }
            Canvas.SetLeft(earningsCallout, xPos - (earningsCallout.ActualWidth / 2));
            // Pins the callout 10 pixels above the bottom of the viewport.
            Canvas.SetTop(earningsCallout, ViewportWorldRect.Bottom - earningsCallout.ActualHeight - 10);

            return earningsCallout;
        }

        /// <summary>
        /// Hit tests never resolve to an earnings item.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }

        protected override void PropertyUpdatedOverride(object sender, string propertyName, object oldValue, object newValue)
        {
            base.PropertyUpdatedOverride(sender, propertyName, oldValue, newValue);
        }
        #endregion
    }

}
