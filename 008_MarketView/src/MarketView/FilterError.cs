using Shared;

namespace MarketView
{
    /// <summary>
    /// A numeric condition of the advanced IntelliScan filter that compares an item with another
    /// indicator item; in error until that item is chosen.
    /// </summary>
    internal sealed class FilterError : ObservableViewModel
    {
        private FormFilterOperator filterOperator = FormFilterOperator.NumberIsGreaterOrEqual;
        private IndicatorItemView target;

        public FormFilterOperator Operator { get => filterOperator; set => SetProperty(ref filterOperator, value); }

        public IndicatorItemView Target
        {
            get => target;
            set => SetPropertyWithDependents(ref target, value, nameof(Target), nameof(IsError));
        }

        public bool IsError => Target == null;
    }

    /// <summary>
    /// A numeric condition of the advanced IntelliScan filter against a typed value; in error
    /// while the text is not a number (two numbers, comma separated, for a range).
    /// </summary>
    internal sealed class RawFilterError : ObservableViewModel
    {
        private FormFilterOperator filterOperator = FormFilterOperator.NumberIsGreaterOrEqual;
        private string text = string.Empty;

        public FormFilterOperator Operator { get => filterOperator; set => SetPropertyWithDependents(ref filterOperator, value, nameof(Operator), nameof(IsError)); }

        public string Text { get => text; set => SetPropertyWithDependents(ref text, value ?? string.Empty, nameof(Text), nameof(IsError)); }

        public bool IsError
        {
            get
            {
                var parts = Text.Split(',');
                var isRange = Operator == FormFilterOperator.SingleValueInRange || Operator == FormFilterOperator.NumberIsNotInRange;
                return parts.Length != (isRange ? 2 : 1) || !System.Array.TrueForAll(parts, p => double.TryParse(p, out _));
            }
        }
    }
}
