/*
 * Holds part of a chart view model for one market: static setup of abbreviation keys and daily
 * range spans, per-instance state for bars, caches, paging, indicators and candlestick patterns,
 * and the constructor wiring. The constructor builds one axis range set per region and creates the
 * view commands. It then loads bar ranges and tooltips, runs Initialize with the supplied context,
 * and looks up the indicator items and earnings display factor. Color state flows from an
 * application brush resource and ColorSettings2 into lineColor, and RefreshChartData repeats that
 * sequence. Loading faults go to OnDataError, chart messages arrive through the default messenger,
 * and ResetCalculatedValues drops cached calculations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DataModel;
using Shared;
using TaldaDex.Code;
using ModelView;
using ModelView.Commands;
using ModelView.Controls;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using ModelView.Services.Candlestick;

namespace MarketView
{
	internal sealed partial class ChartViewModel2 : BusyTracker,
		IChartTab,
		IBarPageSelection,
		IDisposable,
		ModelView.ViewModels.ISetDurationRangeAsync,
		ICanStale,
		ILabelSource
	{
		private static readonly string PHigh;
		private static readonly string lowKey;
		private static readonly string Bar;
		/// <summary>
		/// The initializer reads the static PHigh and lowKey, which the static constructor assigns
		/// before any instance exists, so the keys are never null. The two keys differ, so Add does
		/// not throw on a duplicate.
		/// </summary>
		private readonly Dictionary<string, string> abbreviationLookup = new Dictionary<string, string>
		{
			{ PHigh, ResourceStrings.Lookup(167015) },
			{ lowKey, ResourceStrings.Lookup(167038) }
		};
		/// <summary>
		/// Holds one span in days per valid daily bar range, in the order GetValidBarRanges returns
		/// them.
		/// </summary>
		private static readonly int[] _maxRangeDays;
		private readonly Dictionary<Region, AxisRangeSet> regionCache = new Dictionary<Region, AxisRangeSet>();
		private List<IBar> bars = new List<IBar>();
		/// <summary>
		/// A value of -1 marks that no history bar index has been recorded yet.
		/// </summary>
		private int lastHistoryBarIndex = -1;
		private readonly Dictionary<BarDuration, BarsData> barsByDuration = new Dictionary<BarDuration, BarsData>();
		private readonly KeyedCache<CalculatedValues> columnValues = new KeyedCache<CalculatedValues>();
		private readonly KeyedCache<PriceBarList> indicatorValues = new KeyedCache<PriceBarList>();
		private Market market;
		private Exchange exchange;
		private DateTime? chartStart;
		private DateTime? chartEnd;
		private bool hasCustomDateFrom;
		private bool isOhlc;
		private CustomLineKind? addingLineKind;
		private bool canResetAdding;
		private Color lineColor;
		private string barRangeText;
		private bool isCustomDatesPopupOpen;
		private readonly ColorSettings2 ColorSettings;
		private readonly CustomLineService2 CustomLineService;
		private int lastBarIndex;
		private bool crosshairDisabled;
		private string loadingError;
		private bool canRetry;
		private bool isLookForwardEnabled;
		private string retryText;
		private string retryTooltip;
		private bool isDataSubscriptionError;
		private bool annotationsEditingFlag;
		private TiledTabViewModel parentTileVM;
		private bool isSentimentLoaded;
		private int patternCount;
		private bool isDurationChanging;
		private DateTime primaryDurationNewest;
		/// <summary>
		/// Lock object kept separate from the list it guards, because the bars field can be
		/// replaced by assignment.
		/// </summary>
		private readonly object barsLock = new object();
		/// <summary>
		/// A value of -1 means no indicator is selected.
		/// </summary>
		private int selectedIndicatorIndex = -1;
		private bool isPageLoaded;
		private string cachedTextDuration;
		private readonly string[] chartTitles = new string[] { ResourceStrings.Lookup(167059) };
		private BarDuration duration;
		private bool isDurationChanged;
		private string axisColorText;
		private string dataRetrievalErrorText;
		private string templateName;
		private CandlestickMarketStatistics candlestickStatistics;
		private PatternRecognizer patternRecognizer;
		private CandlestickPatternsDictionary candlestickPatterns;
		private Dictionary<CandlestickPatternType, int> patternCounts = new Dictionary<CandlestickPatternType, int>();
		/// <summary>
		/// An initial count of 1 lets only one holder through at a time, so loads that wait on it
		/// run one after another.
		/// </summary>
		private readonly SemaphoreSlim loadSemaphore = new SemaphoreSlim(1);
		private readonly ResilientInvoker LoadingStateNotifier = new ResilientInvoker();
		private IndicatorItem ivRankItem;
		private IndicatorItem ivPercentileItem;
		private readonly string id = Guid.NewGuid().ToString();
		private List<NotificationInfo> earningPoints = new List<NotificationInfo>();
		private ChartViewModel chartModel;
		private ViewContract viewContract;
		private Template template;
		private List<MenuIndicator> menuIndicators;
		private string[] barRanges;
		private bool needUpdates;
		private readonly string[] patternNames = new string[] { ResourceStrings.Lookup(110287), ResourceStrings.Lookup(110298), ResourceStrings.Lookup(110311) };
		private BarRange barRange;
		private const double TTM_REGION_MINIMUM_HEIGHT = 125.0;
		private double regionHeight;
		private string chartBackgroundColorOverride;
		private int lookForward;
		private bool isCustomDateToNow;
		/// <summary>
		/// The defaults span the whole DateTime range until a page is set.
		/// </summary>
		private DateTime pageStart = DateTime.MinValue;
		private DateTime pageEnd = DateTime.MaxValue;
		private DateTime firstPageEnd;
		private DateTime lastPageEnd;
		private DateTime dataBegin;
		private DateTime dataEnd;
		private string scrollBarText;
		private string zoomInTooltip;
		private string zoomOutTooltip;
		private KeyedCache<CalculatedValues> calculatedValuesByColumn;
		private KeyedCache<PriceBarList> calculatedValuesByIndicator;
		private IEnumerable<EarningsRecord> earningItems = new List<EarningsRecord>();
		private MarketOptionDataItem optionData;
		private EventHandler UpdateUIAfterPageChangedHandler;
		private EventHandler<IndicatorRequest> indicatorsChangedHandler;
		private EventHandler<IndicatorRequest> durationChanged;
		private EventHandler<CustomLine2> customLineDeletedHandler;
		private EventHandler<EventArgs> loadCompleted;
		private EventHandler<EventArgs> requestClearAnnotationsHandler;
		private EventHandler<EventArgs> requestChartRefreshHandler;
		private EventHandler<bool> loadingChanged;
		private EventHandler RangeChanged;
		private IEnumerable<DateTime> allDates;
		private float[][] cachedValues;
		/// <summary>
		/// Static, so a single dictionary is shared by every instance; it starts empty.
		/// </summary>
		private static readonly Dictionary<string, int> _tripliCrossItemsByPeriods;
		private readonly string[] indicatorNames = new string[] { ResourceStrings.Lookup(110110), ResourceStrings.Lookup(110131), ResourceStrings.Lookup(132225), ResourceStrings.Lookup(134279) };
		private bool barIndicatorHidden;
		private AnnotationKind annotationKind;
		private static List<EarningsRecord> EmptyEarnings;
		private DateTime? earningsDate;
		private double? earningsValue;
		private (long, DateTime)[] timestampedVolumes;
		private bool isHighlighted;
		private float priceScale;
		private float priceStep;
		private float priceOffset;
		private bool isIvCalculated;
		private ObservableCollection<CandlestickPatternItem> allCandlestickPatterns;
		private CandlestickPatternItem[] patternItems;
		private CandlestickPatternType selectedPatternType;
		private ICommand hidePatternHelpComand;
		private bool isAllPatternsSelected;
		private ICommand selectAllCandlestickPatternsCommand;
		private ICommand deselectAllCandlestickPatternsCommand;
		/// <summary>
		/// Static, so the value is shared across all chart instances rather than held per chart.
		/// </summary>
		private static CandlestickMarketStatistics lastCandlestickStatistics;
		private SentimentGaugeViewModel sentimentViewModel;
		private readonly BrushHolder brushHolder = new BrushHolder();
		private bool isLinkedView;
		private readonly DisplayFactor displayFactor;
		private readonly bool hasEarningsIndicator;
		private bool isVisible;
		private bool isLoading;
		public EventHandler<RiskManagement> RiskChanged;
		public EventHandler ChartRefreshed;
		private List<IBar> loadedBars;

		#region Constructor

		/// <summary>
		/// The predicted-high and predicted-low abbreviations, the bar indicator's abbreviation, and
		/// for each daily bar range (in BarRanges order) the days its span covers; Custom has none.
		/// </summary>
		static ChartViewModel2()
		{
			PHigh = "PHigh";
			lowKey = "PLow";
			Bar = ResourceStrings.Lookup(106650);
			// Each span is the range end time minus today, with the fraction dropped by the int
			// cast. For example, an end 30.5 days after today gives 30. Custom gets 0 because it
			// has no fixed end.
			_maxRangeDays = BarHelper.GetValidBarRanges(BarDuration.Day)
				.Select(r => r == Shared.BarRange.Custom ? 0 : (int)(BarHelper.GetRangeEndTime(BarDuration.Day, r, DateTime.Today) - DateTime.Today).TotalDays)
				.ToArray();
			_tripliCrossItemsByPeriods = new Dictionary<string, int>();
		}

		public ChartViewModel2(ViewContext viewContext)
		{
			// Regions
			foreach (Region regionIndex in Enum.GetValues(typeof(Region)).OfType<Region>())
			{
				regionCache.Add(regionIndex, new AxisRangeSet(regionIndex));
			}

			// Views
			ExtendOrShrinkPageLeftCommand = new DelegateCommand(SetPrimaryMode, IsPrimaryModeSet, false, true);
			ExtendOrShrinkPageRightCommand = new DelegateCommand(SetSecondaryMode, IsSecondaryModeSet, false, true);
			ContractLookForwardCommand = new DelegateCommand(SetDefaultMode, IsDefaultModeSet, false, true);
			ExtendLookForwardCommand = new DelegateCommand(PerformExtendLookForward, CanExecuteExtendLookForward, false, true);
			ChangeTemplateCommand = new DelegateCommand(PerformTemplateChange, CanExecuteChangeTemplate, false, true);

			// CustomLineService is created before LoadBarRanges and Initialize, so it already
			// exists when those calls run.
			CustomLineService = new CustomLineService2(this);
			LoadBarRanges();
			UpdateTooltips();
			Initialize(viewContext);

			// The item is set only when the indicator is licensed. If the indicator is missing,
			// unlicensed, or has no item matching the predicate, the property stays null.
			Indicator ivRankIndicator = BusinessServer.IndicatorManager.Instance.GetIndicator(ResourceStrings.Lookup(122458), null);
			IvRankIndicatorItem = ViewIndicator.IsIndicatorLicensed(ivRankIndicator)
				? ivRankIndicator?.GetIndicatorItems().FirstOrDefault(DelegateCache.Instance.IsItemOfKind)
				: null;

			Indicator ivPercentileIndicator = BusinessServer.IndicatorManager.Instance.GetIndicator(ResourceStrings.Lookup(122471), null);
			IvPercentileIndicatorItem = ViewIndicator.IsIndicatorLicensed(ivPercentileIndicator)
				? ivPercentileIndicator?.GetIndicatorItems().FirstOrDefault(DelegateCache.Instance.HasItemKind)
				: null;

			Indicator earningsIndicator = BusinessServer.IndicatorManager.Instance.GetIndicator(ResourceStrings.Lookup(122482), null);
			// The format comes from the earnings indicator's first item. When the indicator or its
			// item is missing, the nullable is null and displayFactor gets the type's default
			// value.
			DisplayFactor? earningsFactor = earningsIndicator?.GetIndicatorItems().FirstOrDefault()?.Format;
			displayFactor = earningsFactor.GetValueOrDefault();
			// Requires both that the earnings indicator exists and that it is licensed.
			hasEarningsIndicator = earningsIndicator != null && ViewIndicator.IsIndicatorLicensed(earningsIndicator);

			// The axis color is read before ColorSettings2 is built, and lineColor is copied from
			// the settings once they exist.
			UpdateAxisColor();
			ColorSettings = new ColorSettings2(ChartModelView);
			lineColor = ColorSettings.LineColor;
			SelectedEarningPointDate = ChartModelView.SelectedEarningDate;

			// Failures raised through the loading notifier are routed to OnDataError.
			LoadingStateNotifier.OnFaulted += OnDataError;

			// Registers this instance with the shared messenger so ChartMessage instances reach
			// OnChartMessage.
			Utility.Messaging.Messenger.Default.Register<ChartMessage>(this, OnChartMessage);
			AISentimentVM = new SentimentGaugeViewModel();
			AISentimentVM.SubIndicatorChanged += AISentimentVM_SelectionChanged;
		}

		#endregion Constructor

		internal IndicatorItem IvRankIndicatorItem
		{
			get
			{
				return ivRankItem;
			}
			private set
			{
				ivRankItem = value;
			}
		}

		internal IndicatorItem IvPercentileIndicatorItem
		{
			get
			{
				return ivPercentileItem;
			}
			private set
			{
				ivPercentileItem = value;
			}
		}

		/// <summary>
		/// Clears the two owned caches unconditionally. The property-backed caches are cleared only
		/// when they are non-null.
		/// </summary>
		internal void ResetCalculatedValues()
		{
			columnValues.Clear();
			indicatorValues.Clear();
			this.CalculatedValuesByColumn?.Clear();
			this.CalculatedValuesByIndicator?.Clear();
		}

		internal void RaiseStateChanged()
		{
			// Raises the clear-annotations handler only when something is subscribed, and does
			// nothing otherwise.
			requestClearAnnotationsHandler?.Invoke(this, EventArgs.Empty);
		}

		internal void RefreshChartData()
		{
			// Order matters here: the axis color and settings are refreshed first, so lineColor is
			// re-read from the updated settings before bindings are notified.
			UpdateAxisColor();
			ColorSettings.Refresh();
			lineColor = ColorSettings.LineColor;
			// Raises property-change notifications for four property names in a single call.
			OnPropertyChangedEx(ResourceStrings.Lookup(162315), ResourceStrings.Lookup(162346), ResourceStrings.Lookup(162387), ResourceStrings.Lookup(162444));
		}

		private void UpdateAxisColor()
		{
			// FindResource throws if the key is missing, and the cast throws if the resource is
			// not a SolidColorBrush. The color is stored in its string form, #AARRGGBB.
			axisColorText = ((SolidColorBrush)Application.Current.FindResource(ResourceStrings.Lookup(162493))).Color.ToString();
		}

		/// <summary>
		/// Created once per instance from a new GUID, so the value stays the same for the
		/// instance's lifetime.
		/// </summary>
		public string Id
		{
			get
			{
				return id;
			}
		}
	}
}
