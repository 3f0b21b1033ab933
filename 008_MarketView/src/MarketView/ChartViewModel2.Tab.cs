using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BusinessServer;
using ModelView.Models;
using Utility.Logging;

namespace MarketView
{
    // The chart's tab and view members (IChartTab, ICanStale) and the starters of its hand-built
    // async state machines.
    internal sealed partial class ChartViewModel2
    {
        private bool isStale;
        private int sortIndex;

        public bool IsChartView => true;

        public string TabDisplayName => GetTitle();

        public TiledTabViewModel ParentTileVM
        {
            get => parentTileVM;
            set => parentTileVM = value;
        }

        public bool IsPartOfTiledTab => ParentTileVM != null;

        public int SortIndex
        {
            get => sortIndex;
            set => SetProperty(ref sortIndex, value);
        }

        public ViewContract Contract
        {
            get => viewContract;
            private set => viewContract = value;
        }

        public ViewSymbol Symbol => Contract?.Symbol;

        public ChartViewModel ChartModel
        {
            get => chartModel;
            private set => chartModel = value;
        }

        public DataModel.Template Template
        {
            get => template;
            private set => SetProperty(ref template, value);
        }

        public bool IsStale
        {
            get => isStale;
            set => SetProperty(ref isStale, value);
        }

        public (long Id, DateTime Date)[] LastUpdateInfo { get; private set; }

        public void SetContext(ViewContext context) => Initialize(context);

        public Task ApplyTemplateAsync3(DataModel.Template template) => ApplyTemplateAsync2(template);

        /// <summary>
        /// On a chart, removing an indicator is its ActivateIndicator.
        /// </summary>
        public void RemoveIndicator(ViewIndicator indicator) => ActivateIndicator(indicator);

        public DataModel.Market MarketFromSymbol(ViewSymbol symbol) => symbol == null ? null : MarketManager.Instance.GetMarket(symbol.MarketId);

        /// <summary>
        /// Loads the chart's bars and indicators.
        /// </summary>
        public Task InitializeAsync()
        {
            var stateMachine = default(LoadStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        internal Task ApplyIndicatorsAsync(IEnumerable<ViewIndicator> indicators, IndicatorOperation operation)
        {
            var stateMachine = default(AddIndicatorsStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.indicators = indicators;
            stateMachine.operation = operation;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        internal Task LoadIndicatorAsync(ViewIndicator indicator, IndicatorOperation operation, int index)
        {
            var stateMachine = default(LoadIndicatorStateMachine);
            stateMachine.builder = AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.indicator = indicator;
            stateMachine.operation = operation;
            stateMachine.lookForward = index;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
            return stateMachine.builder.Task;
        }

        private partial struct AddIndicatorsStateMachine
        {
            public int state;
            public AsyncTaskMethodBuilder builder;
            public ChartViewModel2 owner;
            public IEnumerable<ViewIndicator> indicators;
            public IndicatorOperation operation;
            private IndicatorSorter context;
            private List<(string, int)> keys;
            private IndicatorRequest request;
            private TaskAwaiter<bool> awaiter;
        }

        private partial struct LoadStateMachine
        {
            void IAsyncStateMachine.MoveNext()
            {
                int currentState = state;
                ChartViewModel2 chart = owner;
                try
                {
                    if (currentState != 0)
                        loggingTimer = new LogTimer(nameof(InitializeAsync), Log.Level.Debug);
                    try
                    {
                        TaskAwaiter taskAwaiter;
                        if (currentState != 0)
                        {
                            taskAwaiter = chart.LoadBarsAsync().GetAwaiter();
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
                    }
                    finally
                    {
                        if (currentState < 0)
                            loggingTimer?.Dispose();
                    }
                }
                catch (Exception exception)
                {
                    state = -2;
                    loggingTimer = null;
                    builder.SetException(exception);
                    return;
                }
                state = -2;
                loggingTimer = null;
                builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
            {
                builder.SetStateMachine(stateMachine);
            }
        }
    }
}
