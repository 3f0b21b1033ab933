using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BusinessServer;
using ModelView.Models;
using Shared.TODataService;
using Utility.Logging;

namespace MarketView
{
	/// <summary>
	/// The correlation window's model: the chosen symbols, filtered by text, and the correlations
	/// among them that the data service computes (BusinessMgr), shown by the sign chosen.
	/// </summary>
	internal sealed class CorrelationViewModel : ObservableViewModel
	{
		internal enum HighlightMode
		{
			All,
			Positive,
			Negative,
		}

		private readonly List<ViewSymbol> source = new List<ViewSymbol>();
		private IReadOnlyList<SymbolCorrelationData> loaded = new SymbolCorrelationData[0];
		private string filterText = string.Empty;
		private HighlightMode highlight = HighlightMode.All;
		private string loadError;

		/// <summary>
		/// The chosen symbols whose symbol, name or description holds the filter text.
		/// </summary>
		public ObservableCollection<ViewSymbol> Symbols { get; } = new ObservableCollection<ViewSymbol>();

		public string FilterText
		{
			get => filterText;
			set
			{
				if (SetProperty(ref filterText, value ?? string.Empty))
					ApplyFilter();
			}
		}

		public HighlightMode Highlight => highlight;

		/// <summary>
		/// The loaded correlations of the symbols shown, those of the highlighted sign.
		/// </summary>
		public IEnumerable<SymbolCorrelationData> Correlations
		{
			get
			{
				var shown = new HashSet<long>(Symbols.Select(symbol => symbol.Id));
				return loaded.Where(c => shown.Contains(c.SymbolId1) && shown.Contains(c.SymbolId2)
					&& (highlight == HighlightMode.All || (highlight == HighlightMode.Positive ? c.Average >= 0 : c.Average < 0)));
			}
		}

		/// <summary>
		/// The last load's failure; null after a load that succeeded or an ignored failure.
		/// </summary>
		public string LoadError
		{
			get => loadError;
			private set => SetProperty(ref loadError, value);
		}

		/// <summary>
		/// Takes the symbols to correlate; unless the load is deferred to the caller, their
		/// correlations are loaded at once.
		/// </summary>
		public void Load(IEnumerable<ViewSymbol> symbols, bool deferred)
		{
			source.Clear();
			source.AddRange(symbols.Distinct());
			ApplyFilter();
			if (!deferred)
				LoadData(true);
		}

		/// <summary>
		/// After a failed load: retry it, or ignore the failure and keep what is shown.
		/// </summary>
		public async void LoadData(bool retry)
		{
			if (retry)
				await LoadDataAsync();
			else
				LoadError = null;
		}

		/// <summary>
		/// Asks the data service for the correlations among the symbols shown.
		/// </summary>
		public async Task LoadDataAsync()
		{
			var ids = Symbols.Select(symbol => symbol.Id).ToList();
			try
			{
				loaded = await Task.Run(() => BusinessMgr.Instance.GetCorrelations(ids)) ?? new SymbolCorrelationData[0];
				LoadError = null;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Correlations could not be loaded");
				LoadError = ex.GetBaseException().Message;
			}
			OnPropertyChanged(nameof(Correlations));
		}

		public Task SetHighlightMode(HighlightMode mode)
		{
			highlight = mode;
			OnPropertyChangedEx(nameof(Highlight), nameof(Correlations));
			return Task.CompletedTask;
		}

		private void ApplyFilter()
		{
			Symbols.Clear();
			foreach (var symbol in source.Where(Matches))
				Symbols.Add(symbol);
			OnPropertyChanged(nameof(Correlations));
		}

		private bool Matches(ViewSymbol symbol) =>
			filterText.Length == 0
			|| new[] { symbol.Symbol?.ToString(), symbol.Name, symbol.Description }.Any(text => text != null && text.IndexOf(filterText, StringComparison.OrdinalIgnoreCase) >= 0);
	}
}
