/*
 * ApplySource copies editable settings from a chart, scan grid, history grid, single indicator or
 * template into this state's fields. It rebuilds the indicator groups through BuildGroups and
 * reads the bar range, page bounds, look-forward, layout and fonts. A template is read through the
 * kind of view held in this.source. The font helpers parse descriptor and colour text into fields
 * and then raise change notifications. BuildGridFilter and ParseFilterItem turn stored filter
 * items, form-filter text and condition XML into filter objects.
 */
using DataModel;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using ModelView.Models;
using System.Windows.Media;
using System.Xml.Linq;
using ModelView.ViewModels;
using Utility.Helpers;

namespace MarketView
{
	sealed partial class ChartDisplayState : BusyTracker
	{
		/// <summary>
		/// Loads settings from settingsSource, which may be a chart, scan grid, history grid, single indicator
		/// or template; any other type returns without touching IsDirty or raising change
		/// notifications. resetPropChangeHandler is passed through to every BuildGroups call.
		/// </summary>
		private void ApplySource(object settingsSource, bool resetPropChangeHandler)
		{
			// Handlers on the current groups are detached before any branch runs, so this also
			// happens for an unrecognised source that later returns early.
			DetachGroupHandlers();
			// Each as-cast yields null on a type mismatch, and the branches are tested in this
			// order, so the first non-null cast decides which settings are read.
			ChartViewModel2 chartViewModel = settingsSource as ChartViewModel2;
			IntelliScanViewModel intelliScanViewModel = settingsSource as IntelliScanViewModel;
			GridViewModel gridViewModel = settingsSource as GridViewModel;
			TreeViewIndicator treeViewIndicator = settingsSource as TreeViewIndicator;
			DataModel.Template template = settingsSource as DataModel.Template;
			if (chartViewModel != null)
			{
				this.BuildGroups<ViewIndicator>(chartViewModel.Indicators, DelegateCache.Instance.CloneIndicator, new Func<ViewIndicatorItem, bool>(HasChartSeries), resetPropChangeHandler);
				// Custom lines are detached and reloaded only in the chart branch; the other
				// source kinds leave the line handlers as they are.
				this.DetachLineHandlers();
				this.LoadCustomLines(chartViewModel);
				IsChart = true;
				barRange = chartViewModel.Range;
				barDuration = chartViewModel.Duration;
				pageStart = chartViewModel.PageStart;
				pageEnd = chartViewModel.PageEnd;
				lookForward = chartViewModel.LookForward;
				// maxRows comes from the model view's LookForwardPeriods, while lookForward comes
				// from the view model's own LookForward.
				maxRows = chartViewModel.ChartModelView.LookForwardPeriods;
				layout = chartViewModel.Layout;
				this.ApplyViewFont(chartViewModel.ChartModelView);
			}
			else if (intelliScanViewModel != null)
			{
				this.EnsureFontFamilies();
				// The cache is filled only while it is null, so later loads keep the list taken
				// from the first scan or grid source.
				if (cachedIndicators == null)
				{
					// The named-indicator predicate picks indicators for the cache, and the
					// unnamed predicate on the next line picks those that become editable groups.
					cachedIndicators = intelliScanViewModel.Indicators.Where(new Func<ViewIndicator, bool>(MatchesNamedIndicator)).ToList<ViewIndicator>();
				}
				this.BuildGroups<ViewIndicator>(intelliScanViewModel.Indicators.Where(new Func<ViewIndicator, bool>(MatchesUnnamedIndicator)), DelegateCache.Instance.CloneIndicatorForGrid, new Func<ViewIndicatorItem, bool>(IsIntelliscanItem), resetPropChangeHandler);
				// The form filter is serialized here and deserialized again inside
				// BuildGridFilter, so both scan and template sources pass filter text.
				gridFilter = this.BuildGridFilter(intelliScanViewModel.RecordFilter.GridFilters, FormFilter.Serialize(intelliScanViewModel.FormFilter, false), intelliScanViewModel.UseFormFilter);
				isSynced = intelliScanViewModel.ShowFilter;
				IsGrid = true;
				IsIntelliscan = true;
				this.ApplyViewFont(intelliScanViewModel.Model.View as DataModel.View);
				this.ApplyGridFont(intelliScanViewModel.Model.View as IGridView);
			}
			else if (gridViewModel != null)
			{
				this.EnsureFontFamilies();
				if (cachedIndicators == null)
				{
					cachedIndicators = gridViewModel.Indicators.Where(new Func<ViewIndicator, bool>(HasNamedIndicator)).ToList<ViewIndicator>();
				}
				this.BuildGroups<ViewIndicator>(gridViewModel.Indicators.Where(new Func<ViewIndicator, bool>(HasUnnamedIndicator)), DelegateCache.Instance.CloneIndicatorForIntelliScan, new Func<ViewIndicatorItem, bool>(IsHistoryItem), resetPropChangeHandler);
				IsGrid = true;
				barRange = gridViewModel.DurationRange.Range;
				barDuration = gridViewModel.DurationRange.Duration;
				pageStart = gridViewModel.RangeStart;
				pageEnd = gridViewModel.RangeEnd;
				lookForward = gridViewModel.LookForwardPeriods;
				// maxRows becomes null when the grid's view is not a TimeSeriesView.
				this.maxRows = ((gridViewModel.Model.View as TimeSeriesView != null) ? (gridViewModel.Model.View as TimeSeriesView).LookForwardPeriods : (int?)null);
				this.ApplyViewFont(gridViewModel.Model.View as DataModel.View);
				this.ApplyGridFont(gridViewModel.Model.View as IGridView);
			}
			else if (treeViewIndicator != null)
			{
				// The single indicator is wrapped in a one-element array so it goes through the
				// same group building, and all three view flags are set.
				this.BuildGroups<TreeViewIndicator>(new TreeViewIndicator[]
				{
					treeViewIndicator
				}, DelegateCache.Instance.CloneTreeIndicator, new Func<ViewIndicatorItem, bool>(IsVisibleItem), resetPropChangeHandler);
				IsChart = true;
				IsGrid = true;
				IsIntelliscan = true;
			}
			else if (template != null)
			{
				// A template is read according to the kind of view this.source holds, so the same
				// template yields chart, scan or grid settings depending on the current source. If
				// the source matches none of these, templateIndicators stays null and no groups are built.
				List<ViewIndicator> templateIndicators = null;
				ChartViewModel2 sourceChart = this.source as ChartViewModel2;
				if (sourceChart != null)
				{
					// The cast throws if the template returns a view that is not a Chart; the same
					// holds for the casts to IntelliScanGrid and HistoryGrid below.
					DataModel.Chart chart = (DataModel.Chart)template.GetTemplateViewFor(ViewType.Chart);
					templateIndicators = chart.GetIndicators().Select((DataModel.Indicator indicator) => new ViewIndicator(indicator)).ToList<ViewIndicator>();
					this.AssignLines(templateIndicators, chart, template.IsSystemTemplate);
					barRange = chart.Range;
					barDuration = chart.Duration;
					// Custom-range bars read their page bounds through different accessors than
					// the other ranges, for both start and end.
					if (barRange == BarRange.Custom)
					{
						pageStart = chart.CustomDateFrom;
					}
					else
					{
						pageStart = chart.DataBegin;
					}
					if (barRange == BarRange.Custom)
					{
						pageEnd = chart.CustomDateTo;
					}
					else
					{
						pageEnd = chart.DataEnd;
					}
					// A missing look-forward becomes 1 here, whereas the history grid branch uses
					// GetValueOrDefault and gets 0.
					this.lookForward = chart.LookForwardPeriods ?? 1;
					this.layout = chart.Layout;
					this.ApplyViewFont(chart);
				}
				else
				{
					IntelliScanViewModel sourceScan = this.source as IntelliScanViewModel;
					if (sourceScan != null)
					{
						IntelliScanGrid scanGrid = (IntelliScanGrid)template.GetTemplateViewFor(ViewType.IntelliScanGrid);
						// An indicator whose abbreviation is in the source scan's HiddenIndicators
						// gets Available set to false.
						templateIndicators = scanGrid.GetIndicators().Select((DataModel.Indicator indicator) => new ViewIndicator(indicator)
						{
							Available = !sourceScan.HiddenIndicators.Contains(indicator.Abbreviation)
						}).ToList<ViewIndicator>();
						this.ApplyIntelliScanColumns(templateIndicators, scanGrid);
						List<GridFilterItem> gridFilterItems = scanGrid.GetColumns().Select(DelegateCache.Instance.CreateGridFilter).WhereAssigned<GridFilterItem>().ToList<GridFilterItem>();
						// The form filter is enabled exactly when the template's filter text is
						// neither empty nor white space.
						gridFilter = this.BuildGridFilter(gridFilterItems, scanGrid.FormFilter, !string.IsNullOrWhiteSpace(scanGrid.FormFilter));
						isSynced = scanGrid.ShowFilter;
						this.ApplyViewFont(scanGrid);
						this.ApplyGridFont(scanGrid);
					}
					else
					{
						GridViewModel sourceGrid = this.source as GridViewModel;
						if (sourceGrid != null)
						{
							HistoryGrid historyGrid = (HistoryGrid)template.GetTemplateViewFor(ViewType.HistoryGrid);
							templateIndicators = historyGrid.GetIndicators().Select((DataModel.Indicator indicator) => new ViewIndicator(indicator)
							{
								Available = !sourceGrid.HiddenIndicators.Contains(indicator.Abbreviation)
							}).ToList<ViewIndicator>();
							this.ApplyHistoryColumns(templateIndicators, historyGrid);
							barRange = historyGrid.Range;
							barDuration = historyGrid.Duration;
							// History grids follow the same custom-range rule as charts for both
							// page bounds.
							if (barRange == BarRange.Custom)
							{
								pageStart = historyGrid.CustomDateFrom;
							}
							else
							{
								pageStart = historyGrid.DataBegin;
							}
							if (barRange == BarRange.Custom)
							{
								pageEnd = historyGrid.CustomDateTo;
							}
							else
							{
								pageEnd = historyGrid.DataEnd;
							}
							this.lookForward = historyGrid.LookForwardPeriods.GetValueOrDefault();
							this.ApplyViewFont(historyGrid);
							this.ApplyGridFont(historyGrid);
						}
						else
						{
							// For an indicator source the template's contents are not read; the
							// source's own indicator becomes the only entry.
							TreeViewIndicator sourceIndicator = this.source as TreeViewIndicator;
							if (sourceIndicator != null)
							{
								List<ViewIndicator> sourceIndicators = new List<ViewIndicator>();
								sourceIndicators.Add(new ViewIndicator(sourceIndicator.Indicator));
								templateIndicators = sourceIndicators;
							}
						}
					}
				}
				if (templateIndicators != null)
				{
					// Only unnamed indicators become groups, matching the filtering done for live
					// scan and grid sources.
					IEnumerable<ViewIndicator> indicators = templateIndicators.Where(new Func<ViewIndicator, bool>(HasUnnamedIndicatorNonNull));
					this.BuildGroups<ViewIndicator>(indicators, DelegateCache.Instance.CloneIndicatorForForm, new Func<ViewIndicatorItem, bool>(IsItemVisibleForViewModel), resetPropChangeHandler);
				}
			}
			else
			{
				// Returning here skips the IsDirty reset and the notifications.
				return;
			}
			// This also runs for a template whose source matched no kind, even though no groups
			// were rebuilt in that case.
			IsDirty = false;
			OnPropertyChangedEx(new string[]
			{
				"Indicators",
				"GridFilter",
				"IsDirty"
			});
		}
		/// <summary>
		/// Builds the font list once: the families whose source names contain no comma, each name
		/// cut at its first comma.
		/// </summary>
		private void EnsureFontFamilies()
		{
			if (FontFamilies == null)
			{
				bool language = false;
				// Since only names without a comma are kept, Split yields a single element and [0]
				// is the whole name.
				FontFamilies = Fonts.SystemFontFamilies
					.Where(f => language ? f.Source.Contains(",") : !f.Source.Contains(","))
					.Select(f => f.Source.Split(new char[]
					{
						','
					})[0]).ToArray<string>();
			}
		}
		/// <summary>
		/// The raw descriptor text is kept alongside the parsed parts. Bold and italic hold only on
		/// an exact, case-sensitive match of "Bold" or "Italic". The notification list also names
		/// LockColor and UseFreezeAfter, which this method does not set.
		/// </summary>
		private void ApplyGridFont(IGridView a)
		{
			this.fontDescriptorText = a.FontDescriptor;
			FontDescriptor fontDescriptor = FontDescriptor.Parse(a.FontDescriptor, false);
			fontFamilyName = fontDescriptor.Family;
			fontSize = fontDescriptor.Size;
			fontBoldValue = fontDescriptor.Weight == "Bold";
			fontItalicValue = fontDescriptor.Style == "Italic";
			fontColor = this.ParseColor(fontDescriptor.Color);
			OnPropertyChangedEx(new string[]
			{
				"LockColor",
				"FontFamily",
				"FontSize",
				"FontIsBold",
				"FontIsItalic",
				"FontColor",
				"UseFreezeAfter"
			});
		}
		/// <summary>
		/// Both the raw background text and its parsed colour are stored, but the only notification
		/// raised is for Layout.
		/// </summary>
		private void ApplyViewFont(DataModel.View a)
		{
			backgroundColorText = a.BackgroundColor;
			bgColorValue = this.ParseColor(a.BackgroundColor);
			OnPropertyChanged("Layout");
		}
		public void ResetBackgroundColor()
		{
			// Passing null makes ParseColor return the AppBackBrush colour, or null when that
			// resource is missing or is not a SolidColorBrush.
			BackgroundColor = this.ParseColor(null);
		}
		/// <summary>
		/// When the text is null or empty, the application's AppBackBrush colour is used;
		/// if that resource is not a SolidColorBrush the result is null. Any other text goes to
		/// ColorConverter, which throws on text it cannot convert.
		/// </summary>
		private Color? ParseColor(string a)
		{
			if (string.IsNullOrEmpty(a))
			{
				// TryFindResource returns null instead of throwing when the key is absent, and the
				// as-cast also gives null for a brush of another type.
				SolidColorBrush solidColorBrush = (System.Windows.Application.Current.TryFindResource("AppBackBrush") as SolidColorBrush);
				if (solidColorBrush == null)
				{
					return null;
				}
				return new Color?(solidColorBrush.Color);
			}
			else
			{
				return new Color?((Color)ColorConverter.ConvertFromString(a));
			}
		}
		/// <summary>
		/// The items in a are projected through CreateGridFilterItem, the text in b is deserialized
		/// into a form filter, c says whether that form filter is used, and SetupFilter fills the
		/// new instance.
		/// </summary>
		private GridFilterData BuildGridFilter(List<GridFilterItem> a, string b, bool c)
		{
			GridFilterData gridFilterData = new GridFilterData();
			IEnumerable<GridFilterItem> items = a.Select(DelegateCache.Instance.CreateGridFilterItem);
			Shared.FormFilter formFilter = FormFilter.Deserialize(b);
			GridFilterData.SetupFilter(gridFilterData, items, formFilter, c);
			return gridFilterData;
		}
		/// <summary>
		/// Takes the first descendant element named Condition anywhere in the XML in b. Returns
		/// null when b is null, empty or white space, or no Condition exists.
		/// </summary>
		internal static GridFilterItem ParseFilterItem(string a, string b)
		{
			if (!string.IsNullOrWhiteSpace(b))
			{
				// XElement.Parse throws on malformed XML. Descendants excludes the root, so a
				// document whose root element is itself Condition returns null.
				XElement xElement = XElement.Parse(b, LoadOptions.None).Descendants().FirstOrDefault((XElement c) => c.Name.LocalName == "Condition");
				if (xElement == null)
				{
					return null;
				}
				// A missing Operator attribute throws when .Value is read, and Enum.Parse throws
				// on a name that is not a GridFilterOperator member, compared case-sensitively.
				GridFilterOperator gridFilterOperator = (GridFilterOperator)Enum.Parse(typeof(GridFilterOperator), xElement.Attribute("Operator").Value);
				// The explicit string cast of an XAttribute gives null when the attribute is
				// absent. Value is tried first, then TimeValue, then BooleanValue. For example, a
				// condition carrying only BooleanValue="true" gets "true", and one with none of
				// the three passes null.
				string c = (string)xElement.Attribute("Value");
				if (c == null)
				{
					c = (string)xElement.Attribute("TimeValue");
				}
				if (c == null)
				{
					c = (string)xElement.Attribute("BooleanValue");
				}
				return new GridFilterItem(a, gridFilterOperator, c);
			}
			return null;
		}
	}
}
