/*
 * A partial of ChartViewModel2 that exposes the chart model's annotations and risk tools by
 * region, and moves indicators onto the chart, into or out of the dashboard, or to a new axis or
 * region. It also rebuilds the chart's custom lines from a given list, tracks which kind of custom
 * line the user is adding, and turns data-loading failures into bindable error and retry
 * properties. Several members share state: the Indicators collection, ChartModel.CustomLines, the
 * nullable addingLineKind field and the loading-error fields. BeginLoading, EndLoading and
 * OnDataError form the loading cycle, and OnDataError usually finishes by calling EndLoading.
 */
namespace MarketView
{
    internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, System.IDisposable, ModelView.ViewModels.ISetDurationRangeAsync, ModelView.ICanStale, ILabelSource
    {
        /// <summary>
        /// Resolves to a chart only when ChartModel is a ChartViewModel whose View is both an
        /// IPredictiveView and a DataModel.Chart; otherwise it is null. The annotation, risk and
        /// line methods below use it without a null check, so they need such a chart to be present.
        /// </summary>
        internal DataModel.Chart ChartModelView
        {
            get
            {
                DataModel.IPredictiveView chartModelView;
                if (ChartModel is ChartViewModel viewer)
                {
                    chartModelView = viewer.View as DataModel.IPredictiveView;
                }
                else
                {
                    chartModelView = null;
                }
                return chartModelView as DataModel.Chart;
            }
        }

        internal System.Collections.Generic.List<DataModel.Annotation> GetAnnotationsForRegion(Shared.Region region)
        {
            var annotations = ChartModelView.GetAnnotations();
            // The filter compares each annotation's integer Region with the enum value cast to
            // int. ToList returns a new list, so callers can change it without touching the
            // model's annotations.
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(annotations, a => a.Region == (int)region));
        }

        /// <summary>
        /// Risk management data is returned only for Shared.Region.Price; every other region gets a
        /// shared empty array rather than null.
        /// </summary>
        internal DataModel.RiskManagement[] GetRiskManagementForRegion(Shared.Region region)
        {
            // A Price region returns the chart's own risk tools. Every other region returns an
            // empty array, so callers can enumerate the result without a null check.
            if (region != Shared.Region.Price)
            {
                return System.Array.Empty<DataModel.RiskManagement>();
            }
            return ChartModelView.GetRiskManagementTools();
        }

        internal System.Collections.Generic.List<DataModel.Annotation> GetAllAnnotations()
        {
            return System.Linq.Enumerable.ToList(ChartModelView.GetAnnotations());
        }

        private void HandleChartChanged(ChartChangedArgs axisChanged)
        {
            // The change is applied first. The template is then re-applied with false, and only
            // then is the portfolio marked dirty, so the dirty state follows both updates.
            ApplyChartChange(axisChanged);
            ApplyTemplate2(false);
            MarkPortfolioDirty();
        }

        public void AddIndicators(System.Collections.Generic.IEnumerable<ModelView.Models.ViewIndicator> indicators)
        {
            // Input that IsNone reports as having no items returns early, with no tree sync and no
            // apply.
            if (Utility.Helpers.LinqHelper.IsNone(indicators))
            {
                return;
            }
            // Dashboard indicators are left out of the list that gets applied. The list is
            // materialized once, so the same items are synced and then passed to
            // ApplyIndicatorsAsync.
            var list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(indicators, i => !i.InDashboard));
            using (var enumerator = System.Linq.Enumerable.OfType<ModelView.Models.TreeViewIndicator>(list).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var indicator = enumerator.Current;
                    // Only TreeViewIndicator items get this repair and SyncTreeItems. A region not
                    // in ValidRegions is replaced by the region of the catalog indicator with the
                    // same Id. If no catalog entry matches, the region stays as it was.
                    if (!Utility.Helpers.ValueHelper.In(indicator.Region, ModelView.Models.ApplicationContext.Instance.ValidRegions))
                    {
                        var found = System.Linq.Enumerable.FirstOrDefault(ModelView.ViewModels.IndicatorCollectionViewModel.Instance.AllIndicators.Indicators, ind => ind.Id == indicator.Id);
                        if (found != null)
                        {
                            indicator.Region = found.Region;
                        }
                    }
                    SyncTreeItems(indicator);
                }
            }
            // The overlap test uses the full input, including dashboard indicators, against the
            // current Indicators. Any overlap applies with IndicatorOperation.Low, otherwise IndicatorOperation.Medium.
            // The task is not awaited, so this method returns before the indicators are applied.
            if (Utility.Helpers.LinqHelper.IsAny(System.Linq.Enumerable.Intersect(indicators, Indicators, ModelView.Models.ViewIndicator.AbbreviationHashComparer)))
            {
                var task = ApplyIndicatorsAsync(list, IndicatorOperation.Low);
                return;
            }
            var task2 = ApplyIndicatorsAsync(list, IndicatorOperation.Medium);
        }

        /// <summary>
        /// The returned task completes when the custom line refresh for these indicators and lines
        /// finishes.
        /// </summary>
        internal System.Threading.Tasks.Task SyncIndicatorsAsync(System.Collections.Generic.List<ModelView.Models.ViewIndicator> indicators, System.Collections.Generic.List<CustomLine2> lines)
        {
            return RefreshCustomLinesAsync(indicators, lines);
        }

        private void SyncCustomLines(System.Collections.Generic.List<CustomLine2> lines)
        {
            // A snapshot is taken so that removing lines cannot disturb the enumeration. Each
            // removed line raises a deleted notification before the model's line set is cleared.
            foreach (var line in System.Linq.Enumerable.ToList(CustomLines))
            {
                var isRemoved = ChartModel.CustomLines.Remove(line);
                RaiseCustomLineDeleted(line);
            }
            ChartModelView.ClearLines();
            foreach (var line2 in lines)
            {
                line2.Initialize();
                CustomLineService.AttachLine(line2);
                // A line whose stroke or thickness was changed stops using the default colour or
                // thickness, so the explicit setting wins.
                if (line2.IsStrokeChanged)
                {
                    line2.UseDefaultColor = false;
                }
                if (line2.IsThicknessChanged)
                {
                    line2.UseDefaultThickness = false;
                }
                // A line that matches by IsSame is updated in place through CopyFrom. Otherwise a
                // new CustomLine2 is built, keeping the conversion delegates, and added to
                // ChartModel.CustomLines. SingleOrDefault throws if more than one existing line
                // matches.
                var customLine = System.Linq.Enumerable.SingleOrDefault(CustomLines, l => l.IsSame(line2));
                if (customLine != null)
                {
                    customLine.CopyFrom(line2);
                }
                else
                {
                    customLine = new CustomLine2(line2)
                    {
                        ConvertValueFunc = line2.ConvertValueFunc,
                        ConvertDateTimeFunc = line2.ConvertDateTimeFunc
                    };
                    ChartModel.CustomLines.Add(customLine);
                }
                // The change notification is raised once per input line, inside the loop, not once
                // at the end.
                NotifyCustomLinesChanged();
            }
        }

        internal void StartIndicatorRefresh(System.Collections.Generic.List<ModelView.Models.ViewIndicator> indicators)
        {
            // The refresh task is not awaited, so this returns before the indicators are
            // refreshed.
            var task = RefreshIndicatorsAsync(indicators);
        }

        internal void SetIndicatorPlacement(string id, long epoch, string value, Shared.AxisType axis, Shared.Region region)
        {
            // The call is ignored unless the id is this chart's own Id (the chart the legend was dragged in).
            if (id != Id)
            {
                return;
            }
            // The indicator is found by its id (epoch) and copy id (value); if none matches, nothing
            // happens.
            var indicator = System.Linq.Enumerable.FirstOrDefault(Indicators, i => i.Id == epoch && i.Indicator.CopyId == value);
            if (indicator == null)
            {
                return;
            }
            // Nothing happens when both the axis and the region are unchanged.
            if (indicator.Axis != axis || indicator.Region != region)
            {
                // The list position is kept only when the region stays the same, which means an
                // axis-only move. For example, an indicator at index 2 moved to the other axis in
                // the same region reloads at index 2, while a move to another region passes -1.
                int index = indicator.Region == region ? Utility.Helpers.LinqHelper.IndexOf(Indicators, indicator) : (-1);
                // The indicator is removed while it still has its old placement, and only then
                // gets its new region and axis. The reload is not awaited.
                RemoveFromChart(indicator);
                indicator.Region = region;
                indicator.Axis = axis;
                var task = LoadIndicatorAsync(indicator, IndicatorOperation.Low, index);
            }
        }

        public System.Windows.Media.Color CustomLineColor
        {
            get
            {
                return lineColor;
            }
            set
            {
                // ColorSettings is updated only when SetProperty reports an actual change, so
                // setting the same colour again writes nothing.
                if (this.SetProperty(ref lineColor, value, "CustomLineColor"))
                {
                    ColorSettings.CustomLineColor = value;
                }
            }
        }

        /// <summary>
        /// The error and retry properties below raise change notifications under their own names.
        /// OnDataError sets them, and BeginLoading and EndLoading clear only LoadingError.
        /// </summary>
        public string LoadingError
        {
            get
            {
                return loadingError;
            }
            set
            {
                bool isChanged = this.SetProperty(ref loadingError, value, "LoadingError");
            }
        }

        public string DataRetrievalError
        {
            get
            {
                return dataRetrievalErrorText;
            }
            set
            {
                bool isChanged = this.SetProperty(ref dataRetrievalErrorText, value, "DataRetrievalError");
            }
        }

        public bool CanRetryErrorData
        {
            get
            {
                return canRetry;
            }
            set
            {
                bool isChanged = this.SetProperty(ref canRetry, value, "CanRetryErrorData");
            }
        }

        public string RetryText
        {
            get
            {
                return retryText;
            }
            set
            {
                bool isChanged = this.SetProperty(ref retryText, value, "RetryText");
            }
        }

        public string RetryTooltip
        {
            get
            {
                return retryTooltip;
            }
            set
            {
                bool isChanged = this.SetProperty(ref retryTooltip, value, "RetryTooltip");
            }
        }

        public bool IsDataSubscriptionError
        {
            get
            {
                return isDataSubscriptionError;
            }
            set
            {
                bool isChanged = this.SetProperty(ref isDataSubscriptionError, value, "IsDataSubscriptionError");
            }
        }

        public void BeginLoading()
        {
            // BeginLoading signals loading true, clears any earlier loading error and completes
            // the fault wait with true. EndLoading neither raises loadingChanged nor resets the
            // retry properties.
            loadingChanged?.Invoke(this, true);
            LoadingError = null;
            LoadingStateNotifier.CompleteFaultWait(true);
        }

        public void EndLoading()
        {
            LoadingError = null;
            LoadingStateNotifier.CompleteFaultWait(false);
        }

        private void OnDataError(object sender, System.Exception error)
        {
            // Loading is signalled as finished before the error is classified.
            loadingChanged?.Invoke(this, false);
            if (error is System.ServiceModel.CommunicationException || error is System.TimeoutException)
            {
                // For communication and timeout errors, a true result from PowerSaver.Call flags a
                // subscription error and falls through to EndLoading. Otherwise the fault message
                // goes into LoadingError and the method returns early, because EndLoading would
                // clear LoadingError again.
                if (PowerSaver.Call(error))
                {
                    IsDataSubscriptionError = true;
                }
                else
                {
                    LoadingError = ResilientInvoker.GetFaultMessage(error);
                    return;
                }
            }
            else
            {
                CanRetryErrorData = true;
                // The offline-mode flag is set only for BarDataOfflineException and is cleared by
                // any other non-communication error. It chooses between the Reload and Retry
                // texts.
                isLookForwardEnabled = error is Shared.BarDataOfflineException;
                if (isLookForwardEnabled)
                {
                    DataRetrievalError = "Working in offline mode. Failed to retrieve data.";
                    RetryText = "Reload";
                    RetryTooltip = "Re-send last request.";
                }
                else
                {
                    CanRetryErrorData = true;
                    if (error is Shared.BarDataMissingException)
                    {
                        // A missing-data error shows the message of the innermost exception. Any
                        // other error gets the generic text.
                        DataRetrievalError = error.GetBaseException().Message;
                    }
                    else
                    {
                        DataRetrievalError = "Failed to retrieve data.";
                    }
                    RetryText = "Retry";
                    RetryTooltip = "Re-send last request.";
                }
            }
            // EndLoading clears LoadingError, so these paths report only through
            // DataRetrievalError and the retry properties.
            EndLoading();
        }

        public bool CanResetAddingCustomLine
        {
            get
            {
                // With no line kind being added this is always false, whatever canResetAdding
                // holds.
                if (addingLineKind.HasValue)
                {
                    return canResetAdding;
                }
                return false;
            }
        }

        public bool AddingCustomLine
        {
            get
            {
                // With no line kind selected, holding the left Ctrl key counts as adding a line.
                if (!addingLineKind.HasValue)
                {
                    return KeyboardModifierState.Instance.LeftCtrl;
                }
                return true;
            }
        }

        public bool AddingFreeCustomLine
        {
            get
            {
                // This is true when the kind is Free. With no kind set, it follows the left Ctrl
                // key, and for any other kind it is false. The HasValue test is needed because
                // GetValueOrDefault on null gives the enum's default value.
                if (!(addingLineKind.GetValueOrDefault() == Shared.CustomLineKind.Free & addingLineKind.HasValue))
                {
                    if (!addingLineKind.HasValue)
                    {
                        return KeyboardModifierState.Instance.LeftCtrl;
                    }
                    return false;
                }
                return true;
            }
            set
            {
                SetAddingLineKind(Shared.CustomLineKind.Free, value);
            }
        }

        public bool AddingVerticalLine
        {
            get
            {
                // Unlike free lines, vertical and horizontal lines ignore the Ctrl key. Each
                // setter passes its own kind and the flag to SetAddingLineKind.
                return (addingLineKind.GetValueOrDefault() == Shared.CustomLineKind.Vertical) & addingLineKind.HasValue;
            }
            set
            {
                SetAddingLineKind(Shared.CustomLineKind.Vertical, value);
            }
        }

        public bool AddingHorizontalLine
        {
            get
            {
                return (addingLineKind.GetValueOrDefault() == Shared.CustomLineKind.Horizontal) & addingLineKind.HasValue;
            }
            set
            {
                SetAddingLineKind(Shared.CustomLineKind.Horizontal, value);
            }
        }

        public void ApplyLineLink(ChartLineLink link)
        {
            // A null link passes a null line and CustomLineLinkType.None.
            CustomLineService.ApplyLineLink(link?.Line, link?.LinkType ?? Shared.CustomLineLinkType.None);
        }

        public void ClearLineLink(CustomLine2 cline)
        {
            CustomLineService.ApplyLineLink(cline, Shared.CustomLineLinkType.None);
        }

        public bool ApplyLineLink(CustomLine2 line, Shared.CustomLineLinkType linkType)
        {
            // This overload returns whatever SetLineLink reports, while the others discard any
            // result.
            return CustomLineService.SetLineLink(line, linkType);
        }

        public bool HasLineLink(ChartLineLink link)
        {
            return CustomLineService.HasLineLink(link?.Line);
        }

        public void ToggleProfitCalc(CustomLine2 cline)
        {
            // Each toggle flips the flag and then marks the portfolio dirty.
            cline.ShowProfitCalc = !cline.ShowProfitCalc;
            MarkPortfolioDirty();
        }

        public void ToggleTargetShooter(CustomLine2 cline)
        {
            cline.ShowTargetShooter = !cline.ShowTargetShooter;
            MarkPortfolioDirty();
        }

        public bool IsDashboardVisible
        {
            get
            {
                using (var enumerator = System.Linq.Enumerable.Where(Indicators, i => i.InDashboard).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        // FirstOrDefault followed by IsActive amounts to asking whether any item
                        // is active. So the dashboard counts as visible when at least one
                        // dashboard indicator has an active item.
                        if (System.Linq.Enumerable.FirstOrDefault<ModelView.Models.ViewIndicatorItem>(enumerator.Current.IndicatorItems, i => i.IsActive)?.IsActive ?? false)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        internal void SetIndicatorsInDashboard(System.Collections.Generic.List<ModelView.Models.ViewIndicator> indicators, bool inDashboard)
        {
            // The method returns with no notifications unless the list is non-empty and every
            // indicator's signal item values all have a Count of zero.
            if (!Utility.Helpers.LinqHelper.IsAny(indicators) || !System.Linq.Enumerable.All(indicators, i => System.Linq.Enumerable.All(i.SignalIndicatorItem.Values, v => v.Count == 0)))
            {
                return;
            }
            var addOperation = new IndicatorRequest
            {
                Operation = IndicatorOperation.High,
                Indicators = indicators
            };
            // A High request is raised as changing and changed straight away. A Medium request
            // then wraps the actual move.
            RaiseIndicatorsChanging(addOperation);
            OnIndicatorsChanged(addOperation);
            addOperation = new IndicatorRequest
            {
                Operation = IndicatorOperation.Medium,
                Indicators = indicators
            };
            RaiseIndicatorsChanging(addOperation);
            try
            {
                foreach (var viewIndicator in indicators)
                {
                    RemoveFromChart(viewIndicator);
                    // The InDashboard flag is set on a clone made with -1, not on the original,
                    // after the original has been removed from the chart.
                    var cachedIndicator = CloneViewIndicator(viewIndicator, -1);
                    CopyUnavailableState(viewIndicator, cachedIndicator);
                    cachedIndicator.InDashboard = inDashboard;
                }
            }
            finally
            {
                // The finally block refreshes the view state and raises the Medium changed event
                // even if the loop throws, so the Medium changing notification always gets a
                // matching changed one.
                RefreshViewState();
                OnIndicatorsChanged(addOperation);
            }
        }

        private static void CopyUnavailableState(ModelView.Models.ViewIndicator viewIndicator, ModelView.Models.ViewIndicator cachedIndicator)
        {
            // The unavailable state is only copied when it is true, and only for AI outlook
            // indicators. It never resets a clone that is already unavailable.
            if (viewIndicator.IsAIOutlook() && viewIndicator.IsUnavailable)
            {
                cachedIndicator.IsUnavailable = true;
            }
        }
    }
}
