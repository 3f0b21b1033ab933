/*
 * Small nested helper classes each hold one captured value and expose a predicate or factory
 * method, which is passed on as a delegate for filtering indicators, building column/label pairs,
 * matching symbols or templates, validating portfolios and showing messages. The structs
 * implementing IAsyncStateMachine each drive one awaited call on the owning PortfolioViewModel.
 * They share one protocol: a state other than 0 starts the call; an unfinished awaiter is parked
 * with state 0; resuming restores it and sets state -1; completion or failure sets state -2.
 * Task-returning operations use AsyncTaskMethodBuilder, and fire-and-forget ones use
 * AsyncVoidMethodBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Threading;
using DataModel;
using MarketView;
using ModelView.Models;
using ModelView.Services;
using ModelView.Views.Helpers;
using Utility.Helpers;
using ViewMarket = ModelView.Models.ViewMarket;

namespace ModelView.ViewModels
{
    internal sealed partial class PortfolioViewModel : ObservableViewModel
    {
        /// <summary>
        /// Holds a name-keyed set of indicators so that grid and chart columns can be tested
        /// against it by delegate.
        /// </summary>
        private sealed class AvailableIndicatorFilter
        {
            /// <summary>
            /// Keys are compared to Column.Name, so keys must be indicator names; the field must be
            /// set before either test runs, or ContainsKey is called on null.
            /// </summary>
            public Dictionary<string, Indicator> avail;

            /// <summary>
            /// Returns true when the history grid column's name is missing from avail, so it
            /// selects the columns that are not available.
            /// </summary>
            internal bool IsNotAvailableHistory(ColumnLabelPair<Indicator, HistoryGrid> test)
            {
                return !avail.ContainsKey(test.Column.Name);
            }

            /// <summary>
            /// Same test as IsNotAvailableHistory, for columns paired with a chart.
            /// </summary>
            internal bool IsNotAvailableChart(ColumnLabelPair<Indicator, Chart> test)
            {
                return !avail.ContainsKey(test.Column.Name);
            }
        }

        /// <summary>
        /// Captures one grid so that a method group can turn each indicator into a pair bound to
        /// that same grid.
        /// </summary>
        private sealed class GridScope
        {
            public HistoryGrid grid;

            /// <summary>
            /// Every pair created by one GridScope shares the same grid reference; set grid before
            /// using this as a selector.
            /// </summary>
            internal ColumnLabelPair<Indicator, HistoryGrid> CreateHistoryPair(Indicator ind)
            {
                return new ColumnLabelPair<Indicator, HistoryGrid>(ind, grid);
            }
        }

        /// <summary>
        /// Chart counterpart of GridScope: every pair it creates is bound to the one captured
        /// chart.
        /// </summary>
        private sealed class ChartFactory
        {
            public Chart chart;

            internal ColumnLabelPair<Indicator, Chart> CreateChartPair(Indicator ind)
            {
                return new ColumnLabelPair<Indicator, Chart>(ind, chart);
            }
        }

        /// <summary>
        /// Finds the indicator item whose name equals the captured item's name.
        /// </summary>
        private sealed class IndicatorItemMatcher
        {
            public IndicatorItem item;

            internal bool MatchesItem(IndicatorItem candidate)
            {
                // string.Equals is ordinal and case-sensitive, so "Rsi" does not match "RSI"; two
                // null names count as equal.
                return string.Equals(candidate.Name, item.Name);
            }
        }

        /// <summary>
        /// Matches chart lines that belong to one item of the captured core indicator.
        /// </summary>
        private sealed class CoreGaugeScope
        {
            public Indicator aiCoreIndicator;
            public IndicatorItem gaugeItem;

            internal bool MatchesGaugeLine(Line line)
            {
                // The expected key is rebuilt from the indicator and item on every call, so a line
                // matches only if its ItemKey equals that full abbreviation exactly (ordinal).
                return string.Equals(line.ItemKey, IndicatorAbbreviationsHelper.FullAbbreviation(aiCoreIndicator, gaugeItem));
            }
        }

        /// <summary>
        /// Wraps a message being built so it can be shown later through a parameterless delegate.
        /// </summary>
        private sealed class MessageDisplay
        {
            public StringBuilder msg;

            /// <summary>
            /// Reads msg when called, not when the delegate is created, so text appended afterwards
            /// is still shown; a new MessageService is created for each call.
            /// </summary>
            internal void ShowStringMessage()
            {
                MessageService service = new MessageService();
                service.ShowRenewalMessage(msg.ToString());
            }

            /// <summary>
            /// Same as ShowStringMessage but uses ShowMessage instead of ShowRenewalMessage.
            /// </summary>
            internal void ShowMessage2()
            {
                MessageService service = new MessageService();
                service.ShowMessage(msg.ToString());
            }
        }

        /// <summary>
        /// Captures one symbol and matches markets and view symbols to it by symbol name.
        /// </summary>
        private sealed class SymbolContext
        {
            public Symbol symbol;

            internal bool MatchesMarket(ComplexMarket market)
            {
                // A market qualifies only if one of its symbols has the same name and
                // ViewMarket.CanOpenMarket also accepts it; a market that contains the symbol but
                // cannot be opened yields false.
                if (market.GetSymbols().Any(s => s.Name == symbol.Name))
                {
                    return ViewMarket.CanOpenMarket(market);
                }
                return false;
            }

            internal bool MatchesViewSymbol(ViewSymbol viewSymbol)
            {
                // Matches by name only, so distinct Symbol instances with the same name count as
                // equal.
                return viewSymbol.Symbol.Name == symbol.Name;
            }
        }

        /// <summary>
        /// Like SymbolContext but reads the symbol from a view, and its market test omits the
        /// CanOpenMarket check.
        /// </summary>
        private sealed class ViewContext2
        {
            public ISingleMarketView view;

            internal bool MatchesViewMarket(ComplexMarket cm)
            {
                // view.Symbol is read on every call, so the current symbol of the view is used,
                // not the one it had when captured.
                return cm.GetSymbols().Any(s => s.Name == view.Symbol.Name);
            }

            internal bool MatchesViewSymbolOfView(ViewSymbol viewSymbol)
            {
                return viewSymbol.Symbol.Name == view.Symbol.Name;
            }
        }

        /// <summary>
        /// Pairs chart tabs with the captured view symbol for projection by delegate.
        /// </summary>
        private sealed class RolloverContext
        {
            public ViewSymbol currentToAdd;
            public Func<IChartTab, ValueTuple<IChartTab, ViewSymbol>> PairSelector;
            public Func<IChartTab, ValueTuple<IChartTab, ViewSymbol>> AltPairSelector;

            /// <summary>
            /// Each tab is paired with the same currentToAdd; PairWithAltSymbol returns an
            /// identical pair.
            /// </summary>
            internal ValueTuple<IChartTab, ViewSymbol> PairWithSymbol(IChartTab tab)
            {
                return new ValueTuple<IChartTab, ViewSymbol>(tab, currentToAdd);
            }

            internal ValueTuple<IChartTab, ViewSymbol> PairWithAltSymbol(IChartTab tab)
            {
                return new ValueTuple<IChartTab, ViewSymbol>(tab, currentToAdd);
            }
        }

        /// <summary>
        /// Tests whether a chart tab shows any symbol from the captured sequence.
        /// </summary>
        private sealed class OpenViewsFilterState
        {
            public IEnumerable<ViewSymbol> symbols;

            internal bool HasMatchingSymbol(IChartTab tab)
            {
                // A fresh predicate is made for each tab so that the name comparison uses that
                // tab's symbol; symbols may be enumerated once per tab.
                SymbolMatchPredicate predicate = new SymbolMatchPredicate();
                predicate.tab = tab;
                return LinqHelper.IsAny<ViewSymbol>(symbols, new Func<ViewSymbol, bool>(predicate.MatchesSymbol));
            }
        }

        /// <summary>
        /// Matches view symbols against the symbol shown in one chart tab.
        /// </summary>
        private sealed class SymbolMatchPredicate
        {
            public IChartTab tab;

            internal bool MatchesSymbol(ViewSymbol viewSymbol)
            {
                // Compares names through tab.Symbol.Symbol, so both the tab's view symbol and its
                // inner symbol must be set.
                return viewSymbol.Symbol.Name == tab.Symbol.Symbol.Name;
            }
        }

        /// <summary>
        /// Lets Validate on a captured mobile portfolio run as a parameterless delegate.
        /// </summary>
        private sealed class LoadContext
        {
            public MobilePortfolio mobilePortfolio;

            internal void ValidateMobilePortfolio()
            {
                mobilePortfolio.Validate();
            }
        }

        /// <summary>
        /// Same role as LoadContext, with its own field name.
        /// </summary>
        private sealed class MobilePortfolioChecker
        {
            public MobilePortfolio MobilePortfolio;

            internal void CheckMobilePortfolio()
            {
                MobilePortfolio.Validate();
            }
        }

        /// <summary>
        /// Matches chart tabs that use the captured template, compared by template name.
        /// </summary>
        private sealed class DirtyCheckState
        {
            public Template template;
            public Func<IChartTab, bool> TemplateFilter;

            internal bool MatchesTemplate(IChartTab tab)
            {
                // Ordinal comparison of names; a tab with a null Template throws here.
                return string.Equals(tab.Template.Name, template.Name);
            }
        }

        /// <summary>
        /// Runs CheckIfHasData as a delegate and keeps its result for the caller to read
        /// afterwards.
        /// </summary>
        private sealed class DataStateChecker
        {
            public PortfolioViewModel ViewModel;
            public bool hasData;

            internal void UpdateHasData()
            {
                // hasData keeps its previous value until this runs, so read it only after the
                // delegate has executed.
                hasData = ViewModel.CheckIfHasData();
            }
        }

        /// <summary>
        /// Passes a snapshot of the view model's symbols to
        /// IntelliScanCollectionViewModel.Instance.AddToIntelliScan and completes the builder's
        /// task when that call ends.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct AddToIntelliScanStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Not 0 means the work has not started; 0 means suspended on awaiter; -1 means
            /// resumed; -2 means finished.
            /// </summary>
            public int state;
            public AsyncTaskMethodBuilder builder;
            public PortfolioViewModel viewModel;
            /// <summary>
            /// Kept in a field because the builder boxes this struct on the first suspension, and
            /// later MoveNext calls run on that boxed copy, where locals do not survive.
            /// </summary>
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        // ToList copies the symbol collection at this point, so later changes to
                        // _symbols do not affect the list passed on.
                        current = IntelliScanCollectionViewModel.Instance.AddToIntelliScan(viewModel._symbols.ToList()).GetAwaiter();
                        // If the task has already finished, execution falls through to GetResult
                        // with no suspension and no state change.
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            // Registers this struct for resumption, so MoveNext runs again with
                            // state 0 when the task completes.
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        // Takes the parked awaiter back and clears the field so the completed task
                        // is no longer referenced.
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    // Rethrows any exception from the awaited task, so it reaches the catch below
                    // and faults the builder's task.
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    // -2 marks the machine as done, so a stray extra MoveNext call would start the
                    // work again instead of resuming.
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            /// <summary>
            /// Hands the builder the boxed copy it must resume on.
            /// </summary>
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Fire-and-forget run of CollectSymbolsAsync; with AsyncVoidMethodBuilder there is no
        /// task, so a failure goes to SetException, which reports it through the captured
        /// synchronization context instead of to an awaiting caller.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CollectSymbolsStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncVoidMethodBuilder builder;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        current = viewModel.CollectSymbolsAsync().GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Awaits CollectionHelper.OpenViewsAsync for the given view kind over all of the view
        /// model's symbols.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct OpenViewStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            /// <summary>
            /// Must be set before the first MoveNext; it is read only on the first entry.
            /// </summary>
            public ViewKind viewKind;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        // _symbols is passed as it is, not copied, unlike in
                        // AddToIntelliScanStateMachine.
                        current = CollectionHelper.OpenViewsAsync(viewKind, viewModel._symbols, null).GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Opens a chart view by awaiting OpenViewAsync with ViewKind.Chart, so it follows the same
        /// path as OpenViewStateMachine.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct OpenChartViewStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        current = viewModel.OpenViewAsync(ViewKind.Chart).GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Fire-and-forget run of ReloadAsync on the view model, with the same void-builder failure
        /// reporting as CollectSymbolsStateMachine.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct RefreshStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncVoidMethodBuilder builder;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        current = viewModel.ReloadAsync().GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Grid counterpart of OpenChartViewStateMachine: awaits OpenViewAsync with ViewKind.Grid.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct OpenGridViewStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        current = viewModel.OpenViewAsync(ViewKind.Grid).GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Fire-and-forget run that awaits SaveAsync on the view model.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct ReloadStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncVoidMethodBuilder builder;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                try
                {
                    TaskAwaiter current;
                    if (state != 0)
                    {
                        current = viewModel.SaveAsync().GetAwaiter();
                        if (!current.IsCompleted)
                        {
                            state = 0;
                            awaiter = current;
                            builder.AwaitUnsafeOnCompleted(ref current, ref this);
                            return;
                        }
                    }
                    else
                    {
                        current = awaiter;
                        awaiter = default(TaskAwaiter);
                        state = -1;
                    }
                    current.GetResult();
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        /// <summary>
        /// Asks the user for a file, marks the view model busy, opens the chosen file, then clears
        /// the busy mark; errors from opening are logged and shown, and are not passed to the
        /// caller.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct OpenFileStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            public PortfolioViewModel viewModel;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                // A local, not a field, so after a resume it holds the default value and the
                // chosen file name is gone; the resume path must not depend on it.
                FileDialogResult dialogResult = default(FileDialogResult);
                // A local copy of state is kept because the finally block must see whether this
                // pass suspended (0) or ran to the end.
                int currentState = state;
                PortfolioViewModel owner = viewModel;
                try
                {
                    if (currentState != 0)
                    {
                        // Runs only on the first entry; errors here or in BeginBusy skip the inner
                        // handlers and fault the builder's task directly.
                        dialogResult = PortfolioFileService.ShowFileOpenDialog();
                        owner.BeginBusy();
                    }
                    try
                    {
                        try
                        {
                            // currentState == 0 lets a resumed pass into the branch even though
                            // dialogResult is now default; on the first pass a cancelled or
                            // invalid dialog skips the open completely.
                            if (currentState == 0 || dialogResult.IsValid)
                            {
                                TaskAwaiter current;
                                if (currentState != 0)
                                {
                                    current = owner.OpenFileDirectAsync(dialogResult.FileName, false).GetAwaiter();
                                    if (!current.IsCompleted)
                                    {
                                        // Setting the local to 0 before returning makes the
                                        // finally block skip EndBusy, so the busy mark stays on
                                        // while the open is pending.
                                        currentState = 0;
                                        state = 0;
                                        awaiter = current;
                                        builder.AwaitUnsafeOnCompleted(ref current, ref this);
                                        return;
                                    }
                                }
                                else
                                {
                                    current = awaiter;
                                    awaiter = default(TaskAwaiter);
                                    currentState = -1;
                                    state = -1;
                                }
                                current.GetResult();
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception is boxed in an ErrorHolder so that its
                            // ShowErrorMessage can run later on the UI thread as a parameterless
                            // Action.
                            ErrorHolder errorHolder = new ErrorHolder();
                            errorHolder.Error = ex;
                            ErrorLogger.Log(errorHolder.Error, ResourceStrings.Lookup(207747));
                            // Queued at ContextIdle priority rather than shown at once, and this
                            // method does not wait for the message box.
                            DispatcherHelper.InvokeOnUi(new Action(errorHolder.ShowErrorMessage), DispatcherPriority.ContextIdle);
                        }
                    }
                    finally
                    {
                        // Example: dialog accepted and open suspends, so currentState is 0 and
                        // EndBusy is skipped; after the resume currentState is -1 and EndBusy runs
                        // once. A first entry that skips the open calls EndBusy only when its
                        // starting state is negative.
                        if (currentState < 0)
                        {
                            owner.EndBusy();
                        }
                    }
                }
                catch (Exception ex)
                {
                    state = -2;
                    builder.SetException(ex);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private partial struct OpenAsyncStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Same roles as state, builder, viewModel and awaiter in the other machines, but with
            /// capitalised names; resumption depends on awaiter being a field.
            /// </summary>
            public int State;
            public AsyncVoidMethodBuilder Builder;
            public PortfolioViewModel ViewModel;
            private TaskAwaiter awaiter;
        }
    }
}
