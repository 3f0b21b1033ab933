using System.Globalization;
using System.Linq;
using DataModel;
using Utility.Helpers;

namespace MarketView
{
    /// <summary>
    /// An indicator's signed period count, kept in its "Periods" parameter (negative means automatic).
    /// </summary>
    internal sealed class IndicatorConfig
    {
        private readonly Indicator indicator;

        public IndicatorConfig(Indicator indicator)
        {
            this.indicator = indicator;
        }

        public int Periods
        {
            get { return indicator.GetParameterValue(nameof(Periods), 0); }
            set { SetPeriods(value); }
        }

        public void SetPeriods(int periods)
        {
            var parameter = indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name.IsSame(nameof(Periods)));
            if (parameter != null)
                parameter.ParameterValue = periods.ToString(CultureInfo.InvariantCulture);
        }
    }
}
