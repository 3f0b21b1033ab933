namespace MarketView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using ModelView.Models;
    using ModelView.ViewModels;


    using Utility;
    using Utility.Helpers;

    using Shared;

    using DataModel;

    /// <summary>Base class for all core charting logic for indicator events.</summary>
    /// <remarks>
    /// This is also the "calculation engine" for the charts.
    /// </remarks>
    internal abstract partial class IndicatorViewBase
        : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ModelView.ICanStale
    {
        #region Handle Events

        /// <summary>
        /// Gets the symbol market.
        /// </summary>
        /// <param name="symbol">The symbol.</param>
        /// <returns></returns>
        public virtual Market MarketFromSymbol(ViewSymbol symbol)
        {
            if (IsClosed || symbol == null) return null;
            // A symbol other than the chart's own is looked up directly and never cached.
            if (Symbol.Symbol != symbol.Symbol)
                return BusinessServer.MarketManager.Instance.GetMarket(symbol.MarketId);
            // The cache is refreshed when it is empty or its name differs from the chart's market,
            // ignoring case.
            if (CachedMarket == null || string.Compare(Symbol.MarketName, CachedMarket.Name, true) != 0)
                Interlocked.Exchange(ref CachedMarket, BusinessServer.MarketManager.Instance.GetMarket(contract.Symbol.MarketId));
            return CachedMarket;
        }

        /// <summary>Responds to indicator view modifications.</summary>
        internal void UpdateIndicator2(ViewIndicator changedIndicator)
        {
            ViewIndicator indicator = ActiveModel.GetIndicatorByHash(changedIndicator.AbbreviationHash);
            if (indicator != null)
                ModifyIndicator(indicator, changedIndicator);
        }

        /// <summary>Modifies the indicator.</summary>
        /// <param name="indicator">The indicator.</param>
        /// <param name="newIndicator">The new indicator.</param>
        internal virtual void ModifyIndicator(ViewIndicator indicator, ViewIndicator newIndicator)
        {
            // Settings are copied onto the instance already held by the model, so references held
            // elsewhere keep pointing to it.
            indicator.Copy(newIndicator);
            indicator.SetParent(this);

            // Only included items are re-parented and pushed to the model; excluded items are left
            // as they were.
            foreach (ViewIndicatorItem item in indicator.IndicatorItems.Where(IsIndicatorItemIncluded))
            {
                item.SetIndicatorItemParent(indicator);
                ActiveModel.AddOrUpdateIndicatorItem(item);                                
            }

            // The look-forward range follows the largest request among the remaining indicators;
            // Max throws if the collection is empty.
            if (!ApplicationContext.Instance.IsZalveFenPlus)
                LookForwardPeriods =
                    ActiveModel.Indicators.Max(o => o.LookForwardPeriods);
            
            // Do we need to recalculate the existing indicator
            if (newIndicator.IsRecalculate)
            {
                // The recalculation uses the look-forward bars and the axis dates at the current
                // BarStartIndex.
                IList<IBar> raw = GetLookForwardBars();
                IList<DateTime> xAxisDateTimes = GetBarDates();

                ProcessIndicator(indicator, Bars, raw, xAxisDateTimes, BarStartIndex);
            }
        }

        /// <summary>Removes the indicator from the view.</summary>
        public virtual void RemoveIndicator(ViewIndicator indicator)
        {
            if (IsClosed) return;

            // find indicator by hash in View model indicators collection, remove it
            if (ActiveModel.RemoveIndicator(indicator.Id, indicator.Abbreviation))
            {
                // Recomputed after removal so the chart shrinks its look-forward range when the
                // indicator that needed it is gone.
                if (!ApplicationContext.Instance.IsZalveFenPlus)
                    LookForwardPeriods =
                        ActiveModel.Indicators.Max (o => o.LookForwardPeriods);

                RefreshView();
            }
        }

        #endregion

        #region Update Indicators

        /// <summary>
        /// Gets a value indicating whether the view has unsaved changes.
        /// </summary>
        /// <value><c>true</c> if this instance is view dirty; otherwise, <c>false</c>.</value>
        public bool IsViewDirty => ActiveModel?.View?.IsDirty == true;

        /// <summary>
        /// Updates the view with all the indicators in our model.
        /// </summary>
        protected virtual void RefreshView()
        {
            Model.UpdateView();
            UpdateTemplate();

            // Both values can change with the indicator set, so bindings are refreshed after the
            // template is rebuilt.
            OnPropertyChangedEx(new[] { nameof(BarStartIndex), nameof(LookForwardPeriods) });

            RebuildMenuIndicators();

            // tell VPPlus or Charting main window to update view
            OnUpdatedModelView();
        }

        /// <summary>
        /// Gets the menu indicators.
        /// </summary>
        /// <value>The menu indicators.</value>
        public List<MenuIndicator> MenuIndicators => menuItems;

        /// <summary>
        /// Refreshes the indicators menu.
        /// </summary>
        private void RebuildMenuIndicators()
        {
            // The list is replaced rather than edited, so bindings see a new instance when the
            // property change is raised.
            menuItems = CreateMenuIndicators();
            OnPropertyChanged ("MenuIndicators");
        }

        /// <summary>
        /// Creates the nodes of the indicators menu.
        /// </summary>
        protected virtual List<MenuIndicator> CreateMenuIndicators()
        {
            // Returns an empty menu; derived views supply the real nodes.
            return new List<MenuIndicator>();
        }

        /// <summary>
        /// Tells the window showing the view that its indicators changed.
        /// </summary>
        protected virtual void OnUpdatedModelView() => OnPropertyChanged(nameof(Indicators));

        /// <summary>
        /// Indicators drawn over the price.
        /// </summary>
        private static bool IsOverlayIndicator(ViewIndicator indicator) => indicator.Region == Region.Price;

        /// <summary>Applies the given set of indicators to the view.</summary>
        internal void SetIndicators(IEnumerable<ViewIndicator> indicators)
        {
            IEnumerable<ViewIndicator> current = ActiveModel?.Indicators ?? Enumerable.Empty<ViewIndicator>();

            // Query changes in the view to select our added and removed indicators
            List<ViewIndicator> indicatorsBefore = current.ToList();
            // A read-only view or one with no indicators yet is left unchanged.
            if (IsReadOnly || indicatorsBefore.IsNone())
                return;

			List<Column> columns = GetColumns().ToList();
			// The formulas (with their pivot counts) of every column are recorded here and again after the indicators
			// change; only a difference between the two joined strings raises
			// OnColumnsPositionChanged.
			string camarillaOptsNOfPivotsBefore = string.Join(",", columns.Select(o => $"{o.Formula}"));
            string pivotHighLowNOfPivotsBefore = string.Join(",", columns.Select(o => $"{o.Formula}"));

            // Indicators are matched by abbreviation hash, so a changed parameter set under the
            // same abbreviation counts as a change, not an addition.
            List<ViewIndicator> indicatorsAdded = indicators.Except (indicatorsBefore, ViewIndicator.AbbreviationHashComparer).ToList();
            // Only overlay indicators can be removed here; the others stay on the chart even when
            // they are absent from the new set.
            List<ViewIndicator> indicatorsRemoved = indicatorsBefore.Where(IsOverlayIndicator).Except(indicators, ViewIndicator.AbbreviationHashComparer).ToList();
            List<ViewIndicator> indicatorsChanged = indicators.Where(IsOverlayIndicator).ToList();

            // The base stock indicator is always handled as an addition rather than a
            // modification, so it goes through AddIndicators even when it already exists in the
            // model.
            ViewIndicator baseStockIndicator = indicatorsChanged.FirstOrDefault(o => o.AbbreviationHashCode == ActiveModel.BaseStockIndicator.AbbreviationHashCode);
            if (baseStockIndicator != null)
            {
                indicatorsChanged.Remove(baseStockIndicator);                
                indicatorsAdded.Add (baseStockIndicator);
            }

            foreach (ViewIndicator removeIndicator in indicatorsRemoved)
                RemoveIndicator(removeIndicator);

            // get the bar count before indicators change
            bool newBarsAreNeeded = NewBarsAreNeeded(indicatorsAdded.Union(indicatorsChanged), out int? requiredBars); 

            foreach (ViewIndicator changedIndictor in indicatorsChanged)
                UpdateIndicator2(changedIndictor);

            // add new indicators 
            AddIndicators(indicatorsAdded);

            // update view if needed
            if (indicatorsAdded.Any() || indicatorsRemoved.Any() || indicatorsChanged.Any())
                UpdateTemplate();

			List<Column> columnsAfter = GetColumns().ToList();
			string camarillaOptsNOfPivotsAfter = string.Join(",", columnsAfter.Select(o => $"{o.Formula}"));
            string pivotHighLowNOfPivotsAfter = string.Join(",", columnsAfter.Select(o => $"{o.Formula}"));

            bool isNOfPivotsChanged = camarillaOptsNOfPivotsAfter != camarillaOptsNOfPivotsBefore
                || pivotHighLowNOfPivotsAfter != pivotHighLowNOfPivotsBefore;

            // just in case we gotta fetch more data call initialize
            if (newBarsAreNeeded)
            {
                // The loading flag is cleared first so that LoadDataInternal runs for the new bar
                // count.
                ClearLoadingFlag();
                LoadDataInternal(requiredBars);

                // A data reload already repositions the columns, so the pivot change event is
                // dropped unless this view is an IntelliScanViewModel.
                if (!(this is IntelliScanViewModel))
                    isNOfPivotsChanged = false;
            }

            if (isNOfPivotsChanged)
                OnColumnsPositionChanged();
        }

        /// <summary>
        /// This makes sure we base our calculations only on the indicator items selected
        /// to be on the chart view by the user
        /// </summary>
        internal IEnumerable<ViewIndicatorItem> GetIndicatorItems()
        {
            // Unassigned indicators and items the user has not selected are excluded.
            return ActiveModel.Indicators
                .WhereAssigned().SelectMany(o => o.IndicatorItems)
                .Where(IsIndicatorItemSelected);
        }

        internal IEnumerable<Column> GetColumns()
        {
            // Ordered by Id so the before and after pivot strings compare the columns in the same
            // order.
            return GetIndicatorItems()
                .Select(o => o.Entity)
                .OfType<Column>()
                .OrderBy(o => o.Id);
        }

		#endregion
	}
}
