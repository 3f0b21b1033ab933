using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BusinessServer;
using DataModel;
using MarketView;
using ModelView.Commands;
using ModelView.Models;
using Shared;
using Utility.Helpers;
using Utility.Logging;

namespace ModelView.ViewModels
{
    /// <summary>
    /// One IntelliScan tab: a grid of markets (IntelliScanViewModel2 holds the scan's view and its
    /// symbols), one row per symbol with the values of the indicators at the symbol's last bar. The
    /// bars come from BusinessMgr and the values from the same calculation as the history grid;
    /// rows can be filtered by the grid's record filters or by a form filter.
    /// </summary>
    internal class IntelliScanViewModel : GridViewModel, ICalculator
    {
        private string title;
        private bool useFormFilter;
        private FormFilter formFilter = FormFilter.CreateEmpty();
        private GridFilterData recordFilter = new GridFilterData();
        private bool isActive;
        private bool hasDataError;
        private List<IndicatorRow> scannedRows = new List<IndicatorRow>();

        public IntelliScanViewModel() : base(ViewKind.IntelliScan)
        {
        }

        /// <summary>
        /// The scan: its IntelliScanGrid view and its symbols (the model that Model holds).
        /// </summary>
        public IntelliScanViewModel2 IntelliScanModel => Model as IntelliScanViewModel2;

        private IntelliScanGrid Grid => IntelliScanModel?.View as IntelliScanGrid;

        /// <summary>
        /// The tab's title: the name given to the scan, else the market title.
        /// </summary>
        public new string Title => title ?? base.Title;

        public override string TabDisplayName => title ?? base.TabDisplayName;

        public void SetTitle(string newTitle)
        {
            title = string.IsNullOrEmpty(newTitle) ? null : newTitle;
            if (Grid != null && title != null)
                Grid.Name = title;
            OnPropertyChangedEx(nameof(Title), nameof(TabDisplayName));
        }

        /// <summary>
        /// The tab that the IntelliScan window shows in front.
        /// </summary>
        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value); }

        public bool ShowFilter
        {
            get => Grid?.ShowFilter ?? false;
            set
            {
                if (Grid == null || Grid.ShowFilter == value)
                    return;
                Grid.ShowFilter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The number of rows a form filter with a top limit keeps; 0 keeps all.
        /// </summary>
        public int TopRecordsLimit
        {
            get => Grid?.TopRecordsLimit ?? 0;
            set
            {
                if (Grid == null || Grid.TopRecordsLimit == value)
                    return;
                Grid.TopRecordsLimit = value;
                OnPropertyChanged();
            }
        }

        public bool UseFormFilter { get => useFormFilter; private set => SetProperty(ref useFormFilter, value); }

        public FormFilter FormFilter { get => formFilter; private set => SetProperty(ref formFilter, value); }

        /// <summary>
        /// The grid's column filters, as the grid last reported them.
        /// </summary>
        public GridFilterData RecordFilter => recordFilter;

        public bool HasDataError { get => hasDataError; private set => SetProperty(ref hasDataError, value); }

        /// <summary>
        /// Takes the form filter and whether it filters the rows; the grid keeps it as text.
        /// </summary>
        public void ApplyFormFilter(FormFilter filter, bool useFilter)
        {
            FormFilter = filter ?? FormFilter.CreateEmpty();
            UseFormFilter = useFilter;
            if (Grid != null)
                Grid.FormFilter = FormFilter.Serialize(FormFilter);
            NotifyFilterChanged();
        }

        /// <summary>
        /// Switches between form filter and record filters; the form filter is kept only when
        /// keepFilter is set.
        /// </summary>
        public void ApplyFormFilter(bool useFilter, bool keepFilter) =>
            ApplyFormFilter(keepFilter ? FormFilter : FormFilter.CreateEmpty(), useFilter);

        public void SetFormFilter(FormFilter filter) => ApplyFormFilter(filter, filter != null && !filter.IsEmpty);

        /// <summary>
        /// Keeps the grid's record filters.
        /// </summary>
        public void SetGridFilterData(GridFilterData data)
        {
            recordFilter = data ?? new GridFilterData();
            if (Grid != null)
                Grid.RecordFilter = recordFilter;
            OnPropertyChanged(nameof(RecordFilter));
        }

        /// <summary>
        /// Takes a template's filters: the record filters, the form filter and its use.
        /// </summary>
        internal void ApplyTemplateFilters(GridFilterData data)
        {
            SetGridFilterData(data);
            ApplyFormFilter(recordFilter.FormFilter, recordFilter.UseFormFilter);
        }

        /// <summary>
        /// The values a column's filter list offers: the possible values of its indicator item;
        /// null when the item has none.
        /// </summary>
        public IEnumerable<string> GetFieldFilterOptions(string fieldName)
        {
            var item = Indicators.SelectMany(i => i.IndicatorItems).FirstOrDefault(i => i.GetFullAbbreviation() == fieldName);
            return item == null ? null : ViewIndicatorItem.GetItemPossibleValues(item.BaseAbbreviation);
        }

        public IEnumerable<ViewIndicator> GetViewIndicators() => Indicators.ToList();

        /// <summary>
        /// Takes the scan to show and its filters; its markets are scanned once the template has
        /// given the scan its indicators (PerformLoadTaskAsync).
        /// </summary>
        public void Initialize(IntelliScanViewModel2 model)
        {
            if (model != null && !ReferenceEquals(model, Model))
                Model = model;
            if (Grid != null)
            {
                SetGridFilterData(Grid.RecordFilter);
                ApplyFormFilter(FormFilter.Deserialize(Grid.FormFilter) ?? FormFilter.CreateEmpty(), !string.IsNullOrEmpty(Grid.FormFilter));
            }
        }

        /// <summary>
        /// Adds the symbols that the scan does not hold yet and scans them.
        /// </summary>
        public async Task AddSymbolsAsync(IEnumerable<ViewSymbol> symbols, bool replace)
        {
            if (IntelliScanModel == null)
                return;
            if (replace)
                IntelliScanModel.Symbols.Clear();
            var added = symbols.Where(s => IntelliScanModel.Symbols.All(x => x.Id != s.Id)).ToList();
            IntelliScanModel.Symbols.AddRange(added);
            Grid?.SetSymbols(IntelliScanModel.Symbols.Select(s => s.Symbol).ToList());
            IsDirty = true;
            await PerformLoadTaskAsync();
        }

        /// <summary>
        /// Drops the rows' symbols from the scan.
        /// </summary>
        public Task RemoveIntelliScanModelsAsync(IEnumerable<CalculatedRow> rows)
        {
            if (IntelliScanModel == null || rows == null)
                return Task.CompletedTask;
            var removed = rows.ToList();
            IntelliScanModel.Symbols.RemoveAll(s => removed.Any(r => r.Symbol?.Id == s.Id));
            Grid?.SetSymbols(IntelliScanModel.Symbols.Select(s => s.Symbol).ToList());
            scannedRows.RemoveAll(r => removed.Contains(r));
            CalculatedValues.RemoveAll(r => removed.Contains(r));
            CalculatedValues.NotifyReset();
            IsDirty = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces each symbol by its market's current contract and scans again.
        /// </summary>
        public void RolloverSymbols(IEnumerable<ViewSymbol> symbols)
        {
            if (IntelliScanModel == null)
                return;
            var changed = false;
            foreach (var symbol in symbols.ToList())
            {
                var current = (symbol.Parent as Models.ViewMarket)?.Symbols.FirstOrDefault(x => x.IsCurrent);
                var index = IntelliScanModel.Symbols.IndexOf(symbol);
                if (current == null || index < 0 || ReferenceEquals(current, symbol))
                    continue;
                IntelliScanModel.Symbols[index] = current;
                changed = true;
            }
            if (!changed)
                return;
            Grid?.SetSymbols(IntelliScanModel.Symbols.Select(s => s.Symbol).ToList());
            IsDirty = true;
            _ = PerformLoadTaskAsync();
        }

        /// <summary>
        /// Asks the data layer (BusinessMgr) for the scan's values of every symbol and builds one
        /// row per symbol; a symbol the service returns nothing for gets a row without values.
        /// </summary>
        public async Task PerformLoadTaskAsync()
        {
            var symbols = IntelliScanModel?.Symbols.ToList();
            if (symbols == null)
                return;
            var token = GetCancellationToken();
            IsRequestingBars = true;
            IsBusy = true;
            try
            {
                var rows = await Task.Run(() => Scan(symbols, token), token);
                scannedRows = rows;
                HasDataError = rows.Any(r => r.IsFaulted);
                ShowScannedRows();
            }
            catch (OperationCanceledException)
            {
                Log.Info("IntelliScan load cancelled");
            }
            catch (Exception e)
            {
                Log.Error(e);
                SetFault(e, true, ViewCommands.RetryLoadData);
            }
            finally
            {
                IsRequestingBars = false;
                IsBusy = false;
                // An IntelliScan file being opened waits for each of its scans to load.
                IntelliScanCollectionViewModel.Instance.IntelliScanViewModelLoaded();
            }
        }

        /// <summary>
        /// A changed form filter filters, orders and limits the rows of the last scan again.
        /// </summary>
        protected override void NotifyFilterChanged() => ShowScannedRows();

        /// <summary>
        /// The rows of the last scan, through the form filter (ResultFilter) when it is in use.
        /// </summary>
        private void ShowScannedRows()
        {
            CalculatedValues.Clear();
            CalculatedValues.AddRange(UseFormFilter ? ResultFilter.ApplyFilter(scannedRows, FormFilter) : scannedRows);
            RaiseCalculatedValuesChanged();
        }

        private List<IndicatorRow> Scan(List<ViewSymbol> symbols, CancellationToken token)
        {
            var indicators = Indicators.ToList();
            var values = BusinessMgr.Instance.GetIntelliscanData(symbols.Select(s => s.Id), indicators.Select(i => i.Indicator), null, RecordFilter);
            token.ThrowIfCancellationRequested();
            return symbols.Select(symbol =>
            {
                if (values.TryGetValue(symbol.Id, out var rowResults) && rowResults != null)
                    return new IndicatorRow(this, symbol, indicators, rowResults, DateTime.Now);
                var missing = new IndicatorRow(this, symbol);
                missing.ApplyResult(null, new BarDataMissingException(symbol.Name));
                return missing;
            }).ToList();
        }

        /// <summary>
        /// Scans the row's symbol again after its bars were reloaded.
        /// </summary>
        public void Calculate(IndicatorRow row)
        {
            var index = CalculatedValues.IndexOf(row);
            if (index < 0)
                return;
            var fresh = Scan(new List<ViewSymbol> { row.Symbol }, CancellationToken.None)[0];
            var scanned = scannedRows.IndexOf(row);
            if (scanned >= 0)
                scannedRows[scanned] = fresh;
            CalculatedValues[index] = fresh;
        }

        /// <summary>
        /// Cancels the running scan, then drops its token source so the next scan gets a new one.
        /// </summary>
        public void CancelOperation()
        {
            CancelOperations();
            ResetCancellation();
        }

        public void ClearErrorCondition()
        {
            HasDataError = false;
            ResetFault();
        }

        /// <summary>
        /// Marks the view clean when it matches its template again.
        /// </summary>
        public void UpdateViewState() => OnPropertyChanged(nameof(IsViewDirty));

        public void RefreshTemplate()
        {
            if (Template != null)
                CompareViewWithTemplate(Template);
            UpdateViewState();
        }

        /// <summary>
        /// The scan's position among the open scans.
        /// </summary>
        public void UpdateTabOrdinal()
        {
            if (Grid != null)
                Grid.Ordinal = IntelliScanCollectionViewModel.Instance.IntelliScans.IndexOf(this);
        }

        /// <summary>
        /// Every symbol is rescanned at the next load, as a new trading session may have started.
        /// </summary>
        public void ResetPossibleTimeSegments() => _ = PerformLoadTaskAsync();

        /// <summary>
        /// The grid shows the symbols' current names when it becomes visible.
        /// </summary>
        public void SetSymbolPreferenceData() => CalculatedValues.NotifyReset();

        /// <summary>
        /// Puts the scan's markets on the clipboard, as the list that Paste adds and as their names.
        /// </summary>
        public void HandleCopyCommand()
        {
            var symbols = IntelliScanModel?.Symbols.ToList() ?? new List<ViewSymbol>();
            var data = new DataObject(typeof(List<ViewSymbol>), symbols);
            data.SetText(string.Join(Environment.NewLine, symbols.Select(s => s.Name)));
            Clipboard.SetDataObject(data, false);
        }

        public void HandleCutCommand()
        {
            HandleCopyCommand();
            _ = RemoveIntelliScanModelsAsync(CalculatedValues.ToList());
        }

        /// <summary>
        /// Adds the markets that Copy or Cut put on the clipboard.
        /// </summary>
        public void HandlePasteCommand()
        {
            if (Clipboard.GetDataObject()?.GetData(typeof(List<ViewSymbol>)) is List<ViewSymbol> symbols)
                _ = AddSymbolsAsync(symbols, false);
        }
    }
}
