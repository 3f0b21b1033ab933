/*
 * Places gauge controls for chart indicators on a chart's drawing canvas, replacing any gauge
 * already shown for the same indicator, and builds a correlated-symbol submenu on the labelled
 * gauge's context menu. The two add methods differ in control type and match rule: GaugeIndicator
 * instances match by Abbreviation, IndicatorGauge instances by reference to the same indicator.
 * When chart.AutoFitControls is set, gauges are wrapped in a Viewbox and matching looks inside
 * Viewboxes; otherwise gauges sit directly on the canvas. The labelled gauge subscribes
 * OnIndicatorContextMenuOpening, which rebuilds the submenu from a date-keyed history dictionary
 * each time the menu opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataModel;
using ModelView.Commands;
using ModelView.Models;
using Shared.TODataService;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class IndicatorSeriesBuilder
    {
        #region Toggle
        /// <summary>
        /// Does nothing when there is no view indicator, its view model is not a ChartViewModel2,
        /// or chart is null.
        /// </summary>
        private static void AddIndicatorItems(IChartIndicator chartIndicator, ChartControl chart)
        {
            var parent = chartIndicator?.GetViewIndicator();
            if(!(parent?.ViewModel is ChartViewModel2 viewModel) || chart == null)
                return;

            var indicator = new GaugeIndicator(parent);
            indicator.Margin = new Thickness(0);
            indicator.ContextMenu = ResourceLookup.GetTitleContextMenu();
            viewModel.ApplyScoreAndStrategy(indicator.DataContext as StrategyOption, parent, null);
            AddIndicatorMenuItems(parent, indicator.ContextMenu, indicator.DataContext as GaugeGroup);

            var drawingCanvas = chart.DrawingCanvas;
            if(chart.AutoFitControls)
            {
                // ToList snapshots the matches, because removing from Children while enumerating
                // the live collection would throw; any gauge with the same Abbreviation is
                // replaced, even from another indicator instance.
                foreach(UIElement child in drawingCanvas.Children
                    .OfType<Viewbox>()
                    .Where(v => v.Child is GaugeIndicator gauge && gauge.Indicator?.Abbreviation == parent.Abbreviation)
                    .ToList())
                {
                    drawingCanvas.Children.Remove(child);
                }
                // Returning here keeps the gauge from also being added unwrapped below.
                drawingCanvas.Children.Add(new Viewbox { Child = indicator });
                return;
            }

            // Without auto-fit only bare gauges are matched, so a Viewbox-wrapped gauge left from
            // auto-fit mode stays on the canvas.
            foreach(GaugeIndicator earlierGauge in drawingCanvas.Children
                    .OfType<GaugeIndicator>()
                    .Where(ic => ic.Indicator?.Abbreviation == parent.Abbreviation)
                    .ToList())
            {
                drawingCanvas.Children.Remove(earlierGauge);
            }
            drawingCanvas.Children.Add(indicator);
        }

        private static void AddLabelledIndicatorItems(IChartIndicator chartIndicator, ChartControl chart, params (string Param, string Value)[] parameters)
        {
            var parent = chartIndicator?.GetViewIndicator();
            if(!(parent?.ViewModel is ChartViewModel2 viewModel) || chart == null)
                return;

            var indicator = new IndicatorGauge(parent, parameters);
            indicator.Margin = new Thickness(10);
            indicator.ContextMenu = ResourceLookup.GetTitleContextMenu();
            // The hard cast requires the gauge's DataContext to be a GaugeGroup.
            viewModel.UpdateGauge((GaugeGroup)indicator.DataContext, parent, null);
            // Hooks the handler that refills the correlated-symbol submenu whenever this menu
            // opens.
            indicator.ContextMenuOpening += OnIndicatorContextMenuOpening;
            AddIndicatorMenuItems(parent, indicator.ContextMenu, indicator.DataContext as GaugeGroup);

            var drawingCanvas = chart.DrawingCanvas;
            if(chart.AutoFitControls)
            {
                foreach(UIElement child in drawingCanvas.Children
                    .OfType<Viewbox>()
                    .Where(v => v.Child is IndicatorGauge gauge && gauge.Indicator == parent)
                    .ToList())
                {
                    drawingCanvas.Children.Remove(child);
                }
                drawingCanvas.Children.Add(new Viewbox { Child = indicator });
                return;
            }

            foreach(IndicatorGauge earlierGauge in drawingCanvas.Children
                    .OfType<IndicatorGauge>()
                    .Where(ic => ic.Indicator == parent)
                    .ToList())
            {
                drawingCanvas.Children.Remove(earlierGauge);
            }
            drawingCanvas.Children.Add(indicator);
        }

        /// <summary>
        /// Attached only to IndicatorGauge controls, so the sender cast is expected to succeed.
        /// </summary>
        private static void OnIndicatorContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var gauge = sender as IndicatorGauge;
            var indicator = gauge.Indicator;

            if(!(indicator?.GetCustomData(ResourceStrings.Lookup(156443)) is Dictionary<DateTime, BullBearHistoryItem> allHistory))
                return;
            if(allHistory.IsNone())
                return;

            var vm = indicator.ViewModel as ChartViewModel2;
            // Uses the crosshair date only when the indicator is in the dashboard and the view
            // model follows the crosshair; otherwise the primary duration's newest date.
            var selectedDate = indicator?.InDashboard == true && vm != null && vm.DashboardFollowsCrosshair ? vm.CrosshairDate : vm?.PrimaryDurationNewest;

            // A missing date or one after the newest key falls back to the newest key; a date
            // before or between keys is kept and may find no entry, leaving history null.
            var lastKey = allHistory.Keys.LastOrDefault();
            if(!selectedDate.HasValue || selectedDate.Value > lastKey)
                selectedDate = lastKey;

            var history = allHistory.ItemWithKeyOrDefault(selectedDate);
            var correlatedSymbolIDs = history?.CorrelatedMarketValues?.Select(b => b.SymbolId).ToList();
            var menuName = ResourceStrings.Lookup(156458);
            var menuItems = gauge.ContextMenu.Items;
            // Looked up by Name so reopening the menu reuses one submenu instead of adding
            // another.
            var dropDown = menuItems.OfType<MenuItem>().FirstOrDefault(m => m.Name == menuName);
            if(dropDown == null)
            {
                var sep = menuItems.OfType<Separator>().FirstOrDefault();
                // Example: items [A, Sep, B] give sepIndex 1, the submenu goes to 2 giving [A,
                // Sep, D, B], and since 2 is not the last index a separator goes to 3, giving [A,
                // Sep, D, Sep, B].
                var sepIndex = menuItems.IndexOf(sep);
                dropDown = new MenuItem
                {
                    Name = menuName,
                    Header = ResourceStrings.Lookup(156493)
                };

                // With no separator the submenu is appended, preceded by a separator only if the
                // menu already has items.
                if(sepIndex == -1)
                {
                    if(menuItems.Count > 0)
                        menuItems.Add(new Separator());

                    menuItems.Add(dropDown);
                }
                else
                {
                    menuItems.Insert(++sepIndex, dropDown);
                    if(sepIndex != menuItems.Count - 1)
                        menuItems.Insert(++sepIndex, new Separator());
                }
            }
            // Cleared on every opening so symbols from a previously selected date do not linger.
            dropDown.Items.Clear();
            // Keeps only requested ids and orders them by their position in the correlated list,
            // so the menu follows the history's order.
            var symbols = BusinessServer.DataMgr.Instance.GetSymbolsBySymbolIds(correlatedSymbolIDs ?? new List<long>()).Where(s => correlatedSymbolIDs?.Contains(s.Id) == true).OrderBy(s => correlatedSymbolIDs.IndexOf(s.Id)).ToList();
            var viewSymbols = new List<Symbol>();
            var itemStyle = ResourceLookup.GetLegendStyle();
            // Values whose symbol was not resolved are skipped, so viewSymbols holds only symbols
            // that appear in the menu.
            history?.CorrelatedMarketValues.WhereAssigned().ForEach((ch, i) =>
            {
                var symbol = symbols.FirstOrDefault(s => s.Id == ch.SymbolId);
                if(symbol == null)
                    return;
                viewSymbols.Add(symbol);
                dropDown.Items.Add(new MenuItem { Header = symbol, Style = itemStyle });
            });

            // Null when no such parameter exists; string.Format then renders it as empty text.
            var paraName = indicator.Indicator.GetIndicatorParameters().FirstOrDefault(i => i.Name.IsSame("CorrelationPeriod"))?.Name;

            var headerText = new TextBlock
            {
                Text = string.Format(ResourceStrings.Lookup(156530), paraName, selectedDate),
                FontWeight = FontWeight.FromOpenTypeWeight(600)
            };
            var headerItem = new MenuItem
            {
                Header = headerText,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center
            };
            // Header and separator go on top after the symbol items were added.
            dropDown.Items.Insert(0, headerItem);
            dropDown.Items.Insert(1, new Separator());

            // With no correlated values only one plain item is added, and no open-chart command is
            // offered.
            if((history?.CorrelatedMarketValues).IsNone())
            {
                var opointer = dropDown.Items.Add(new MenuItem { Header = ResourceStrings.Lookup(117538) });
                return;
            }

            // The final item sends every resolved symbol, as an array, to the OpenChart command.
            dropDown.Items.Add(new Separator());
            var pointer = dropDown.Items.Add(new MenuItem
            {
                Header = ResourceStrings.Lookup(94826),
                Command = ViewCommands.OpenChart,
                CommandParameter = viewSymbols.ToArray()
            });
        }
        #endregion
    }
}
