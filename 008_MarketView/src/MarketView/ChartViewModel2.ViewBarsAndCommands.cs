/*
 * Keeps the chart's bar range, bar-derived values and indicator refresh in step with the loaded
 * data and the active template. GetAdjacentRangeIndices is the one source of the neighbouring zoom
 * steps, so ChangeBarRange and UpdateTooltips always agree on where a zoom goes. The refresh path
 * reloads chart data, rebuilds missing bars and then redraws the view. The computed properties
 * read the shared bars list and Indicators collection each time they are accessed, so none of them
 * caches a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ModelView;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;
using Utility.Helpers;

namespace MarketView
{
	internal sealed partial class ChartViewModel2 : BusyTracker, IChartTab, IBarPageSelection, IDisposable, ISetDurationRangeAsync, ICanStale, ILabelSource
	{
		public string? ZoomOutTooltip { get { return zoomOutTooltip; } private set { zoomOutTooltip = value; } }

		/// <summary>
		/// Zoom-in text comes from the left (smaller) neighbour and zoom-out text from the right
		/// one; a missing neighbour blanks its tooltip, and a single notification then covers both
		/// properties.
		/// </summary>
		private void UpdateTooltips()
		{
			var (leftNewIndex, rightNewIndex) = GetAdjacentRangeIndices(barRangeText);
			if (leftNewIndex == -1)
			{
				ZoomInTooltip = "";
			}
			else
			{
				ZoomInTooltip = string.Format("Expands the bar scale on both sides to {0} trading days.", BarRanges[leftNewIndex]);
			}

			if (rightNewIndex == -1)
			{
				ZoomOutTooltip = "";
			}
			else
			{
				ZoomOutTooltip = string.Format("Reduces the bar range on both sides to {0} trading days.", BarRanges[rightNewIndex]);
			}

			OnPropertyChangedEx(nameof(ZoomInTooltip), nameof(ZoomOutTooltip));
		}

		/// <summary>
		/// Off steps to the left neighbour and On to the right one. When there is no neighbour the
		/// range stays as it is, but the notification and ApplyBarRange still run, so the chart is
		/// reapplied anyway.
		/// </summary>
		public void ChangeBarRange(ToggleState direction)
		{

			var (leftNewIndex, rightNewIndex) = GetAdjacentRangeIndices(barRangeText);
			if (direction == ToggleState.Off && leftNewIndex != -1)
			{
				barRangeText = BarRanges[leftNewIndex];
			}

			if (direction == ToggleState.On && rightNewIndex != -1)
			{
				barRangeText = BarRanges[rightNewIndex];
			}

			OnPropertyChanged("ZoomRangeToCommand");
			ApplyBarRange(true);

		}

		/// <summary>
		/// Returns BarRanges indices, with -1 meaning no step. An unknown range gives (-1, -1).
		/// Entry 0 is never a target: it stands for a free span, so its neighbours are found from
		/// the chart's actual day count instead.
		/// </summary>
		private (int left, int right) GetAdjacentRangeIndices(string barRange)
		{
			var index = BarRanges.IndexOf(barRange);
			if (index == -1)
			{
				return (-1, -1);
			}

			if (index == 0)
			{
				// The cast truncates, so a span of 99.9 days counts as 99.
				var days = (int)(chartEnd.Value - chartStart.Value).TotalDays;

				// The largest entry strictly below the span. Example: if _maxRangeDays holds 30,
				// 90 and 180 at indices 1 to 3 and the span is 100 days, left is 2 and right is 3.
				// A span equal to an entry skips that entry on both sides. These indices are then
				// used directly on BarRanges.
				var newLeftIndex = _maxRangeDays.Select((v, i) => new { v, Index = i }).LastOrDefault(r => r.v < days)?.Index ?? -1;
				if (newLeftIndex == 0)
				{
					newLeftIndex = -1;
				}
				var newRightIndex = _maxRangeDays.Select((v, i) => new { v, Index = i }).FirstOrDefault(r => r.v > days)?.Index ?? -1;
				if (newRightIndex == 0)
				{
					newRightIndex = -1;
				}
				return (newLeftIndex, newRightIndex);
			}
			else
			{
				// Index 1 has no left step, because stepping left would land on the special entry
				// 0.
				var newLeftIndex = index <= 1 ? -1 : index - 1;
				var newRightIndex = index >= BarRanges.Length - 1 ? -1 : index + 1;
				return (newLeftIndex, newRightIndex);
			}
			
		}

		public bool IsVolumeSupported
			=> MarketVolume.IsVolumeSupported(Symbol.Symbol, Symbol.Market);

		public bool HasPredictions
			=> Contract.Symbol.Market.HasPredictions;

		public bool NonPriceRegionsAvailable => RegionsCount > 0;
		public bool NonPriceRegionsRAvailable => RegionsRCount > 0;

		/// <summary>
		/// Price and ExtraPrice regions never count. Other regions count when they have no gauge,
		/// or when they have a gauge with at least one active chart item.
		/// </summary>
		private static bool HasRegionGauge(ViewIndicator i)
		{
			var hasValidRange = i.Region != Region.Price && i.Region != Region.ExtraPrice;
			if (hasValidRange)
			{
				if (i.HasGauge())
				{
					hasValidRange = i.IndicatorItems.IsAny(DelegateCache.Instance.IsActiveChartItem);
				}
			}
			return hasValidRange;
		}

		public int RegionsCount => Indicators
			.Where(HasRegionGauge)
			.Select(i => i.Region)
			.Distinct()
			.Count();

		/// <summary>
		/// Unlike RegionsCount, this also drops Volume, needs a gauge, and ignores whether items
		/// are active.
		/// </summary>
		public int RegionsRCount => Indicators
			.Where(i => i.Region != Region.Price && i.Region != Region.ExtraPrice && i.Region!= Region.Volume)
			.Where(i => i.HasGauge())
			.Select(i => i.Region)
			.Distinct()
			.Count();

		public IList<IBar> ViewBars => bars;

		public bool HasViewBars => bars.IsAny();

		public bool HasBarIndicator => ChartModel.GetByIndicatorAbbreviation(Bar).IsAny();

		public bool HasHeikinAshiIndicator => Indicators.IsAny(i => i.PreferredName == "HeikinAshi");

		public ViewIndicator? HeikinAshiIndicator => Indicators.FirstOrDefault(i => i.PreferredName == "HeikinAshi");

		public IEnumerable<IBar> HistoryViewBars => bars.Select(f => f);

		public IEnumerable<IBar> HeikinashiBars => TaldaDex.Code.Heikinashi.TransformIntoHABars(bars);

		public IEnumerable<IBar> FutureViewBars => bars.Select(f => f);

		/// <summary>
		/// PBar and LastBar are the first and last bars that match the current Duration. Both are
		/// null when bars is null or holds no bar of that duration.
		/// </summary>
		public IBar? PBar => bars?.FirstOrDefault(b => b.Duration == Duration);

		public IBar? LastBar => bars?.LastOrDefault(b => b.Duration == Duration);

		/// <summary>
		/// Gives 0 when there is no PBar. Otherwise it is the CompareTo sign of PBar's high against
		/// the last bar's high.
		/// </summary>
		public int PHighDirection
		{
			get
			{
				var pBar = PBar;
				if (pBar == null) return 0;
				var pHigh = pBar!.High;
				return pHigh.CompareTo(LastBar?.High);
			}
		}

		public int PLowDirection
		{
			get
			{
				var pBar = PBar;
				if (pBar == null) return 0;
				var pLow = pBar!.Low;
				return pLow.CompareTo(LastBar?.Low);
			}
		}

		public KeyedCache<CalculatedValues> CalculatedValuesByColumn
		{
			get { return calculatedValuesByColumn; }
			private set { calculatedValuesByColumn = value; }
		}

		public KeyedCache<PriceBarList> CalculatedValuesByIndicator
		{
			get { return calculatedValuesByIndicator; }
			private set { calculatedValuesByIndicator = value; }
		}

		/// <summary>
		/// The template is read once, so every step uses the same instance. The template is applied
		/// and view settings loaded before it is selected by id, and the change message goes out
		/// only at the end.
		/// </summary>
		public void RefreshView()
		{
			ChartModel.UpdateView();

			var template = Template;
			template.ApplyTemplateToView(ChartModelView);
			IndicatorTreeBuilder.LoadTemplateIndicators(template, new Shared.ViewType[1]);

			LoadViewSettings();
			SetTemplateById(template.RefID);

			Utility.Messaging.Messenger.Default.Send(new TemplateChangedMessage(template));
		}

		/// <summary>
		/// The first load stores the data as it is. Later loads keep the existing data with an
		/// updated range and then apply the freshly fetched data.
		/// </summary>
		public async Task LoadDataAsync()
		{
			var chartData = await ReloadChartDataAsync(Duration);

			if (_chartData is { } oldData)
			{
				_chartData = UpdateDataRange(oldData);
				ApplyChartData(chartData);
			}
			else
			{
				_chartData = chartData;
			}
		}

		/// <summary>
		/// Does nothing until LoadDataAsync has stored data once. The bar cache is cleared before
		/// LoadMissingBars runs on the thread pool, so missing bars are rebuilt rather than served
		/// from the cache.
		/// </summary>
		public async Task RefreshAsync()
		{
			if (_chartData == null) return;

			await LoadDataAsync();

			ClearBarCache();
			await Task.Run(LoadMissingBars);

			var data = UpdateDataRange(_chartData);
			ApplyChartData(data);

			ChartModel.UpdateView();
		}

		/// <summary>
		/// Returns false without refreshing while busy. Otherwise it reloads when the mode is "all"
		/// or any licensed, relevant indicator has that name. The refresh set joins refreshable
		/// chart indicators with those matches, and Union drops duplicates.
		/// </summary>
		internal bool ApplyIndicatorSearch(string refreshMode)
		{

			if (IsBusy) return false;

			var caculates = IndicatorCollectionViewModel.Instance.AllIndicators.Indicators
				.Where(i => i.PreferredName == refreshMode)
				.Where(DelegateCache.Instance.IsLicensedAndRelevantTree)
				.ToList();
			var needReload = Equals(refreshMode, "all") || caculates.IsAny();
			if (needReload)
			{
				foreach (var indicator in caculates.OfType<TreeViewIndicator>())
				{
					SyncTreeItems(indicator);
				}
				var indicators = Indicators.Where(i => i.Refreshable)
						.Union(caculates)
						.ToList();
				StartIndicatorRefresh(indicators);
			}
			return needReload;
		}

		public bool IsOHLC
		{
			get => isOhlc;
			set
			{
				// The style update and portfolio marking run only when the value actually changes.
				if (this.SetProperty(ref isOhlc, value, nameof(IsOHLC)))
				{
					ApplyOhlcToLine();
					MarkPortfolioDirty();
				}
			}
		}

		private void ApplyOhlcToLine()
		{
			// Only the first OhlcLine item across all indicators is restyled, and only when its
			// view model object is a Line.
			if (Indicators.SelectMany(i => i.IndicatorItems).FirstOrDefault(item => item.IndicatorType == "OhlcLine")?.ViewModelObject is DataModel.Line line)
			{
				line.Style = StyleExtensions.BuildPriceDisplayStyle(line.Style, isOhlc);
			}
		}

		public bool ShowCrosshair => CrosshairMode != CrosshairMode.None && !crosshairDisabled;

		public bool ShowGridlines => ApplicationContext.Instance.ShowGridlines;

		public ICommand ExtendOrShrinkPageLeftCommand { get; private set; }

		public ICommand ExtendOrShrinkPageRightCommand { get; private set; }

		public ICommand ContractLookForwardCommand { get; private set; }

		public ICommand ExtendLookForwardCommand { get; private set; }

		public ICommand ChangeTemplateCommand { get; private set; }

		public ICommand SaveAsTemplateCommand { get; private set; }

		/// <summary>
		/// A custom line can be added only while in adding mode and with bars present.
		/// </summary>
		internal bool CanAddCustomLine() => AddingCustomLine && HasViewBars;
	}
}
