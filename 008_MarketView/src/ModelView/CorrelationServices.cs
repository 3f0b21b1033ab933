/*
 * Keeps at most one correlation window per instance and feeds it symbols picked from the given
 * markets. StartCorrelation either pushes new symbols into the open window or creates, owns and
 * shows a new one. The window's Closed event clears the stored reference, so the next call builds
 * a fresh window, and CancelCorrelation closes the window from outside through that same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MarketView;
using ModelView.Models;
using Shared;
using Utility.Helpers;
using Utility.Wpf.Helpers;

// ReSharper disable once CheckNamespace
namespace ModelView
{
	#region CorrelationServices

	public sealed class CorrelationServices
	{
		public static CorrelationServices Instance => InstanceHolder;
		private static readonly CorrelationServices InstanceHolder = new CorrelationServices();

		/// <summary>
		/// Non-null exactly while a window created here is open; every property and method in this
		/// class keys off this field.
		/// </summary>
		private CorrelationWindow2 _correlationsPlaceholder;

		public CorrelationServices()
		{
		}

		internal void CancelCorrelation()
		{
			if (_correlationsPlaceholder != null)
			{
				_correlationsPlaceholder.Close();
			}
		}

		internal bool IsCorrelationsPlaceholderConfigured => _correlationsPlaceholder != null;

		/// <summary>
		/// True while a correlation window is open and holds its symbols.
		/// </summary>
		internal bool HasSavedAssets => IsCorrelationsPlaceholderConfigured;

		internal bool HasCorrelatedSymbols(IEnumerable<ViewMarket> viewMarkets) =>
			GetSymbols(viewMarkets).IsAny();


		internal void StartCorrelation(IEnumerable<ViewMarket> viewMarkets)
		{
			var symbols = GetSymbols(viewMarkets);
			if (IsCorrelationsPlaceholderConfigured)
			{
				_correlationsPlaceholder.SetSymbols(symbols);
				return;
			}

			ConfigureCorrelationsPlaceholder(symbols);
		}

		private void ConfigureCorrelationsPlaceholder(IEnumerable<ViewSymbol> symbols)
		{
			if (IsCorrelationsPlaceholderConfigured)
			{
				return;
			}

			var dialog = new CorrelationWindow2(symbols);
			dialog.Owner = Application.Current.MainWindow;

			_correlationsPlaceholder = dialog;
			// Subscribing before Show ensures the reference is cleared however the window ends up
			// closed.
			dialog.Closed += OnCorrelationsPlaceholderClosed;

			dialog.RemoveButtons(Utility.Wpf.Helpers.WindowSystemButtonsConfiguration.NoMinimizeAndMaximizeButtons).Show();
		}

		private void OnCorrelationsPlaceholderClosed(object sender, EventArgs e)
		{
			_correlationsPlaceholder.Closed -= OnCorrelationsPlaceholderClosed;
			// Nulling the field turns HasSavedAssets false and lets StartCorrelation build a new
			// window.
			_correlationsPlaceholder = null;
		}

		private List<ViewSymbol> GetSymbols(IEnumerable<ViewMarket> viewMarkets)
		{
			// Single-symbol markets contribute their symbol, and multi-symbol markets contribute
			// only currency (Forex) symbols. Union drops duplicates, so a symbol found both ways appears
			// once.
			var filteredByGroup = viewMarkets
				.Where(vm => vm.Symbols.Count() == 1)
				.Select(vm => vm.Symbols.First());

			// viewMarkets is enumerated once by each query and Count() walks each market's
			// Symbols, so a lazily computed sequence is re-run several times.
			var filteredByComposite = viewMarkets
				.Where(vm => vm.Symbols.Count() > 1)
				.SelectMany(_ => _.Symbols)
				.Where(s => s.Symbol.ContractType == ContractType.Forex);

			return filteredByGroup.Union(filteredByComposite).ToList();
		}
	}

	#endregion CorrelationServices
}
