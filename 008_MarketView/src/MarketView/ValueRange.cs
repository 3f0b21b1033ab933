/*
 * A bindable Min and Max plus the IsZeroOneOnly flag, each setter going through SetProperty so
 * bound views hear of changes; nothing here keeps Min at or below Max.
 */
namespace MarketView
{
    sealed class ValueRange : ObservableViewModel
    {
        double min;
        double max;
        bool isZeroOneOnly;

        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                SetProperty<double>(ref min, value, ResourceStrings.Lookup(128364));
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                SetProperty<double>(ref max, value, ResourceStrings.Lookup(128371));
            }
        }

        public bool IsZeroOneOnly
        {
            get
            {
                return isZeroOneOnly;
            }
            set
            {
                SetProperty<bool>(ref isZeroOneOnly, value, ResourceStrings.Lookup(128378));
            }
        }
    }
}
