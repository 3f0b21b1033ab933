/*
 * Splits an indicator config's signed period count into a magnitude, exposed as Periods, and a
 * sign, exposed as IsAuto, where negative means auto. Setting either property writes the
 * recombined signed value back to the config and raises change notification.
 */
namespace MarketView
{
    internal sealed class IndicatorPeriodAdapter :
      ObservableViewModel
    {
        private readonly global::ModelView.Models.ViewIndicator indicator;
        private int periods;
        private bool isAuto;
        private readonly IndicatorConfig config;

        public IndicatorPeriodAdapter(
          global::ModelView.Models.ViewIndicator a,
          IndicatorConfig b)
        {
            this.config = b;
            this.indicator = a;
            // A config value of -14 yields periods 14 and isAuto true; zero yields 0 and false.
            this.periods = System.Math.Abs(b.Periods);
            this.isAuto = System.Math.Sign(b.Periods) == -1;
        }

        public int Periods
        {
            get
            {
                return this.periods;
            }
            set
            {
                // The config is written before SetProperty runs, so it is updated even when the
                // value is unchanged.
                this.config.Periods = this.IsAuto ? -System.Math.Abs(value) : System.Math.Abs(value);
                this.SetProperty(ref this.periods, value, ResourceStrings.Lookup(73581));
            }
        }

        public bool IsAuto
        {
            get
            {
                return this.isAuto;
            }
            set
            {
                // The config is rewritten only when the flag actually changes.
                if (!this.SetProperty(ref this.isAuto, value, ResourceStrings.Lookup(73596)))
                    return;
                this.config.SetPeriods(this.IsAuto ? -this.periods : this.periods);
            }
        }
    }
}
