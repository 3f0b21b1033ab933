/*
 * Fills a chart legend with the price values of one bar. UpdateLegend is the entry point: it hides
 * every grid and returns when there is nothing to show, and otherwise picks the Heikinashi or
 * normal display from the Heikinashi property. Each display method makes one grid of a pair
 * visible, writes formatted prices through Fstr, and collapses any row whose text comes back empty
 * through VisibleIfText. The normal path also hides or restores the two chart series passed in,
 * and fills implied-volatility rows from the option data. Fstr reads its formatting mode from the
 * shared ApplicationContext, so the legend's text depends on those global flags.
 */
using DataModel;
using Infragistics.Controls.Charts;
using MarketView;
using ModelView.Models;
using Shared;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ModelView.Views.Controls
{
    /// <summary>
    /// Interaction logic for BarLegendControl.xaml
    /// </summary>
    public partial class BarLegendControl : UserControl
    {
        /// <summary>
        /// Defaults to false. UpdateLegend clears it first and sets it again only after the bar
        /// passes the early-exit checks, so it is true only while values are being shown.
        /// </summary>
        public static readonly DependencyProperty ShowValuesProperty = DependencyProperty.Register("ShowValues", typeof(bool), typeof(BarLegendControl), new UIPropertyMetadata(false));
        public bool ShowValues
        {
            get { return (bool)GetValue(ShowValuesProperty); }
            set { SetValue(ShowValuesProperty, value); }
        }
        /// <summary>
        /// Defaults to false. It alone selects the Heikinashi or normal layout in UpdateLegend.
        /// </summary>
        public static readonly DependencyProperty HeikinashiProperty = DependencyProperty.Register("Heikinashi", typeof(bool), typeof(BarLegendControl), new UIPropertyMetadata(false));
        public bool Heikinashi
        {
            get { return (bool)GetValue(HeikinashiProperty); }
            set { SetValue(HeikinashiProperty, value); }
        }

        public BarLegendControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// A null or empty string gives Collapsed, which lets each row label vanish when its value
        /// formats to nothing.
        /// </summary>
        private static Visibility VisibleIfText(string text)
        {
            return !String.IsNullOrEmpty(text) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// When Evergreen is off, or ShowPrices is on, the value is formatted by the market looked
        /// up from the view model's symbol, using the default display factor. Otherwise every value
        /// becomes the same EvergreenPrice text, and if that text is empty, every row that uses it
        /// collapses.
        /// </summary>
        private string Fstr(ChartViewModel2 viewModel, float? value)
        {
            if (!ApplicationContext.Instance.Evergreen || ApplicationContext.Instance.ShowPrices)
            {
                return viewModel.MarketFromSymbol(viewModel.Symbol).ToPriceString(Shared.DisplayFactor.Default, value);
            }
            return ApplicationContext.Instance.EvergreenPrice;
        }
        /// <summary>
        /// Call it whenever the hovered bar changes. A null bar, or a visible look-forward bar on
        /// an expired symbol, leaves all four grids collapsed and ShowValues false.
        /// </summary>
        internal void UpdateLegend(ChartViewModel2 viewModel, FinancialPriceSeries priceSeries, IBar bar, Series firstSeries, Series secondSeries, MarketOptionDataItem optionData, bool isHeikinashi)
        {
            // Reset before any early return, so a stale true never outlives a bar that is not
            // shown.
            this.ShowValues = false;
            if (bar == null)
            {
                SingleBarGrid.Visibility = System.Windows.Visibility.Collapsed;
                RangeGrid.Visibility = System.Windows.Visibility.Collapsed;
                StandardGrid.Visibility = System.Windows.Visibility.Collapsed;
                HeikinashiGrid.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            // Only the look-forward case is blocked for expired symbols. Ordinary bars of an
            // expired symbol still display.
            if (viewModel.IsLookForwardBarVisible(bar))
            {
                if (viewModel.Symbol.IsExpired)
                {
                    SingleBarGrid.Visibility = System.Windows.Visibility.Collapsed;
                    RangeGrid.Visibility = System.Windows.Visibility.Collapsed;
                    StandardGrid.Visibility = System.Windows.Visibility.Collapsed;
                    HeikinashiGrid.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }
            }
            this.ShowValues = true;
            if (this.Heikinashi)
            {
                this.Price_DisplayHA(viewModel, bar);
            }
            else
            {
                this.Price_DisplayNormal(viewModel, bar, firstSeries, secondSeries, optionData);
            }
        }

        /// <summary>
        /// Chooses its branch by the bar's runtime type, not by the view model check used in the
        /// normal path.
        /// </summary>
        private void Price_DisplayHA(ChartViewModel2 viewModel, IBar bar)
        {
            // A LookForwardBar shows only two figures in the Heikinashi grid: its high in the
            // detail row and its low in the spread row.
            if (bar is LookForwardBar)
            {
                StandardGrid.Visibility = System.Windows.Visibility.Collapsed;
                HeikinashiGrid.Visibility = System.Windows.Visibility.Visible;
                HeikinDetailValueLabel.Text = Fstr(viewModel, (float)bar.High);
                HeikinDetailRowLabel.Visibility = VisibleIfText(HeikinDetailValueLabel.Text);
                HeikinSpreadValueLabel.Text = Fstr(viewModel, (float)bar.Low);
                HeikinSpreadRowLabel.Visibility = VisibleIfText(HeikinSpreadValueLabel.Text);
            }
            else
            {
                StandardGrid.Visibility = System.Windows.Visibility.Visible;
                HeikinashiGrid.Visibility = System.Windows.Visibility.Collapsed;
                HeikinHighValueLabel.Text = Fstr(viewModel, (float)bar.High);
                HeikinHighRowLabel.Visibility = VisibleIfText(HeikinHighValueLabel.Text);
                HeikinLowValueLabel.Text = Fstr(viewModel, (float)bar.Low);
                HeikinLowRowLabel.Visibility = VisibleIfText(HeikinLowValueLabel.Text);
                HeikinOpenValueLabel.Text = Fstr(viewModel, (float)bar.Open);
                HeikinOpenRowLabel.Visibility = VisibleIfText(HeikinOpenValueLabel.Text);
                HeikinCloseValueLabel.Text = Fstr(viewModel, (float)bar.Close);
                HeikinCloseRowLabel.Visibility = VisibleIfText(HeikinCloseValueLabel.Text);
            }
        }
        /// <summary>
        /// Each branch shows one grid and collapses the other, so the two never appear together.
        /// </summary>
        private void Price_DisplayNormal(ChartViewModel2 viewModel, IBar bar, Series firstSeries, Series secondSeries, MarketOptionDataItem optionData)
        {
            // If this is true here, UpdateLegend has already confirmed the symbol is not expired.
            if (viewModel.IsLookForwardBarVisible(bar))
            {
                SingleBarGrid.Visibility = System.Windows.Visibility.Collapsed;
                RangeGrid.Visibility = System.Windows.Visibility.Visible;
                StdHighValueLabel.Text = Fstr(viewModel, (float)bar.High);
                StdHighRowLabel.Visibility = VisibleIfText(StdHighValueLabel.Text);
                StdLowValueLabel.Text = Fstr(viewModel, (float)bar.Low);
                StdLowRowLabel.Visibility = VisibleIfText(StdLowValueLabel.Text);
                // Derived values are computed in float before formatting. For example, a high of
                // 10.5 and a low of 10.1 give a range of about 0.4.
                StdRangeValueLabel.Text = Fstr(viewModel, (float)bar.High - (float)bar.Low);
                StdRangeRowLabel.Visibility = VisibleIfText(StdRangeValueLabel.Text);
                // The midpoint of the same bar is (10.5 + 10.1) / 2, about 10.3.
                StdMidValueLabel.Text = Fstr(viewModel, ((float)bar.High + (float)bar.Low) / 2);
                StdMidRowLabel.Visibility = VisibleIfText(StdMidValueLabel.Text);
                // A null optionData passes null to FormatIndicatorValue. Whether the row then
                // shows depends on the text that method returns.
                IvPercentileValueLabel.Text = viewModel.FormatIndicatorValue(viewModel.IvPercentileIndicatorItem, optionData?.IVPercentile);
                IvPercentileValueLabel.Visibility = IvPercentileRowLabel.Visibility = VisibleIfText(IvPercentileValueLabel.Text);
                IvRankValueLabel.Text = viewModel.FormatIndicatorValue(viewModel.IvRankIndicatorItem, optionData?.IVRank);
                IvRankValueLabel.Visibility = IvRankRowLabel.Visibility = VisibleIfText(IvRankValueLabel.Text);
                DateLabel.Text = String.Format("Date {0}", optionData == null ? default(DateTime?) : optionData.ExpDate);
                // The date and its indicators header stay visible only while at least one IV
                // indicator item exists on the view model.
                DateLabel.Visibility = IndicatorsRowLabel.Visibility = !String.IsNullOrEmpty(DateLabel.Text) &&
                (viewModel.IvPercentileIndicatorItem != null || viewModel.IvRankIndicatorItem != null) ? Visibility.Visible : Visibility.Collapsed;
                // The series are hidden while the look-forward range is shown. The else branch
                // sets them back to Visible, so the two calls must stay paired.
                if (secondSeries != null)
                {
                    secondSeries.Visibility = System.Windows.Visibility.Hidden;
                }
                if (firstSeries != null)
                {
                    firstSeries.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                // These labels sit in the standard grid, not the Heikinashi one used by
                // Price_DisplayHA.
                SingleBarGrid.Visibility = System.Windows.Visibility.Visible;
                RangeGrid.Visibility = System.Windows.Visibility.Collapsed;
                HighValueLabel.Text = Fstr(viewModel, (float)bar.High);
                HighRowLabel.Visibility = VisibleIfText(HighValueLabel.Text);
                LowValueLabel.Text = Fstr(viewModel, (float)bar.Low);
                LowRowLabel.Visibility = VisibleIfText(LowValueLabel.Text);
                CloseValueLabel.Text = Fstr(viewModel, (float)bar.Close);
                CloseRowLabel.Visibility = VisibleIfText(CloseValueLabel.Text);
                OpenValueLabel.Text = Fstr(viewModel, (float)bar.Open);
                OpenRowLabel.Visibility = VisibleIfText(OpenValueLabel.Text);
                RangeValueLabel.Text = Fstr(viewModel, (float)bar.High - (float)bar.Low);
                RangeRowLabel.Visibility = VisibleIfText(RangeValueLabel.Text);
                // If the high, close and open rows have all collapsed, for instance because Fstr
                // returned an empty Evergreen string, the whole single-bar grid is collapsed
                // rather than left as an empty frame.
                if (HighRowLabel.Visibility == System.Windows.Visibility.Collapsed && HighRowLabel.Visibility == System.Windows.Visibility.Collapsed)
                {
                    if (CloseRowLabel.Visibility == System.Windows.Visibility.Collapsed && OpenRowLabel.Visibility == System.Windows.Visibility.Collapsed)
                    {
                        SingleBarGrid.Visibility = Visibility.Collapsed;
                    }
                }
                // Restores series that an earlier look-forward display may have hidden.
                if (secondSeries != null)
                {
                    secondSeries.Visibility = System.Windows.Visibility.Visible;
                }
                if (firstSeries != null)
                {
                    firstSeries.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
    }
}
