/*
 * Keeps one shared instance that watches registered view models for data older than the latest
 * exchange data. The first registration starts the exchange refresh cycle, and removing the last
 * one stops it. On each refresh event, every tracked item with an outdated exchange date is
 * flagged stale, and its title is listed in one popup. RefreshCommand reloads the view model
 * passed to it, and with no parameter it reloads the main window's active view model.
 */
using MarketView;
using ModelView.Commands;
using ModelView.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Utility.Helpers;

namespace ModelView
{
	public sealed class StaleDataCheckService
	{
		private readonly ExchangeLiveData _exchangeLiveData;
		/// <summary>
		/// Being a set, this ignores duplicate registrations, and its count decides when the
		/// refresh cycle starts and stops.
		/// </summary>
		private readonly HashSet<ICanStale> _registeredViewModels = new HashSet<ICanStale>();


		private StaleDataCheckService()
		{
			RefreshCommand = new DelegateCommand(OnRefresh, CanRefresh, false, true);

			_exchangeLiveData = new ExchangeLiveData();
			_exchangeLiveData.OnRefresh += _exchangeLiveData_OnRefresh;
			_exchangeLiveData.Initialize();
		}

		public static StaleDataCheckService Instance { get; } = new StaleDataCheckService();

		private void _exchangeLiveData_OnRefresh(object sender, EventArgs e)
		{
			// The stale items are collected into a list before any IsStale flag is changed.
			List<ICanStale> stales = _registeredViewModels.Where(CheckNewData).ToList();

			StringBuilder msg = Fmt.String();
			foreach (var stale in stales)
			{
				stale.IsStale = true;
				switch (stale)
				{
					case ChartViewModel2 chart: msg.AppendLine(chart.Title); break;
					case IndicatorViewBase indicator: msg.AppendLine(indicator.Title); break;
					// A tiled tab with no selected item is listed under fixed text.
					case TiledTabViewModel tiledTab: msg.AppendLine(tiledTab.Selected?.Title ?? "IntelliScanViewModel"); break;
					default: msg.AppendLine("ICanStale"); break;
				}
			}
			// Each stale item adds a line, so the popup only appears when at least one item went
			// stale.
			if (msg.ToString() != string.Empty)
			{
				MessageBoxHost.Instance.Show(Loc.Message("Popup.MSG_DATA_UPDATEAVAILABLE") + Environment.NewLine + msg.ToString());
			}
		}

		/// <summary>
		/// Returns true as soon as an exchange in LastUpdateInfo (Item1 is its id, Item2 its last
		/// update) has a later DataDate. For example, Item2 on day D and DataDate on day D+1 gives
		/// true. Unknown exchanges and null dates are skipped, and any exception gives false.
		/// </summary>
		private bool CheckNewData(ICanStale item)
		{
			try
			{
				foreach (var info in item.LastUpdateInfo)
				{
					//获取交易所信息
					var exchange = _exchangeLiveData.Exchanges.FirstOrDefault(it => it.Id == info.Item1);
					//若交易所存在
					if (exchange != null)
					{
						//若数据日期存在
						var dataDate = exchange.DataDate;
						if (dataDate != null)
						{
							//若数据日期晚于LastUpdateDate，则返回true
							if (dataDate.Value > info.Item2)
							{
								return true;
							}
						}
					}
				}
			}
			catch
			{
			}
			return false;
		}

		public ICommand RefreshCommand { get; private set; }

		internal void TrackStale(ICanStale viewModel)
		{
			try
			{
				if (!_registeredViewModels.Contains(viewModel))
				{
					_registeredViewModels.Add(viewModel);
				}
				// Re-tracking an item that is already the only one also calls StartRefreshCycle
				// again.
				if (_registeredViewModels.Count == 1)
				{
					_exchangeLiveData.StartRefreshCycle();
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Log.FailedToRegisterStaleDataCheckService");
			}
		}

		internal void UntrackStale(ICanStale viewModel)
		{
			_registeredViewModels.Remove(viewModel);
			// Removing an untracked item while the set is empty still calls StopRefreshCycle.
			if (_registeredViewModels.Count == 0)
			{
				_exchangeLiveData.StopRefreshCycle();
			}
		}

		private bool CanRefresh(object parameter)
		{
			// A collection is tested before ICanStale, so its active scan decides the result.
			if(parameter is IntelliScanCollectionViewModel collectionModel)
			{
				return collectionModel.ActiveIntelliScan != null;
			}
			if(parameter is ICanStale stale)
			{
				return stale.IsStale;
			}
			
			return MainViewModel.Instance?.ActiveViewModel != null;
		}

		private void OnRefresh(object parameter)
		{
			// Holding Ctrl also signals a symbol update, using 0 when there is no symbol.
			bool isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

			switch (parameter)
			{
				case ChartViewModel2 chart:
					if (isCtrl)
					{
						var symbols = chart.Symbol?.Id ?? 0;
						R.SignalUpdateSymbol(Id.Core, ValueHelper.AsList(symbols));
					}
					Instance.UntrackStale(chart);
					chart.ClearBarCache();
					// InitializeAsync is not awaited, so the chart is tracked again before loading
					// finishes.
					var _ = chart.InitializeAsync();
					Instance.TrackStale(chart);
					return;
				case TiledTabViewModel tiledTab:
					if (tiledTab.Selected != null)
					{
						OnRefresh(tiledTab.Selected);
					}
					return;
				case IntelliScanViewModel model:
					// The scan is untracked and is not tracked again here.
					Instance.UntrackStale(model);
					model.ResetPossibleTimeSegments();
					return;
				case GridViewModel grid:
					Instance.UntrackStale(grid);
					if (isCtrl)
					{
						var symbols = grid.Symbol?.Id ?? 0;
						R.SignalUpdateSymbol(Id.Core, ValueHelper.AsList(symbols));
					}
					// Reconfigures the grid with its current duration range values.
					grid.Reconfigure(grid.DurationRange.Duration, grid.DurationRange.Range, grid.DurationRange.DataBegin, grid.DurationRange.DataEnd, grid.DurationRange.LookForward);
					return;
				case IntelliScanCollectionViewModel collectionModel:
					if (collectionModel.ActiveIntelliScan != null)
					{
						OnRefresh(collectionModel.ActiveIntelliScan);
					}
					return;
			}

			//如果由于某种没有传入参数，则尝试刷新当前ActiveViewModel
			if (parameter == null)
			{
				//获取ActiveViewModel
				var viewModel = MainViewModel.Instance.ActiveViewModel;
				//若ActiveViewModel不为null，则刷新
				if (viewModel != null)
				{
					OnRefresh(viewModel);
				}
			}
		}

		internal DateTime GetLastRefreshTime(long exchangeId)
		{
			return _exchangeLiveData.GetDataDate(exchangeId);
		}
	}
}
