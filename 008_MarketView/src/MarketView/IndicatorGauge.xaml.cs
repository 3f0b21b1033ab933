/*
 * Builds a gauge control for one indicator. The constructor chooses a value range, label step,
 * color cutoff and value transform from the indicator's kind, and passes them with the content
 * tuples to a GaugeGroup that becomes the DataContext. While the control is loaded, it listens for
 * the indicator's property changes and re-sizes itself on each one, raising ElementsResized after
 * every layout pass. SetLastUpdate hands that GaugeGroup to the indicator's view model, but only
 * when the model is a ChartViewModel2.
 */
using ModelView.Views.Controls;
using Shared;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Utility.Helpers;

namespace MarketView
{
	internal sealed partial class IndicatorGauge : UserControl, IIndicatorHost
	{
		public ModelView.Models.ViewIndicator Indicator { get; private set; }

		public event EventHandler ElementsResized;

		public PositionCriteria ActualPosition { get; set; }

		public IndicatorGauge(ModelView.Models.ViewIndicator indicator, params (string Content, string ToolTip)[] contentTuples)
		{
			// An explicit null for the params array counts as zero tuples, which makes
			// GetGaugeRange return (0, 0, 0).
			var contentTupleCount = (contentTuples != null) ? contentTuples.Length : 0;

			this.InitializeComponent();
			Indicator = indicator;

			// The range is computed once here; the transform lambda below captures these values
			// rather than recomputing them.
			var (minimumGaugeValue, maximumGaugeValue, labelInterval) = GetGaugeRange(indicator, contentTupleCount);

			DataContext = new GaugeGroup(new GaugeSettings()
			{
				ItemColorCutoffValue = GetItemColorCutoffValue(indicator),
				ItemColorInverted = GetItemColorInverted(indicator),
				TransformCombinedValue = (a) => GetTransformCombinedValue(indicator, a, minimumGaugeValue, maximumGaugeValue),
				MinimumGaugeValue = minimumGaugeValue,
				MaximumGaugeValue = maximumGaugeValue,
				LabelInterval = labelInterval,
				IsCombinedValueInteger = !indicator.IsAIOutlook(),
				CombinedValueUnit = indicator.IsAIOutlook() ? "%" : ""
			}, contentTuples);

			// The subscription is added on Loaded and removed on Unloaded, so it only lasts while
			// the control is loaded; each load also re-applies the layout.
			Loaded += (_, _) =>
			{
				Indicator.PropertyChanged += HandleIndicatorPropertyChanged;

				SetLayout();
			};

			Unloaded += (_, _) =>
			{
				Indicator.PropertyChanged -= HandleIndicatorPropertyChanged;
			};
		}

		private bool GetItemColorInverted(ModelView.Models.ViewIndicator indicator)
		{
			if (indicator.IsIVRankGauge())
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns 50 for IV rank gauges, 0.1 for covered calls and 0 for every other kind.
		/// </summary>
		private float GetItemColorCutoffValue(ModelView.Models.ViewIndicator indicator)
		{
			if (indicator.IsIVRankGauge())
				return 50;
			else if (indicator.IsCoveredCall())
				return 0.1f;
			else
				return 0;
		}

		/// <summary>
		/// The arms are tried in order, so a null indicator or zero tuples give (0, 0, 0) even for
		/// a covered call. The fallback is symmetric around zero: 3 tuples give (-3, 3, 2).
		/// </summary>
		public static (double minimumGaugeValue, double maximumGaugeValue, double labelInterval) GetGaugeRange(ModelView.Models.ViewIndicator indicator, int contentTupleCount)
		{
			var (minimumGaugeValue, maximumGaugeValue, labelInterval) = (indicator, contentTupleCount) switch
			{
				(null, _) => (0, 0, 0),
				(_, 0) => (0, 0, 0),
				(_, _) when indicator.IsCoveredCall() => (0, 7, 1),
				(_, _) when indicator.IsBullBear() => (-100, 100, 50),
				(_, _) when indicator.IsIVRankGauge() => (0, 100, 20),
				(_, _) when indicator.IsAIOutlook() => (-10, 10, 2),
				(_, _) when indicator.IsMoneyFlow() => (-3, 3, 2),
				(_, _) => (-contentTupleCount, contentTupleCount, 2),
			};
			return (minimumGaugeValue, maximumGaugeValue, labelInterval);
		}

		/// <summary>
		/// For AI outlook with a range of -10..10, an input of -12 is raised to -10.5, and
		/// SmallerThan is then applied with 10.5. For covered calls, negative values become 0
		/// before SmallerThan(7). Other kinds pass through unchanged.
		/// </summary>
		private float GetTransformCombinedValue(ModelView.Models.ViewIndicator indicator, float a, double minimumGaugeValue, double maximumGaugeValue)
		{
			if (indicator.IsAIOutlook())
				return ((a > (float)minimumGaugeValue - 0.5f) ? a : (float)minimumGaugeValue - 0.5f).SmallerThan((float)maximumGaugeValue + 0.5f);
			if (indicator.IsCoveredCall())
				return ((a > 0f) ? a : 0f).SmallerThan(7f);
			return a;
		}

		public void SetLastUpdate(DateTime lastUpdate)
		{
			// Nothing happens unless both type checks succeed.
			if (Indicator.ViewModel is ChartViewModel2 viewModel && DataContext is GaugeGroup gaugeGroup)
			{
				viewModel.UpdateGauge(gaugeGroup, Indicator, lastUpdate);
			}
		}

		#region Layout (inc sizing)

		private void SetLayout()
		{
			double scaleWidthControl = 0.75;

			// Gauges in the dashboard ignore the indicator's own size and always use Default.
			var sizeCriteria = Indicator.InDashboard ? SizeCriteria.Default : Indicator.SizeCriteria;

			Width = GaugeIndicatorUtils.GetScaledValue(GaugeIndicatorUtils.DEFAULT_WIDTH, sizeCriteria);
			Height = GaugeIndicatorUtils.GetScaledValue(GaugeIndicatorUtils.DEFAULT_HEIGHT, sizeCriteria);

			// For Small, 0.88 / 2 * 26 = 11.44, and 11.44 * 0.75 * 0.8 = 6.864.
			valueLabel.FontSize = GaugeIndicatorUtils.GetScaledValue(GaugeIndicatorUtils.DEFAULT_SCORE_FONT_SIZE, sizeCriteria) * scaleWidthControl * 0.80;

			// At Default size the top margin is -44 * 0.75 * 1.2 = -39.6 and the bottom margin is
			// 16 * 0.9 = 14.4.
			valueLabel.Margin = new Thickness(
				0,
				GaugeIndicatorUtils.GetScaledValue(GaugeIndicatorUtils.DEFAULT_SCORE_TOP_MARGIN, sizeCriteria) * scaleWidthControl * 1.2,
				0,
				GaugeIndicatorUtils.GetScaledValue(GaugeIndicatorUtils.DEFAULT_SCORE_BOTTOM_MARGIN, sizeCriteria) * scaleWidthControl * 1.2
				);

			// The event fires after Width, Height and the label have been set, so listeners see
			// the new sizes.
			ElementsResized?.Invoke(this, EventArgs.Empty);
		}

		#endregion

		/// <summary>
		/// Any property change triggers a relayout, whatever its name.
		/// </summary>
		private void HandleIndicatorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetLayout();
		}
	}
}
