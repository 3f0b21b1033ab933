using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using BusinessServer;
using DataModel;
using ModelView.Models;

namespace MarketView
{
    // Members the chart's views, its tiled tab, its dashboard and its series call on it.
    internal sealed partial class ChartViewModel2
    {
        private double? crosshairX;
        private bool isSelectedTile;
        private bool showRelativePerformance;
        private EventHandler detachedPageChangedHandler;

        public string Title => GetTitle();

        public Visibility Visibility => IsVisible ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The crosshair's place on the category axis: the bar index plus the fraction across the
        /// bar; null until the mouse has been over the chart.
        /// </summary>
        public double? CrosshairX
        {
            get => crosshairX;
            private set => SetProperty(ref crosshairX, value);
        }

        /// <summary>
        /// Moves the crosshair; its date becomes the start of the bar under it (null off the bars).
        /// </summary>
        public void SetCrosshairX(double x)
        {
            CrosshairX = x;
            var bars = ViewBars;
            var index = (int)Math.Floor(x);
            CrosshairDate = bars != null && index >= 0 && index < bars.Count ? bars[index].StartTime : (DateTime?)null;
        }

        /// <summary>
        /// A chart takes part in the tile arrangement while it is in a tiled tab.
        /// </summary>
        public bool IsActive => IsPartOfTiledTab;

        public bool IsSelectedTile
        {
            get => isSelectedTile;
            set => SetProperty(ref isSelectedTile, value);
        }

        /// <summary>
        /// Puts the chart into a tiled tab at the given position; a null tab takes it out.
        /// </summary>
        public void SetTiledTab(TiledTabViewModel tab, int position)
        {
            ParentTileVM = tab;
            SortIndex = position;
        }

        /// <summary>
        /// Every copy of the bar indicator on the chart.
        /// </summary>
        public IEnumerable<ViewIndicator> BarIndicators => ChartModel.GetByIndicatorAbbreviation(Bar);

        /// <summary>
        /// The index-compare indicator whose first series is the relative performance.
        /// </summary>
        public ViewIndicator RelativePerformanceIndicator => Indicators.FirstOrDefault(i => i.IsIndexCompare);

        public bool ShowRelativePerformance
        {
            get => showRelativePerformance;
            private set => SetProperty(ref showRelativePerformance, value);
        }

        /// <summary>
        /// Shows or hides the relative performance panel; it shows only with a range to show.
        /// </summary>
        public Task PortfolioSubscribeAsync(bool state)
        {
            ShowRelativePerformance = state && RelativePerformanceMax > RelativePerformanceMin;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes the line off the chart; the panes drop its control on the delete notice.
        /// </summary>
        public void RemoveCustomLine(CustomLine2 line)
        {
            if (line == null || CustomLines == null || !CustomLines.Remove(line))
                return;
            RaiseCustomLineDeleted(line);
            NotifyCustomLinesChanged();
        }

        /// <summary>
        /// Deselects the given line and every line of the chart.
        /// </summary>
        public void ClearSelections(CustomLine2 line)
        {
            line?.SetSelected(false);
            foreach (var other in CustomLines ?? Enumerable.Empty<CustomLine2>())
                other.SetSelected(false);
        }

        /// <summary>
        /// Closing the dashboard takes every indicator out of it.
        /// </summary>
        public void OnDashboardClosed()
        {
            SetIndicatorsInDashboard(Indicators.Where(i => i.InDashboard).ToList(), false);
        }

        /// <summary>
        /// A click on a candlestick pattern opens that pattern's help.
        /// </summary>
        public Task MouseLeftButtonDownOnSeriesElement(TaldaDex.Code.CandlestickPattern pattern)
        {
            return pattern == null ? Task.CompletedTask : FindCandlestickPatternAsync(pattern.PatternType);
        }

        public Task RefreshDataAsync() => RefreshAsync();

        /// <summary>
        /// Loads the chart's bars again and shows them as Renko boxes.
        /// </summary>
        public async Task RefreshAlternateAsync()
        {
            await RefreshAsync();
            if (DataBars is { } data)
                SetBars(Duration, new Shared.BarsData(ToRenkoBoxes(data.Bars), data.EarningsData, data.OptionData));
        }

        /// <summary>
        /// Restores the chart to the standard template.
        /// </summary>
        public Task DrawChart() => ReloadTemplateAsync();

        /// <summary>
        /// The views bracket an indicator change with these; the chart is busy in between.
        /// </summary>
        public void BeginIndicatorUpdate() => BeginBusy();

        public void EndIndicatorUpdate() => EndBusy();

        /// <summary>
        /// Refreshes the bindings of the custom lines after their selection was cleared.
        /// </summary>
        public void NoOpRefresh() => OnPropertyChanged(nameof(CustomLines));

        /// <summary>
        /// While the loading curtain is up the views' page-change handlers are held apart, so they
        /// are not told of page changes; SetHorizontalRangeRectFromViewModel hands them back and
        /// gives them the chart's page range once.
        /// </summary>
        public void Detach()
        {
            detachedPageChangedHandler += UpdateUIAfterPageChangedHandler;
            UpdateUIAfterPageChangedHandler = null;
        }

        public void SetHorizontalRangeRectFromViewModel()
        {
            UpdateUIAfterPageChangedHandler += detachedPageChangedHandler;
            detachedPageChangedHandler = null;
            RaisePageChanged();
        }

        /// <summary>
        /// A chart template chosen as the custom view is applied to the chart's view; a tiled one
        /// replaces the chart's pane by a tiled tab for its symbol.
        /// </summary>
        public void UpdateActiveView(TemplateBase template)
        {
            if (template is Template chartTemplate)
                ApplyTemplate(chartTemplate, true);
            else if (template is TiledTemplate tiledTemplate)
                TiledLayoutManager.ReplaceWithTiledTemplate(this, tiledTemplate);
        }

        /// <summary>
        /// Before another view is chosen, changes of the current one are saved.
        /// </summary>
        public Task SaveCurrentView() => IsViewDirty ? SaveManagerView() : Task.CompletedTask;

        /// <summary>
        /// Writes the chart's view into its template and saves it; system templates are not
        /// overwritten.
        /// </summary>
        public async Task SaveManagerView()
        {
            var template = Template;
            if (template == null || !template.IsUserTemplate)
                return;
            template.ApplyFrom(ChartModelView);
            await Task.Run(() => TemplateManager.Instance.SaveTemplate(template));
            Utility.Messaging.Messenger.Default.Send(new TemplateChangedMessage(template));
        }
    }
}
