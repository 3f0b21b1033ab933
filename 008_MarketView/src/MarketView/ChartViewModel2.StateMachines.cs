/*
 * Runs the chart's async work by hand for four jobs: adding indicators, loading one indicator,
 * applying a template, and opening a market chart from a symbol key. Each MoveNext shown runs its
 * synchronous lead-in, starts one awaited task, and if that task is not yet done, stores the
 * awaiter, sets state to 0 and returns; the builder calls MoveNext again on completion, which
 * takes the resume branch. State -1 means running, 0 means suspended at the single await, and -2
 * means finished, with the builder given SetResult or SetException. The indicator jobs bracket
 * their work with RaiseIndicatorsChanging and OnIndicatorsChanged on the owning chart.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BusinessServer;
using ModelView;
using ModelView.Models;
using ModelView.Services;
using ModelView.ViewModels;
using ModelView.Views;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
    {
        private partial struct AddIndicatorsStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// The context is a field, so unlike a local it survives suspension; it is built only
            /// on first entry and cleared when the method finishes either way.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                int currentState = state;
                ChartViewModel2 chart = owner;
                try
                {
                    if (currentState != 0)
                    {
                        context = new IndicatorSorter();
                        context.Indicators2 = indicators;
                        context.Owner = owner;
                    }
                    try
                    {
                        try
                        {
                            // Visibility is checked only on first entry; a resume at state 0
                            // always continues the visible path it started on.
                            if (currentState == 0 || chart.IsVisible)
                            {
                                TaskAwaiter<bool> taskAwaiter;
                                if (currentState != 0)
                                {
                                    // Dashboard order is captured before sorting so that it can be
                                    // reassigned to the chart's indicators once the sort has
                                    // finished.
                                    keys = chart.GetDashboardOrders();
                                    request = new IndicatorRequest
                                    {
                                        Operation = operation,
                                        Indicators = context.Indicators2.ToList(),
                                        TriggeredByUser = true
                                    };
                                    Shared.BarsData bars = chart.DataBars;
                                    // Null DataBars or an empty Bars list gives false, so the page
                                    // end is not re-applied afterwards and TryShiftPageRange is
                                    // told not to refresh.
                                    context.ShouldRefresh = bars != null && LinqHelper.IsAny<Shared.IBar>(bars.Bars);
                                    chart.RaiseIndicatorsChanging(request);
                                    // The result is stored on the context rather than used in this
                                    // method.
                                    context.ShouldNotify = chart.TryShiftPageRange(context.Indicators2, context.ShouldRefresh);
                                    // The sort-and-apply action runs through the loading notifier
                                    // with two looked-up strings; the awaited bool's value is
                                    // never read.
                                    taskAwaiter = chart.LoadingStateNotifier.ExecuteActionAsync(ResourceStrings.Lookup(214902), new Action(context.SortAndApplyIndicators), null, ResourceStrings.Lookup(214973)).GetAwaiter();
                                    if (!taskAwaiter.IsCompleted)
                                    {
                                        // State 0 is written before AwaitUnsafeOnCompleted,
                                        // because the builder may call MoveNext as soon as the
                                        // task completes, and that call must take the resume
                                        // branch.
                                        currentState = state = 0;
                                        awaiter = taskAwaiter;
                                        builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                                        return;
                                    }
                                }
                                else
                                {
                                    // On resume the awaiter is taken back and its field reset, and
                                    // state -1 lets the finally below flush the log.
                                    taskAwaiter = awaiter;
                                    awaiter = default(TaskAwaiter<bool>);
                                    currentState = state = -1;
                                }
                                // GetResult rethrows any failure from the sort action into the
                                // catch blocks below.
                                taskAwaiter.GetResult();
                                chart.RefreshViewState();
                                if (context.ShouldRefresh)
                                {
                                    chart.SetPageEnd(chart.PageEnd);
                                }
                                chart.AssignDashboardOrder(keys, chart.Indicators);
                                chart.OnIndicatorsChanged(request);
                                // Both fields are nulled so that the struct holds no references
                                // after the work is done.
                                keys = null;
                                request = null;
                            }
                            else
                            {
                                // A hidden chart gets no loading action: the range shifts without
                                // refresh, and each non-null indicator is removed and cloned with
                                // -1 directly; null entries are skipped.
                                chart.TryShiftPageRange(context.Indicators2, false);
                                foreach (ViewIndicator item in context.Indicators2)
                                {
                                    if (item != null)
                                    {
                                        chart.RemoveFromChart(item);
                                        chart.CloneViewIndicator(item, -1);
                                    }
                                }
                                chart.RefreshViewState();
                                chart.NeedUpdates = true;
                            }
                        }
                        catch (Shared.UnknownFormulaException ex)
                        {
                            // A formula error is logged and its message shown; any other error is
                            // reported as non-critical. In both cases the task still completes
                            // normally.
                            ErrorLogger.Log(ex, ResourceStrings.Lookup(215016));
                            new MessageService().ShowError(ex.Message);
                        }
                        catch (Exception ex)
                        {
                            ErrorReport.HandleError(ex, ErrorReportType.NonCriticalError, ResourceStrings.Lookup(215059), false);
                        }
                    }
                    finally
                    {
                        // The log is flushed only when not suspending; the early return with state
                        // 0 also passes through this finally but skips the flush.
                        if (currentState < 0)
                        {
                            Log.Flush();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Exceptions reach here only from outside the inner handlers, such as building
                    // the context or failures inside the catch blocks or Log.Flush.
                    state = -2;
                    context = null;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                context = null;
                builder.SetResult();
            }

            /// <summary>
            /// Forwards to the builder, as in each of the other machines.
            /// </summary>
            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private struct LoadIndicatorStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// The public fields are set by the caller before starting; request and awaiter carry
            /// values across the suspension.
            /// </summary>
            public int state;
            public AsyncTaskMethodBuilder builder;
            public ChartViewModel2 owner;
            /// <summary>
            /// Passed to the copier as its Index, not used as a period count.
            /// </summary>
            public int lookForward;
            public ViewIndicator indicator;
            public IndicatorOperation operation;
            private IndicatorRequest request;
            private TaskAwaiter<bool> awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                // The copier is local, so it holds no value on resume. The currentState == 0 check below
                // keeps the resumed path from reading it.
                IndicatorCopier copier = null;
                int currentState = state;
                ChartViewModel2 chart = owner;
                try
                {
                    if (currentState != 0)
                    {
                        copier = new IndicatorCopier();
                        copier.Owner = owner;
                        copier.Index = lookForward;
                        copier.Indicator = indicator;
                        copier.Source = copier.Indicator;
                        // A null indicator creates no request and raises no event; the check at
                        // the next condition then skips all remaining work.
                        if (copier.Source != null)
                        {
                            request = new IndicatorRequest
                            {
                                Operation = operation,
                                Indicators = ValueHelper.AsList(copier.Source)
                            };
                            chart.RaiseIndicatorsChanging(request);
                        }
                    }
                    // The null check is reached only on first entry; a resume always continues to
                    // GetResult.
                    if (currentState == 0 || copier.Source != null)
                    {
                        try
                        {
                            TaskAwaiter<bool> taskAwaiter;
                            if (currentState != 0)
                            {
                                // Look-forward never shrinks here: with LookForward 5 and
                                // RecommendedLookForwardPeriods 12, periods becomes 12, pages
                                // shift by 7 and LookForward is set to 12; with 3 or null it stays
                                // 5 and nothing shifts.
                                int periods = chart.LookForward;
                                periods = Math.Max(periods, copier.Source.RecommendedLookForwardPeriods ?? periods);
                                if (periods > chart.LookForward)
                                {
                                    chart.ShiftPages(periods - chart.LookForward);
                                    chart.LookForward = periods;
                                }
                                // The source is removed from the chart before CopyIndicatorToPanel
                                // runs on it through the loading notifier.
                                chart.RemoveFromChart(copier.Source);
                                taskAwaiter = chart.LoadingStateNotifier.ExecuteActionAsync(ResourceStrings.Lookup(215086), new Action(copier.CopyIndicatorToPanel), null, ResourceStrings.Lookup(215157)).GetAwaiter();
                                if (!taskAwaiter.IsCompleted)
                                {
                                    currentState = state = 0;
                                    awaiter = taskAwaiter;
                                    builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                                    return;
                                }
                            }
                            else
                            {
                                taskAwaiter = awaiter;
                                awaiter = default(TaskAwaiter<bool>);
                                currentState = state = -1;
                            }
                            taskAwaiter.GetResult();
                        }
                        finally
                        {
                            // Runs whenever state is below 0, so refresh, page end and the change
                            // event happen on success and also when the copy throws, before the
                            // exception faults the task.
                            if (currentState < 0)
                            {
                                chart.RefreshViewState();
                                // With a custom date range the page end is CustomDateTo, or
                                // DateTime.MaxValue if that is unset; otherwise the current
                                // PageEnd is re-applied.
                                DateTime pageEnd = !chart.hasCustomDateFrom ? chart.PageEnd : chart.CustomDateTo ?? DateTime.MaxValue;
                                chart.SetPageEnd(pageEnd);
                                chart.OnIndicatorsChanged(request);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Unlike adding indicators, failures here are not caught inside, so the
                    // returned task faults.
                    state = -2;
                    request = null;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                request = null;
                builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private struct ApplyTemplateStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            public DataModel.Template template;
            public ChartViewModel2 owner;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int currentState = state;
                ChartViewModel2 chart = owner;
                try
                {
                    try
                    {
                        TaskAwaiter taskAwaiter;
                        if (currentState != 0)
                        {
                            string prefix = ResourceStrings.Lookup(215216);
                            // A null template logs the prefix alone, since concatenating a null
                            // string adds nothing.
                            string templateName = template == null ? null : template.Name;
                            Log.Write(prefix + templateName);
                            // The dirty flag is cleared before the template is applied, not after.
                            chart.ChartModelView.IsDirty = false;
                            taskAwaiter = chart.ApplyTemplateAsync(template).GetAwaiter();
                            if (!taskAwaiter.IsCompleted)
                            {
                                currentState = state = 0;
                                awaiter = taskAwaiter;
                                builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            taskAwaiter = awaiter;
                            awaiter = default(TaskAwaiter);
                            currentState = state = -1;
                        }
                        taskAwaiter.GetResult();
                        // Menus are updated only when the template applied without throwing.
                        ViewManager.UpdateMenus(Shared.ViewType.Chart, true);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged with the template name and a fixed message is shown;
                        // the task itself still completes normally.
                        string prefix = ResourceStrings.Lookup(215255);
                        string templateName = template == null ? null : template.Name;
                        ErrorLogger.Log(ex, prefix + templateName + ResourceStrings.Lookup(4503));
                        new MessageService().ShowError(ResourceStrings.Lookup(215304));
                    }
                }
                catch (Exception exception)
                {
                    state = -2;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private struct OpenMarketChartStateMachine : IAsyncStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            public string symbolKey;
            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int currentState = state;
                try
                {
                    TaskAwaiter taskAwaiter = default(TaskAwaiter);
                    // Starts true so that a resume at state 0, which skips the assignment below,
                    // still calls GetResult.
                    bool opening = true;
                    if (currentState != 0)
                    {
                        ViewMarket market = null;
                        // Convert.ToInt64 returns 0 for a null key, which skips the lookup; a
                        // non-numeric key throws and faults the task.
                        long symbolId = Convert.ToInt64(symbolKey);
                        if (symbolId != 0L)
                        {
                            // Only the first returned symbol is used; an empty result leaves
                            // market null.
                            DataModel.Symbol symbol = DataMgr.Instance.GetSymbols(ValueHelper.AsList(symbolId)).FirstOrDefault();
                            if (symbol != null)
                            {
                                market = ViewMarket.Create(symbol.MarketId, false);
                            }
                        }
                        // With no market the method completes without opening a view.
                        opening = market != null;
                        if (opening)
                        {
                            taskAwaiter = MarketCollectionViewModel.Instance.OpenView(ViewKind.Chart, new ITreeNode[] { market }, null).GetAwaiter();
                            if (!taskAwaiter.IsCompleted)
                            {
                                currentState = state = 0;
                                awaiter = taskAwaiter;
                                builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
                                return;
                            }
                        }
                    }
                    else
                    {
                        taskAwaiter = awaiter;
                        awaiter = default(TaskAwaiter);
                        currentState = state = -1;
                    }
                    if (opening)
                    {
                        taskAwaiter.GetResult();
                    }
                }
                catch (Exception exception)
                {
                    state = -2;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private partial struct LoadStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// Holds the same state, builder, owner and awaiter fields as the other machines, plus
            /// a logging timer kept as a field.
            /// </summary>
            public int state;
            public AsyncTaskMethodBuilder builder;
            public ChartViewModel2 owner;
            private TaskAwaiter awaiter;
            private LogTimer loggingTimer;
        }
    }
}
