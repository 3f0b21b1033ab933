/*
 * Holds the editable display settings for one view object: font parts, background color, indicator
 * groups and custom lines, plus the dirty flags that record edits. Each font or color setter
 * stores its value through SetProperty and acts only when that call reports a change. It then
 * rebuilds the cached font descriptor or background text and calls MarkFontDirty, which sets
 * IsFontDirty and IsDirty, raises a change and refreshes every indicator group and its items. The
 * runtime type of the stored source decides the view kind, whether the view is a tree view
 * indicator, and whether a chart tab gets reset. The static AddIndicatorColumns adds visible
 * indicator items to a serializable view as columns, choosing by the view's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using DataModel;
using Utility;
using ModelView.Models;
using ModelView.ViewModels;
using Shared;

namespace MarketView
{
	internal sealed partial class ChartDisplayState : BusyTracker
	{
		/// <summary>
		/// The view object this state edits; GetViewKind, IsTreeViewIndicator and NotifyChartHost
		/// all branch on its runtime type.
		/// </summary>
		readonly object source;
		List<ViewIndicator> cachedIndicators;
		BarRange barRange;
		BarDuration barDuration;
		DateTime pageStart;
		DateTime pageEnd;
		int lookForward;
		int? maxRows;
		string layout;
		GridFilterData gridFilter;
		bool isSynced;
		IndicatorGroup activeIndicator;
		IndicatorGroup aiCoreGroup;
		/// <summary>
		/// Stays null when the background color matches the color ParseColor gives for null input.
		/// </summary>
		string backgroundColorText;
		/// <summary>
		/// Rebuilt from all five font parts whenever any of them changes, so it always reflects the
		/// latest values.
		/// </summary>
		string fontDescriptorText;

		public ChartDisplayState(object targetView)
		{
			source = targetView;

			// Ten fixed size choices, all set before ApplySource runs.
			FontSizes = new[]
			{ 
				ResourceStrings.Lookup(144558),
				ResourceStrings.Lookup(144561),
				ResourceStrings.Lookup(144564),
				ResourceStrings.Lookup(144569),
				ResourceStrings.Lookup(110337),
				ResourceStrings.Lookup(144574),
				ResourceStrings.Lookup(144579),
				ResourceStrings.Lookup(144584),
				ResourceStrings.Lookup(144589),
				ResourceStrings.Lookup(144594)
			};
			
			ApplySource(source, false);
		}

		#region Font Color Setting

		Color? fontColor;

		public Color? FontColor
		{
			get => fontColor;
			set
			{
				if (SetProperty(ref fontColor,
					value,
					ResourceStrings.Lookup(144130)))
				{
					// A null FontColor contributes an empty string as the color part of the
					// descriptor.
					fontDescriptorText = FontDescriptor.ConcatParts(FontFamily, FontSize,
						FontWeight, FontStyle, (FontColor ?? (Color?) null)?.ToString() ?? "");
					MarkFontDirty();
				}
			}
		}

		#endregion Font Color Setting

		#region Background Color Setting

		Color? bgColorValue;

		public Color? BackgroundColor
		{
			get => bgColorValue;
			set
			{
				if (SetProperty(ref bgColorValue,
					value, ResourceStrings.Lookup(108986)))
				{
					MarkFontDirty();

					// A color equal to the one ParseColor yields for null is stored as null text,
					// so the default is not written out as an explicit color.
					backgroundColorText = (BackgroundColor ?? (Color?) null)?.ToString() ?? null;
					if (backgroundColorText == ParseColor(null)?.ToString())
						backgroundColorText = null;
				}
			}
		}

		#endregion Background Color Setting

		#region Indicator Settings

		/// <summary>
		/// Replaced with a new list on removal rather than changed in place, so a sequence read
		/// earlier from Indicators keeps its old contents.
		/// </summary>
		List<IndicatorGroup> groups = new List<IndicatorGroup>();

		public IEnumerable<IndicatorGroup> Indicators => groups;

		public void RemoveIndicator(IndicatorGroup indicator)
		{
			// Unsubscribes before dropping the group so the removed model no longer reaches
			// OnModelPropertyChanged.
			indicator.Indicator.PropertyChanged -= OnModelPropertyChanged;
			// Except is set-based, so any duplicate entries left in the list are collapsed as
			// well.
			groups = groups.Except(new[] {indicator}).ToList();
			OnPropertyChanged(ResourceStrings.Lookup(95419));
		}

		#endregion Indicator Settings

		#region Line Settings

		List<CustomLineWrapper> lineGroups = new List<CustomLineWrapper>();

		public IEnumerable<CustomLineWrapper> CustomLines => lineGroups;

		public void RemoveCustomLine(CustomLineWrapper line)
		{
			// Same pattern as RemoveIndicator: detach the handler, then build a new list without
			// the line.
			line.Line.PropertyChanged -= OnModelPropertyChanged;
			lineGroups = lineGroups.Except(new[] {line}).ToList();
			OnPropertyChanged(ResourceStrings.Lookup(144149));
		}

		#endregion CustomLine Settings

		#region IsDirty {Get;private set;} Property

		bool dirtyFlag;

		public bool IsDirty { get => dirtyFlag; private set => dirtyFlag = value; }

		bool fontDirtyFlag;

		public bool IsFontDirty { get => fontDirtyFlag; private set => fontDirtyFlag = value; }

		bool indicatorsDirtyFlag;

		public bool IsIndicatorsDirty { get => indicatorsDirtyFlag; private set => indicatorsDirtyFlag = value; }

		/// <summary>
		/// Sets the indicator flag and also the general IsDirty flag through MarkDirtyAndNotify; no
		/// code in this class clears either flag.
		/// </summary>
		public void MarkIndicatorsDirty()
		{
			IsIndicatorsDirty = true;
			MarkDirtyAndNotify();
		}

		void MarkFontDirty()
		{
			IsFontDirty = true;
			MarkDirtyAndNotify();
		}

		void MarkDirtyAndNotify()
		{
			IsDirty = true;
			OnPropertyChanged(ResourceStrings.Lookup(103981));
			// Each group is notified first, then each of its items, so bound fields refresh at
			// both levels.
			foreach (var child in groups)
			{
				// Notify UI to update fields.
				child.Notify(ResourceStrings.Lookup(131787));

				foreach (var item in child.Items)
					item.Notify(ResourceStrings.Lookup(131787));
			}
		}

		#endregion IsDirty {Get;set;} Property

		#region IsChart {Get;set;} Property

		bool chartFlag;

		public bool IsChart { get => chartFlag; private set => chartFlag = value; }

		#endregion IsChart {Get;set;} Property

		#region IsGrid {Get;set;} Property

		bool gridFlag;

		public bool IsGrid { get => gridFlag; private set => gridFlag = value; }

		#endregion IsGrid {Get;set;} Property

		#region IsIntelliscan {Get;set;} Property

		bool intelliscanFlag;

		public bool IsIntelliscan { get => intelliscanFlag; private set => intelliscanFlag = value; }

		#endregion IsIntelliscan {Get;set;} Property

		#region FontFamily Setting

		string fontFamilyName;

		public string FontFamily
		{
			get => fontFamilyName;
			set
			{
				if (SetProperty(ref fontFamilyName, value, ResourceStrings.Lookup(144172)))
				{
					fontDescriptorText = FontDescriptor.ConcatParts(FontFamily, FontSize,
						FontWeight, FontStyle, (FontColor ?? (Color?) null)?.ToString() ?? "");
					MarkFontDirty();
				}
			}
		}

		#endregion FontFamily Setting

		#region FontFamilies {Get;set;} Property

		string[] fontFamilyChoices;

		public string[] FontFamilies { get => fontFamilyChoices; private set => fontFamilyChoices = value; }

		#endregion FontFamilies {Get;set;} Property

		#region FontSize Setting

		string fontSize;

		public string FontSize
		{
			get => fontSize;
			set
			{
				if (SetProperty(ref fontSize, value, ResourceStrings.Lookup(144193)))
				{
					fontDescriptorText = FontDescriptor.ConcatParts(FontFamily, FontSize,
						FontWeight, FontStyle, (FontColor ?? (Color?) null)?.ToString() ?? "");
					MarkFontDirty();
				}
			}
		}

		#endregion FontSize Setting

		#region FontSizes {Get;set;} Property

		string[] fontSizeChoices;

		public string[] FontSizes { get => fontSizeChoices; private set => fontSizeChoices = value; }

		#endregion FontSizes {Get;set;} Property

		#region IsFontBold Setting

		bool fontBoldValue;

		public bool IsFontBold
		{
			get => fontBoldValue;
			set
			{
				// The descriptor is rebuilt only after the field is stored, so FontWeight, which
				// is computed from this flag, already returns the new weight.
				if (SetPropertyWithDependents(ref fontBoldValue, value, new[]
					{
						ResourceStrings.Lookup(144210),
						ResourceStrings.Lookup(144231)
					}))
				{
					fontDescriptorText = FontDescriptor.ConcatParts(FontFamily, FontSize,
						FontWeight, FontStyle, (FontColor ?? (Color?) null)?.ToString() ?? "");
					MarkFontDirty();
				}
			}
		}

		#endregion IsFontBold Setting

		#region FontWeight {Get;set;} Property

		/// <summary>
		/// Computed on every read with no backing field; for example, IsFontBold false gives the
		/// same lookup that FontStyle uses for non-italic.
		/// </summary>
		public string FontWeight => IsFontBold ? ResourceStrings.Lookup(144252) : ResourceStrings.Lookup(110342);

		#endregion FontWeight {Get;set;} Property

		#region IsFontItalic Setting

		bool fontItalicValue;

		public bool IsFontItalic
		{
			get => fontItalicValue;
			set
			{
				// Same ordering as IsFontBold: FontStyle reads the stored flag when the descriptor
				// is rebuilt.
				if (SetPropertyWithDependents(ref fontItalicValue, value, new[]
					{
						ResourceStrings.Lookup(144261),
						ResourceStrings.Lookup(144286)
					}))
				{
					fontDescriptorText = FontDescriptor.ConcatParts(FontFamily, FontSize,
						FontWeight, FontStyle, (FontColor ?? (Color?) null)?.ToString() ?? "");
					MarkFontDirty();
				}
			}
		}

		#endregion IsFontItalic Setting

		internal bool IsTreeViewIndicator()
		{
			return source is TreeViewIndicator;
		}

		#region FontStyle {Get;set;} Property

		public string FontStyle => IsFontItalic ? ResourceStrings.Lookup(144305) : ResourceStrings.Lookup(110342);

		#endregion FontStyle {Get;set;} Property

		#region Public API

		void NotifyChartHost()
		{
			// A source that is not an IChartTab is left untouched.
			var tab = source as IChartTab;
			if (tab != null)
				tab.Reset();
		}

		/// <summary>
		/// Nothing is sent when there is no standard template.
		/// </summary>
		void SendTemplateIfApplicable(TreeViewIndicator ind)
		{
			// If we've actually changed something...
			var template = BusinessServer.TemplateManager.Instance.StandardTemplate;
			// A change message is sent only when the template holds the changed indicator.
			if(template != null && template.GetTemplateViews().Any(v => v.GetIndicators().Any(i => i.Abbreviation == ind.Indicator.Abbreviation)))
			{
				Utility.Messaging.Messenger.Default.Send(new TemplateChangedMessage(template));
			}
		}

		internal string GetViewKind()
		{
			// Checks run in order and the first matching type wins; any other source gets the
			// final fallback string.
			if (source is ChartViewModel2)
				return ResourceStrings.Lookup(144318);
			if (source is IntelliScanViewModel)
				return ResourceStrings.Lookup(109346);
			if (source is GridViewModel)
				return ResourceStrings.Lookup(109319);

			return ResourceStrings.Lookup(143375);
		}

		internal static void AddIndicatorColumns(DataModel.ISerializableView view, List<ViewIndicator> indicators)
		{
			// Views of any other type receive no columns.
			if (view is DataModel.Chart c)
				ApplyChartIndicators(c, indicators);
			else if(view is DataModel.IntelliScanGrid i)
				ApplyGridIndicators(i, indicators);
			else if(view is DataModel.HistoryGrid h)
				AddIndicatorColumns(h, indicators);
		}

		static void AddIndicatorColumns(DataModel.HistoryGrid view, List<ViewIndicator> indicators)
		{
			foreach (var indicator in indicators)
			{
				// An item needs both IsVisible and IsShow set and a non-null column; for example,
				// a visible item with IsShow false adds nothing.
				var relevantItems = indicator.IndicatorItems
					.Where(_ => _.IsVisible && _.IsShow)
					.Select(_ => new { Column = _.Column, ItemKey = _.ItemKey })
					.Where(_ => _.Column != null)
					.ToList();

				foreach (var item in relevantItems)
				{
					// Each added column carries the ItemKey of the indicator item it came from.
					var dataModelColumn = new DataModel.Column(item.Column);
					dataModelColumn.ItemKey = item.ItemKey;

					view.AddColumn(dataModelColumn);
				}
			}
		}

		#endregion Public API
	}
}
