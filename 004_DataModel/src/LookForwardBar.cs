using Shared;

namespace DataModel
{
    /// <summary>
    /// A PBar implementation with IsLookForward == true
    /// </summary>
    public class LookForwardBar : PBar
    {
        public LookForwardBar()
        {
        }

        public LookForwardBar(PBar bar)
            : base(bar)
        {
        }

        /// <summary>
        /// New must return the same subtype, so that bars created from this one are also
        /// look-forward bars.
        /// </summary>
        public override IBar New()
        {
            return new LookForwardBar();
        }

        public override bool IsLookForward
        {
            get { return true; }
        }

        /// <summary>
        /// The bar's start as text: the date alone for a bar that starts at midnight, else date
        /// and time.
        /// </summary>
        public string BarTimeFormatted => StartTime.TimeOfDay == System.TimeSpan.Zero ? StartTime.ToShortDateString() : StartTime.ToString("g");

        public System.DateTime StartDate => StartTime.Date;
    }
}
