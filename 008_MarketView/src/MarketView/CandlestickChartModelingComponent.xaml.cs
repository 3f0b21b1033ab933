/*
 * Supports ChartPanel with small helper objects that LINQ queries and chart drawing use as
 * predicates and projections. Some match child controls by their DataContext, and others turn
 * indicator items into value, axis and label tuples for right-axis labels. BarItemEnumerator walks
 * the transition dates of a continuous futures contract, newest first. For each date it yields a
 * plot item spanning from that date's bar to where the previous, later item began. Each range ends
 * where the next one on the right starts, and the template keys alternate so neighbouring ranges
 * can be told apart.
 */
using BusinessServer;
using DataModel;
using ModelView;
using ModelView.Models;
using Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class ChartPanel : UserControl, RegionChartControl, ChartControl, ICrosshairPlotView
    {
        private sealed partial class CustomLineMatcher
        {
            /// <summary>
            /// Reports whether the control's DataContext, taken as text, is absent from Pages. A
            /// null DataContext becomes a null key.
            /// </summary>
            internal bool IsPageMissing(ContentControl control)
            {
                object content = control.DataContext;
                string pageName = content == null ? null : content.ToString();
                return !this.Pages.ContainsKey(pageName);
            }

            /// <summary>
            /// An indicator passes only if it sits in the owner's region, its base abbreviation
            /// equals the looked-up resource string, and it is valid for this line template.
            /// IsActive is compared with false, so a null IsActive still counts as active.
            /// </summary>
            internal bool IsIndicatorVisible(ViewIndicator indicator)
            {
                return indicator.Region == this.Owner.region
                    && indicator.BaseAbbreviation == ResourceStrings.Lookup(144770)
                    && indicator.GetIsValidForView(this.LineTemplate)
                    && indicator.IsActive != false;
            }

            internal (ViewIndicatorItem, double, AxisType) CreateIndicatorItem(ViewIndicatorItem item)
            {
                return (item, this.Owner.GetIndicatorValue(item, this.LineTemplate, item.Axis), item.Axis);
            }

            /// <summary>
            /// Places one right-axis label from the tuple's name, value and the two label strings.
            /// The indicator and axis parts of the tuple are not passed on.
            /// </summary>
            internal void ApplyPage((string, ViewIndicator, double, AxisType, string, string) page)
            {
                // The future-bars offset is fetched on the first call only and reused for every
                // later page on this instance.
                if (!this.CachedOffset.HasValue)
                {
                    this.CachedOffset = this.Owner.GetFutureBarsOffset();
                }

                this.Owner.PlaceRightAxisLabel(page.Item1, page.Item3, page.Item5, page.Item6, this.CachedOffset.Value);
            }

            /// <summary>
            /// Pairs a point with the right-axis value for its long component under the current
            /// line template.
            /// </summary>
            internal ((long, float), double) CreatePriceTuple((long, float) point)
            {
                return (point, this.Owner.GetNumericValueForAxis(point.Item1, this.LineTemplate, AxisType.Right));
            }
        }

        /// <summary>
        /// Its selectors, ViewModel2 and Owner must be set before either method is called.
        /// CreateItemTuple output feeds CreateLabelTuple.
        /// </summary>
        private sealed class IndicatorItemMapper
        {
            public Func<ViewIndicatorItem, ChartViewModel2, AxisType, double> ItemValueSelector;
            public ChartViewModel2 ViewModel2;
            public Func<ViewIndicatorItem, string> ItemNameSelector;
            public ChartPanel Owner;
            public Func<ViewIndicatorItem, Color> ItemColorSelector;

            internal (ViewIndicatorItem, double, AxisType) CreateItemTuple(ViewIndicatorItem item)
            {
                return (item, this.ItemValueSelector(item, this.ViewModel2, item.Axis), item.Axis);
            }

            /// <summary>
            /// Produces the name, value, axis, formatted Y-axis text for that axis, and color
            /// string for one entry.
            /// </summary>
            internal (string, double, AxisType, string, string) CreateLabelTuple((ViewIndicatorItem, double, AxisType) entry)
            {
                return (
                    this.ItemNameSelector(entry.Item1),
                    entry.Item2,
                    entry.Item3,
                    this.Owner.FormatYAxisLabel(this.Owner.SelectYAxis(entry.Item1.Axis), entry.Item2),
                    this.Owner.FormatColorString(this.ItemColorSelector(entry.Item1)));
            }
        }

        private sealed class ContentNameFilter
        {
            public string ContentName;

            internal bool MatchesContentName(ContentControl control)
            {
                // Static object.Equals matches when both are null or when DataContext is an equal
                // string.
                return Equals(this.ContentName, control.DataContext);
            }
        }

        private sealed class ContentNamePredicate
        {
            public string ContentName;

            internal bool IsContentNamed(ContentControl control)
            {
                return Equals(this.ContentName, control.DataContext);
            }
        }

        private sealed class StrikePriceFilter
        {
            public long StrikePrice;

            /// <summary>
            /// long.Equals(object) is true only when DataContext is a boxed long of the same value.
            /// A boxed int or a string never matches.
            /// </summary>
            internal bool MatchesStrikePrice(StrikePriceInfoControl control)
            {
                return this.StrikePrice.Equals(control.DataContext);
            }
        }

        private sealed partial class BarItemEnumerator : IEnumerable<IPlotItem>, IEnumerable, IEnumerator<IPlotItem>, IDisposable, IEnumerator
        {
            /// <summary>
            /// States are 0 before the first MoveNext, -3 while the transition enumerator is live,
            /// 1 after yielding an item, and -1 when finished.
            /// </summary>
            private int state;
            private IPlotItem current;
            private int initialThreadId;
            private ChartViewModel2 point;
            public ChartViewModel2 Point;
            private string firstTemplateKey;
            public string FirstTemplate;
            private string secondTemplateKey;
            public string SecondTemplate;
            private bool isVisible;
            public bool IsVisible;
            private List<IBar> bars;
            private Dictionary<long, Symbol> symbolsByKey;
            /// <summary>
            /// Right bar index of the next range, which starts at the first look-forward bar or the
            /// last bar and then moves left.
            /// </summary>
            private int endX;
            private bool alternate;
            private int nextId;
            private List<ContinuousContractTransitionDateData>.Enumerator transitionEnumerator;
            private int startX;

            public BarItemEnumerator(int state)
            {
                this.state = state;
                this.initialThreadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// The dates enumerator is released only in the states where it is open.
            /// </summary>
            void IDisposable.Dispose()
            {
                if (this.state == -3 || this.state == 1)
                {
                    this.ReleaseEnumerator();
                }
            }

            bool IEnumerator.MoveNext()
            {
                bool finished = false;
                try
                {
                    // First call: checks the preconditions, gathers bars, symbols and dates, and
                    // sets up the loop. Any failed check ends the sequence with no items.
                    if (this.state == 0)
                    {
                        this.state = -1;
                        SymbolHolder holder = new SymbolHolder();

                        Symbol symbol = this.point?.Symbol?.Symbol;
                        if (symbol is null || symbol.ContractType != ContractType.FutureContinuous)
                        {
                            finished = true;
                            return false;
                        }

                        this.bars = this.point.ViewBars.ToList();
                        if (this.bars.IsNone())
                        {
                            finished = true;
                            return false;
                        }

                        // Symbols passing IsSpreadSymbol, ordered by GetSymbolDate. The first of
                        // them becomes the fallback transition symbol.
                        List<Symbol> symbols = this.point.Symbol.Market.GetSymbols()
                            .Where(DelegateCache.Instance.IsSpreadSymbol)
                            .OrderBy(DelegateCache.Instance.GetSymbolDate)
                            .ToList();
                        List<ContinuousContractTransitionDateData> dates = TransitionDatesCache.GetInDescendingDateOrder(this.point.Symbol.Symbol).ToList();

                        holder.TransitionSymbol = symbols.FirstOrDefault();
                        // When no date satisfies the holder's MatchesTransitionDate, a date at the
                        // first bar's day is appended for the first symbol. Because the list is
                        // newest first, it lands at the end and closes the leftmost range.
                        if (!(holder.TransitionSymbol is null) && dates.IsNone(holder.MatchesTransitionDate))
                        {
                            var firstDate = new ContinuousContractTransitionDateData();
                            DateTime firstBarTime = this.bars.FirstOrDefault().StartTime;
                            firstDate.Date = firstBarTime.Date;
                            firstDate.SymbolId = (int)holder.TransitionSymbol.ID;
                            dates.Add(firstDate);
                        }

                        // ToDictionary throws if two symbols give the same id.
                        this.symbolsByKey = symbols.ToDictionary(DelegateCache.Instance.GetSymbolId);

                        if (dates.IsNone())
                        {
                            finished = true;
                            return false;
                        }

                        // For example, with 100 bars and no look-forward bar, endX becomes 99.
                        this.endX = this.point.ViewBars.IndexOf(DelegateCache.Instance.IsLookForwardBar);
                        if (this.endX == -1)
                        {
                            this.endX = this.bars.Count - 1;
                        }

                        this.alternate = true;
                        this.nextId = 1;
                        this.transitionEnumerator = dates.GetEnumerator();
                        this.state = -3;
                    }
                    else if (this.state == 1)
                    {
                        this.state = -3;
                        // Resuming after an item: if that item began at bar 0, no earlier range
                        // can be drawn, so the sequence stops.
                        if (this.startX == 0)
                        {
                            this.ReleaseEnumerator();
                            finished = true;
                            return false;
                        }
                    }
                    else
                    {
                        finished = true;
                        return false;
                    }

                    // Dates with no bar on the same day are skipped. Trace with transitions at
                    // bars 60 and 20 plus the appended first date at bar 0: items span 60–99,
                    // 20–60 and 0–20.
                    while (this.transitionEnumerator.MoveNext())
                    {
                        ContinuousContractTransitionDateData transition = this.transitionEnumerator.Current;
                        BarDateFilter filter = new BarDateFilter();
                        filter.BarDate = transition.Date;

                        IBar bar = this.bars.FirstOrDefault(filter.IsSameDateAsBar);
                        if (bar is null)
                        {
                            continue;
                        }

                        this.startX = this.bars.IndexOf(bar);

                        string label;
                        // When IsVisible is false every label is empty. Otherwise the label is the
                        // symbol's name, or null if the id has no symbol.
                        if (this.isVisible)
                        {
                            Symbol labelSymbol = this.symbolsByKey.ItemWithKeyOrDefault(transition.SymbolId);
                            label = labelSymbol is null ? null : labelSymbol.Name;
                        }
                        else
                        {
                            label = "";
                        }

                        // Ids count from 1, and the first item uses the first template key.
                        IPlotItem item = new IPlotItem
                        {
                            Id = this.nextId++,
                            TemplateKey = this.alternate ? this.firstTemplateKey : this.secondTemplateKey,
                            Label = label,
                            StartX = this.startX,
                            EndX = this.endX
                        };

                        if (this.symbolsByKey.ContainsKey(transition.SymbolId))
                        {
                            Symbol tooltipSymbol = this.symbolsByKey[transition.SymbolId];
                            item.Tooltip = tooltipSymbol is null ? null : tooltipSymbol.Description;
                        }

                        // The next, earlier range ends where this one starts.
                        this.endX = this.startX;
                        this.alternate = !this.alternate;
                        this.current = item;
                        this.state = 1;
                        finished = true;
                        return true;
                    }

                    this.ReleaseEnumerator();
                    this.transitionEnumerator = default(List<ContinuousContractTransitionDateData>.Enumerator);
                    finished = true;
                    return false;
                }
                finally
                {
                    // Reached only when an exception left the method, so the enumerator is still
                    // released.
                    if (!finished)
                    {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            /// <summary>
            /// Marks the iterator finished and disposes the list enumerator.
            /// </summary>
            private void ReleaseEnumerator()
            {
                this.state = -1;
                this.transitionEnumerator.Dispose();
            }

            IPlotItem IEnumerator<IPlotItem>.Current
            {
                get
                {
                    return this.current;
                }
            }

            /// <summary>
            /// Restarting is not supported; the state cannot be rewound.
            /// </summary>
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.current;
                }
            }
        }
    }
}
