using System;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using ModelView.Models;
using Settings = ModelView.Properties.Settings;

namespace ModelView.ViewModels
{
	/// <summary>
	/// The settings dialog's values, read from the user's settings when it opens. The crosshair
	/// style is kept as it was, so that Cancel can put back what the dialog changed live.
	/// </summary>
	internal sealed class ApplicationSettingsViewModel : ObservableModelBase
	{
		private readonly string initialCrosshairColors;
		private readonly int initialCrosshairThickness;
		private readonly int initialCrosshairLineType;
		private List<TreeViewIndicator> indicators;
		private string webSearchTemplate;
		private string customViewLocation;
		private bool isCustomFontSize;
		private int customLineThickness;

		public ApplicationSettingsViewModel()
		{
			var settings = Settings.Default;
			initialCrosshairColors = settings.CrosshairThemeColors;
			initialCrosshairThickness = settings.CrosshairThickness;
			initialCrosshairLineType = settings.CrosshairLineType;
			DefaultView = (ViewKind)settings.DefaultViewToOpen;
			HideUnlicensedMarket = ApplicationContext.Instance.HideUnlicensedMarket;
			webSearchTemplate = ApplicationContext.Instance.WebSearchTemplate;
			customViewLocation = ApplicationSettings.Instance.TemplateLocation;
			isCustomFontSize = ApplicationContext.Instance.FontSizeKind != ApplicationContext.Instance.DefaultFontSizeKind;
		}

		public ViewKind DefaultView { get; set; }

		public bool HideUnlicensedMarket { get; set; }

		public string WebSearchTemplate
		{
			get => webSearchTemplate;
			set
			{
				if (SetProperty(ref webSearchTemplate, value))
					OnPropertyChangedEx(nameof(WebSearchTemplateExpanded), nameof(WebSearchExample));
			}
		}

		/// <summary>
		/// The web search template as it is stored: without surrounding blanks.
		/// </summary>
		public string WebSearchTemplateExpanded => WebSearchTemplate?.Trim() ?? string.Empty;

		/// <summary>
		/// The web search for the first market of the catalogue; the template itself without one.
		/// </summary>
		public string WebSearchExample
		{
			get
			{
				var market = MarketManager.Instance.GetAllComplexMarkets().FirstOrDefault();
				return market == null
					? WebSearchTemplateExpanded
					: ApplicationContext.ComposeWebSearchTerm(WebSearchTemplateExpanded, market.ExchangeSymbol, market.MarketName, DataMgr.Instance.Exchange(market.ExchangeId)?.Name, market.CategoryName);
			}
		}

		// The check boxes' settings; OK pushes the boxes into them.
		public bool AdvancedFilter
		{
			get => !ApplicationContext.Instance.LegacyIntellisScanFilters;
			set => ApplicationContext.Instance.LegacyIntellisScanFilters = !value;
		}

		public bool ShowGridlines
		{
			get => ApplicationContext.Instance.ShowGridlines;
			set => ApplicationContext.Instance.ShowGridlines = value;
		}

		/// <summary>
		/// Both crosshair lines or none; the lines chosen by the chart's crosshair command stay while
		/// the box keeps its state.
		/// </summary>
		public bool ShowCrosshair
		{
			get => ApplicationContext.Instance.ShowVerticalCrosshair || ApplicationContext.Instance.ShowHorizontalCrosshair;
			set
			{
				if (value != ShowCrosshair)
					ApplicationContext.Instance.ShowVerticalCrosshair = ApplicationContext.Instance.ShowHorizontalCrosshair = value;
			}
		}

		public bool ShowPriceLabels
		{
			get => ApplicationContext.Instance.ShowPrices;
			set => ApplicationContext.Instance.ShowPrices = value;
		}

		// The option that no other setting holds is kept in the user settings under its name.
		public bool ShowIndicators { get => GetUserSetting(nameof(ShowIndicators)); set => SetUserSetting(nameof(ShowIndicators), value); }

		private static bool GetUserSetting(string name) => UserSettingsManager.Instance.GetValue(name) == true.ToString();

		private static void SetUserSetting(string name, bool value) =>
			UserSettingsManager.Instance[name] = new DataModel.Setting { Name = name, Value = value.ToString(), Updated = DateTime.Now };

		/// <summary>
		/// The market tree's name formats, in the order of the format box: full names, then names
		/// trimmed to MarketNameSize.
		/// </summary>
		public bool[] MarketNameFormats { get; } = { false, true };

		// A change of either reloads the market tree, so only a changed value is set.
		public bool IsMarketNameTrimmed
		{
			get => ApplicationContext.Instance.IsMarketNameTrimmed;
			set
			{
				if (value != IsMarketNameTrimmed)
					ApplicationContext.Instance.IsMarketNameTrimmed = value;
			}
		}

		public int MarketNameSize
		{
			get => ApplicationContext.Instance.MarketNameSize;
			set
			{
				if (value != MarketNameSize)
					ApplicationContext.Instance.MarketNameSize = value;
			}
		}

		public int CrosshairThickness => Settings.Default.CrosshairThickness;

		public int CrosshairLineType => Settings.Default.CrosshairLineType;

		/// <summary>
		/// 0 means the line style's own thickness.
		/// </summary>
		public int CustomLineThickness
		{
			get => customLineThickness;
			set => SetProperty(ref customLineThickness, value);
		}

		public bool IsCustomFontSize
		{
			get => isCustomFontSize;
			set => SetProperty(ref isCustomFontSize, value);
		}

		public string CustomViewLocation
		{
			get => customViewLocation;
			set => SetProperty(ref customViewLocation, value);
		}

		/// <summary>
		/// The catalogue's indicators as the product database defines them, read once.
		/// </summary>
		public IEnumerable<TreeViewIndicator> Indicators =>
			indicators ??= IndicatorManager.Instance.GetIndicators()
				.Select(indicator => (Indicator: indicator, Default: IndicatorManager.Instance.LoadFactoryDefaultIndicator(indicator)))
				.Where(pair => pair.Default != null)
				.Select(pair =>
				{
					pair.Default.CopyId = pair.Indicator.CopyId;
					return new TreeViewIndicator(new ViewIndicator(pair.Default), null);
				})
				.ToList();

		/// <summary>
		/// Saves the web search template, the font size choice and the user settings.
		/// </summary>
		public void SaveUserSettings()
		{
			ApplicationContext.Instance.WebSearchTemplate = WebSearchTemplateExpanded;
			if (!IsCustomFontSize)
				ApplicationContext.Instance.FontSizeKind = ApplicationContext.Instance.DefaultFontSizeKind;
			ApplicationContext.Instance.SaveState();
			UserSettingsManager.Instance.Save();
		}

		public void RestoreCrosshairState() =>
			Themes.ThemeHelper.SaveCrosshairStyle(initialCrosshairColors, initialCrosshairThickness, initialCrosshairLineType);
	}
}
