/*
 * View models for groups of gauges. GaugeGroup turns each (tooltip, abbreviation) pair into a
 * GaugeItem that holds its own copy of the group's GaugeSettings and a back reference to the
 * group. Items take their shape and unavailability from that group when they have one. Any item
 * change makes the group raise a CombinedValue change, so bindings to the total refresh.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ModelView.Features.ChartSimple;
using ModelView.Models;
using Utility.Helpers;

namespace MarketView
{
	sealed class GaugeSettings
	{
		public float ItemColorCutoffValue { get; set; }
		public bool ItemColorInverted { get; set; }
		/// <summary>
		/// Runs on the summed item values whenever CombinedValue is read, with no null check, so it
		/// must be set first.
		/// </summary>
		public Func<float, float> TransformCombinedValue { get; set; }
		public double MinimumGaugeValue { get; set; }
		public double MaximumGaugeValue { get; set; }
		public double LabelInterval { get; set; }
		public bool IsCombinedValueInteger { get; set; }
		public string? CombinedValueUnit { get; set; }
	}

	sealed class GaugeGroup : ObservableViewModel {
		GaugeSettings config;
		(string? ToolTip, string? abbreviation)[] itemConfigs;
		GaugeItemShape itemShape;
		string? caption;
		bool isUnavailable;

		public int Count => Items.Length;
		public int NegativeCount => -Items.Length;
		public double MinimumGaugeValue => config.MinimumGaugeValue;
		public double MaximumGaugeValue => config.MaximumGaugeValue;
		/// <summary>
		/// The halfway point of the gauge range, e.g. a range of -50 to 150 gives 50.
		/// </summary>
		public double MidGaugeValue => (MinimumGaugeValue + MaximumGaugeValue) / 2;
		public double LabelInterval => config.LabelInterval;

		public GaugeGroup(GaugeSettings config, params (string? ToolTip, string? abbreviation)[] itemConfigs) {
			this.config = config;
			this.itemConfigs = itemConfigs;
			// Each item gets its own options object, so later per-item changes to cutoff,
			// inversion or tooltip reach neither the settings nor sibling items.
			Items = itemConfigs
				.EmptyIfNull()
				.Select((a) => new GaugeItem(new() {
					ToolTip = a.ToolTip,
					Abbreviation = a.abbreviation,
					ItemColorCutoffValue = config.ItemColorCutoffValue,
					ItemColorInverted = config.ItemColorInverted,
					MinGaugeValue = config.MinimumGaugeValue,
					MaxGaugeValue = config.MaximumGaugeValue,
					LabelInterval = config.LabelInterval,
					ShowGridValues = false
				}, this))
				.ToArray();
			// Every item property change, not only Value, re-raises CombinedValue.
			foreach (var item in Items) {
				item.PropertyChanged += gaugeItem_PropertyChanged;
			}
		}

		public bool MatchesIndicatorItem(ViewIndicatorItem indicator) {
			// Matches against the abbreviations given at construction, not against the current
			// Items.
			return itemConfigs.Any(a => a.abbreviation == indicator.Abbreviation);
		}

		public GaugeItem[] Items {
			get => items;
			// Replacing the array also raises notifications for CombinedValue and the other listed
			// names, since they are computed from Items.
			set => SetPropertyWithDependents(ref items, value, new[] {
				ResourceStrings.Lookup(142466),
				ResourceStrings.Lookup(151994),
				nameof(CombinedValue),
				ResourceStrings.Lookup(136926),
				ResourceStrings.Lookup(152064)
			});
		}
		GaugeItem[] items = [];
		
		public float? CombinedValue {
			get {
				if (config.IsCombinedValueInteger) {
					// Only whole-valued items count: values 2, 1.5 and 3 sum to 5 before the
					// transform.
					return  IsUnavailable ? null : config.TransformCombinedValue(Items.Where(a => a.Value == (int)a.Value).Sum(a => a.Value));
				} else {
					// This branch ignores IsUnavailable and sums every item.
					return config.TransformCombinedValue(Items.Sum(a => a.Value));
				}
			}
		}

		public string CombinedValueAsString {
			get {
				if(config.IsCombinedValueInteger) {
					// A null CombinedValue interpolates to an empty string, and no unit is
					// appended.
					return $"{CombinedValue}";
				}
				// Uses the raw sum rather than TransformCombinedValue, with one decimal in the
				// current culture: 1.2 and 2.4 give 3.6 followed by the unit.
				float a = Items.Sum(a => a.Value);
				return $"{a.ToString("F1")}{config.CombinedValueUnit}";
			}
		}
		public GaugeItemShape Shape {
			get => itemShape;
			set => SetProperty(ref itemShape, value);
		}

		public string? Caption {
			get => caption;
			set => SetProperty(ref caption, value);
		}

		public bool IsUnavailable {
			get => isUnavailable;
			set => SetProperty(ref isUnavailable, value);
		}

		public bool IsArrowShape {
			get => Shape == GaugeItemShape.Arrow;
			// Setting false always yields Circle, whatever shape was set before.
			set => Shape = value ? GaugeItemShape.Arrow : GaugeItemShape.Circle;
		}

		public bool ItemColorInverted => config.ItemColorInverted;

		void gaugeItem_PropertyChanged(object? sender, PropertyChangedEventArgs e) {
			OnPropertyChanged(nameof(CombinedValue));
		}
	}


	sealed class GaugeItemOptions
	{
		public string? ToolTip { get; set; }
		public string? Abbreviation { get; set; }

		/// <summary>
		/// These are fields rather than properties so GaugeItem can pass them by ref to
		/// SetProperty.
		/// </summary>
		public float ItemColorCutoffValue;
		public bool ItemColorInverted;
		public bool ShowGridValues { get; set; }
		public double MinGaugeValue { get; set; }
		public double MaxGaugeValue { get; set; }
		public double LabelInterval { get; set; }
	}

	sealed class GaugeItem : ObservableViewModel {
		GaugeItemOptions config;
		GaugeGroup? configContainer;

		GaugeItem(GaugeItemOptions config) {
			this.config = config;
		}

		public GaugeItem(GaugeItemOptions config, GaugeItemShape itemShape) : this(config) {
			this.itemShape = itemShape;
		}

		public GaugeItem(GaugeItemOptions config, GaugeGroup? configContainer) : this(config) {
			this.configContainer = configContainer;
		}

		public GaugeItem Clone() {
			// Shallow copy: the clone shares its GaugeItemOptions and group, so changing the
			// tooltip or color options on either changes both.
			return (GaugeItem)MemberwiseClone();
		}

		public float Value {
			get => value;
			set => SetProperty(ref this.value, value);
		}
		float value;

		public string? Tooltip {
			get => config.ToolTip;
			set => config.ToolTip = value;
		}
		public string? Abbreviation => config.Abbreviation;

		public float ItemColorCutoffValue {
			get => config.ItemColorCutoffValue;
			set => SetProperty(ref config.ItemColorCutoffValue, value);
		}
		public bool ItemColorInverted {
			get => config.ItemColorInverted;
			set => SetProperty(ref config.ItemColorInverted, value);
		}

		/// <summary>
		/// The group's shape takes precedence, and itemShape applies only to items built with the
		/// shape constructor.
		/// </summary>
		public GaugeItemShape Shape => configContainer?.Shape ?? itemShape;

		GaugeItemShape itemShape;

		public bool ShowGridValues => config.ShowGridValues;

		public int? CombinedValue {
			get => combinedValue;
			// Stored without a change notification, and separate from the group's CombinedValue.
			set => combinedValue = value;
		}
		int? combinedValue;
		public double MinGaugeValue => config.MinGaugeValue;

		public double MaxGaugeValue => config.MaxGaugeValue;

		public double LabelInterval => config.LabelInterval;

		/// <summary>
		/// Items without a group are never unavailable.
		/// </summary>
		public bool IsUnavailable => configContainer?.IsUnavailable ?? false;
	}
}
