/*
 * Exposes the bindable state of an indicator chart view: paging flags, the visible date range and
 * its display texts, the loaded bars, the title and the template. Setters go through SetProperty
 * or SetPropertyWithDependents and chain further updates. Setting RangeStart or RangeEnd rewrites
 * the formatted texts, which in turn rebuild ScrollBarText, and replacing ViewBars rebuilds Title.
 * SetContext copies a view context into the model's TimeSeriesView, filling only fields still at
 * their defaults, then sets up DurationRange, the template and the range before building the
 * title.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DataModel;
using Shared;
using Utility.Logging;
using System.ComponentModel;
using ModelView.Commands;
using ModelView.Models;
using Utility.Wpf;
using Utility.Helpers;
using System.Linq;

namespace MarketView
{
    internal abstract partial class IndicatorViewBase : ViewModelBase, IChartTab, IBarPageSelection, IDisposable, ModelView.ICanStale
    {
        public ViewCommand RecoveryCommand
        {
            get => _recoveryCommand;
            private set => SetProperty(ref _recoveryCommand, value, nameof(RecoveryCommand));
        }

        public IEnumerable<ViewIndicator> Indicators
        {
            // Null when there is no active model.
            get { return ActiveModel?.Indicators; }
        }

        public bool IsFirstPage
        {
            get => isFirstPage;
            protected set => SetProperty(ref isFirstPage, value, nameof(IsFirstPage));
        }

        public bool IsLastPage
        {
            // Backed by the ReachedEnd field, but change notification is raised under the
            // IsLastPage name.
            get => ReachedEnd;
            protected set => SetProperty(ref ReachedEnd, value, nameof(IsLastPage));
        }

        public bool IsVolumeSupported
        {
            get
            {
                // With no symbol yet, volume is reported as supported; otherwise the answer
                // depends on both symbol and market.
                if (Symbol == null)
                    return true;
                return MarketVolume.IsVolumeSupported(Symbol.Symbol, Symbol.Market);
            }
        }

        public virtual bool HasPredictions
        {
            get
            {
                if (ComplexMarket != null)
                    return ComplexMarket.HasPredictions;
                else
                    return false;
            }
        }

        public bool IsPrimaryDuration
        {
            get => isPrimaryDuration;
            private set => SetProperty(ref isPrimaryDuration, value, nameof(IsPrimaryDuration));
        }

        public bool HasViewBars
        {
            get { return ViewBars.IsAny(); }
        }

        public bool NoViewBarsLoaded
        {
            get { return isLoading && !HasViewBars; }
        }

        public string MarketName
        {
            get => marketName;
            set => SetProperty(ref marketName, value, "MarketName");
        }

        public ModelView.Models.BaseModel Model
        {
            get => ActiveModel;
            set
            {
                // The template is applied only when the model actually changes; assigning the same
                // model again does nothing.
                if (SetProperty(ref ActiveModel, value, nameof(Model)))
                    ApplyTemplateById(ActiveModel.View.TemplateRefID);
            }
        }

        #region DateRange Properties

        public DateTime Newest
        {
            get => newest;
            private set => SetProperty(ref newest, value, "Newest");
        }

        public DateTime Oldest
        {
            get => oldest;
            private set
            {
                // OldestChanged fires only on a real change, after the property notification.
                bool changed = SetProperty(ref oldest, value, "Oldest");

                if (changed)
                    OldestChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler OldestChanged;

        public DateTime RangeEnd
        {
            get => rangeEnd;
            protected set
            {
                // Raises notifications for RangeEnd and RangeEndText, then rewrites both texts;
                // the RangeEndText setter in turn refreshes ScrollBarText. The "ddd" format gives
                // the abbreviated day name in the current culture, for example "Mon".
                if (SetPropertyWithDependents(ref rangeEnd, value, new[] { nameof(RangeEnd), "RangeEndText" }))
                {
                    RangeEndText = RangeEnd.ToString(DateFormat);
                    RangeEndDayOfWeekText = RangeEnd.ToString("ddd");
                }
            }
        }

        public string Title
        {
            get => title;
            private set => SetProperty(ref title, value, "Title");
        }

        public DateTime FullRangeEnd
        {
            get
            {
                // Falls back to RangeEnd when no bars are loaded; otherwise it is the StartTime of
                // the last bar in the list.
                if (viewBars.IsNone())
                {
                    return RangeEnd;
                }
                else
                {
                    return viewBars.Last().StartTime;
                }
            }
        }

        public string RangeStartText
        {
            get => rangeStartText;
            private set
            {
                // Only a changed text triggers a scroll bar text rebuild.
                if (SetProperty(ref rangeStartText, value, nameof(RangeStartText)))
                    UpdateScrollBarText();
            }
        }

        public string RangeEndText
        {
            get => rangeEndText;
            private set
            {
                if (SetProperty(ref rangeEndText, value, nameof(RangeEndText)))
                    UpdateScrollBarText();
            }
        }
        protected void UpdateScrollBarText()
        {
            // Uses the current start and end texts; the overload lets callers show other texts
            // without changing the properties.
            UpdateScrollBarText(RangeStartText, RangeEndText);
        }

        protected void UpdateScrollBarText(string rangeStartText, string rangeEndText)
        {
            // Produces two lines: the range name, then "start - end", for example "R\nA - B" for
            // range R and texts A and B.
            string durationText = durationRange.Range.ToString();
            ScrollBarText = String.Concat(durationText, "\n", rangeStartText, " - ", rangeEndText);
        }

        public string RangeEndDayOfWeekText
        {
            get => rangeEndDayOfWeekText;
            set => SetProperty(ref rangeEndDayOfWeekText, value, nameof(RangeEndDayOfWeekText));
        }

        public string ScrollBarText
        {
            get => scrollBarText;
            private set => SetProperty(ref scrollBarText, value, nameof(ScrollBarText));
        }

        public DateTime RangeStart
        {
            get => rangeStart;
            protected set
            {
                if (SetPropertyWithDependents(ref rangeStart, value, new[] { nameof(RangeStart), "RangeStartText" }))
                {
                    RangeStartText = RangeStart.ToString(DateFormat);
                }
            }
        }
        #endregion DateRange Properties

        public List<IBar> ViewBars
        {
            get
            {
                // Once the view is closed, bindings receive null instead of the stored list.
                if (IsClosed)
                    return null;
                return viewBars;
            }
            private set
            {
                // The dependent names make bindings re-read the derived bar lists and the two
                // flags; the title is rebuilt only when the list actually changed.
                if (SetPropertyWithDependents(ref viewBars, value, new[] { nameof(ViewBars),
                    nameof(HistoryViewBars), nameof(FutureViewBars), nameof(HasViewBars), nameof(NoViewBarsLoaded) }))
                {
                    BuildTitle();
                }
            }
        }

        private void BuildTitle()
        {
            var sb = new StringBuilder();
            // The title is market name and description; the range is appended as " start-end" only
            // when both RangeStart and RangeEnd have values.
            _ = sb.AppendFormat("{0} {1}", MarketName, Description);
            if (RangeStart.HasValue())
                if (RangeEnd.HasValue())
                    _ = sb.AppendFormat(" {0}-{1}", RangeStartText, RangeEndText);
            Title = sb.ToString();
        }

        public List<IBar> HistoryViewBars
        {
            get
            {
                if (IsClosed)
                    return null;
                // Each read builds a new list from Clone() of every bar, so every access allocates
                // a fresh list.
                return viewBars?.Select(i => i.Clone()).ToList();
            }
        }

        public List<IBar> FutureViewBars
        {
            get
            {
                if (IsClosed)
                    return null;
                // Same as HistoryViewBars but built from FutureClone() of each bar.
                return viewBars?.Select(i => i.FutureClone()).ToList();
            }
        }

        public static string HistoryViewBarsBindingPath
        {
            // These paths return property names so that bindings can refer to the properties
            // without string literals.
            get { return nameof(HistoryViewBars); }
        }

        public static string FutureViewBarsBindingPath
        {
            get { return nameof(FutureViewBars); }
        }

        public static string ViewBarsBindingPath
        {
            get { return nameof(ViewBars); }
        }

        public Template Template
        {
            get => template;
        }

        public event EventHandler ViewTemplateChanged;

        protected virtual void OnViewTemplateChanged()
        {
            // Subscribers are notified before the info bar is refreshed.
            ViewTemplateChanged?.Invoke(this, EventArgs.Empty);

            SetInfoBar();
        }

        public int LookForwardPeriods
        {
            get => lookForwardPeriods;
            set
            {
                // The duration range is rebuilt and bars re-requested only when the value changes.
                if (SetProperty(ref lookForwardPeriods, value, nameof(LookForwardPeriods)))
                    UpdateLookForwardPeriods();
            }
        }

        protected virtual void UpdateLookForwardPeriods()
        {
            // Rebuilds DurationRange keeping every field but the look-forward count; bars are
            // re-requested from the start only once Bars exists.
            DurationRange = new ModelView.Models.DurationRange(DurationRange.Duration, DurationRange.Range,
                DurationRange.CustomDateFrom, DurationRange.CustomDateTo, LookForwardPeriods, DurationRange.IsCustomDateToNow);
            if (Bars == null)
                return;
            RequestBarsFromStart();
        }

        public int SortIndex
        {
            get => sortIndex;
            set => SetProperty(ref sortIndex, value, nameof(SortIndex));
        }

        public virtual string TabDisplayName
        {
            get
            {
                // Stays empty when the contract or its symbol is missing; with ShowFullNameInTabs
                // on, the result is "Market-Name".
                string displayName = "";

                if (contract?.Symbol != null)
                {
                    if (contract.Symbol.Symbol != null)
                    {
                        if (ModelView.Properties.Settings.Default.ShowFullNameInTabs)
                            displayName = $"{Contract.Symbol.MarketName}-{Contract.Symbol.Symbol.Name}";
                        else
                            displayName = contract.Symbol.Symbol.Name;
                    }
                }

                return displayName;
            }
        }

        protected virtual bool IsPortfolioView => true;
        public event EventHandler CalculationsComplete;

        private void AddIndicators2(IEnumerable<ViewIndicator> vms)
        {
            // Each source indicator is wrapped in a new ViewIndicator, parented to this view,
            // drawn, appended to the model at -1, then calculated against the current Bars,
            // look-forward bars, dates and BarStartIndex.
            var result = new List<ViewIndicator>();
            foreach (var viewIndicator in vms)
            {
                var newIndicatorVM = new ViewIndicator(viewIndicator);
                newIndicatorVM.SetParent(this);
                AddIndicatorToChart(newIndicatorVM);
                ActiveModel.AddIndicator(newIndicatorVM, -1);
                IList<IBar> viewBars = GetLookForwardBars();
                IList<DateTime> dateTimes = GetBarDates();
                ProcessIndicator(newIndicatorVM, Bars, viewBars, dateTimes, BarStartIndex);
                result.Add(newIndicatorVM);
            }

            // Only the new instances are passed on, and the view is refreshed once after all are
            // added.
            AfterIndicatorsAdded(result);
            RefreshView();
        }

        public virtual void AddSymbol(ViewSymbol symbol)
        {
            Contract = new ModelView.Models.ViewContract(symbol);
        }

        public virtual bool HasAddableIndicators(IEnumerable<ViewIndicator> vms)
        {
            return FilterAddableIndicators(vms).IsAny();
        }

        public virtual IEnumerable<ViewIndicator> FilterAddableIndicators(IEnumerable<ViewIndicator> vms)
        {
            // A null input comes back as null rather than as an empty sequence.
            if (vms == null)
                return null;
            // The result is lazy, so CanAddIndicator runs when the caller enumerates it.
            return vms.Where(CanAddIndicator);
        }

        #region SetContext
        public void SetContext(ModelView.Models.ViewContext vm)
        {
            // Contract and names are set first, then the Model setter applies the model's template
            // before the view is read below.
            contract = new ModelView.Models.ViewContract(vm.Contract.Symbol);
            Description = contract.Symbol.Description;
            MarketName = contract.Market.ToString();
            Model = vm.Model;
            var view = Model.View as TimeSeriesView;

            // Each view field keeps its own value and takes the context value only while still at
            // its default or DateTime.MinValue.
            view.Duration = view.Duration != default(BarDuration) ? view.Duration : vm.Duration;
            view.Range = view.Range != default(BarRange) ? view.Range : vm.Range;
            view.DataBegin = view.DataBegin.Equals(DateTime.MinValue) ? vm.DateFrom : view.DataBegin;
            view.DataEnd = view.DataEnd.Equals(DateTime.MinValue) ? vm.DateTo : view.DataEnd;
            view.CustomDateFrom = view.CustomDateFrom.Equals(DateTime.MinValue) ? vm.CustomDateFrom : view.CustomDateFrom;
            view.CustomDateTo = view.CustomDateTo.Equals(DateTime.MinValue) ? vm.CustomDateTo : view.CustomDateTo;
            // A look-forward count from the context always overrides the view's value.
            if (vm.LookForwardPeriods != null)
                view.LookForwardPeriods = vm.LookForwardPeriods;
            UpdateLookForwardPeriods2(null);
            // The context's duration and range win unless they are default, in which case the
            // current DurationRange values are kept.
            var duration = vm.Duration != default(BarDuration) ? vm.Duration : durationRange.Duration;
            var range = vm.Range != default(BarRange) ? vm.Range : durationRange.Range;
            DurationRange = new ModelView.Models.DurationRange(duration, range, 
                vm.CustomDateFrom, vm.CustomDateTo, LookForwardPeriods, vm.IsCustomDateToNow);
            // Assigned to the field directly, so no IsPrimaryDuration change notification is
            // raised here.
            isPrimaryDuration = BarHelper.IsPrimaryDuration(DurationRange.Duration);
            // With no template in the context, the lookup is done with a null id.
            template = BusinessServer.TemplateManager.Instance.GetTemplate(vm.Template == null ? (Guid?)null : vm.Template.RefID);
            // The range is set only when neither data bound equals BaseStartDate; otherwise
            // RangeStart and RangeEnd keep their previous values.
            if (DataModel.Entity.BaseStartDate != view.DataBegin)
                if (DataModel.Entity.BaseStartDate != view.DataEnd)
                {
                    RangeStart = view.DataBegin;
                    RangeEnd = view.DataEnd;
                }
            // Built last so the title includes the new market name, description and range texts.
            BuildTitle();
        }

        public void InitializeTiled(ModelView.Models.ViewContext vm)
        {
            SetContext(vm);

            // The tiled flag is set only after the context has been fully applied.
            IsPartOfTiledTab = true;
        }
        #endregion SetContext
    }
}
