using System.Collections.Generic;
using System.Linq;

namespace MarketView
{
    /// <summary>
    /// The value of an advanced-filter condition on an item without fixed choices: a numeric
    /// condition (a typed value, or another item to compare with) over the items it may compare with.
    /// </summary>
    internal sealed class ItemListValue : ObservableViewModel
    {
        private object value = new RawFilterError();

        public ItemListValue(IntelliScanFilterModel selection, IndicatorItemView[] items)
        {
            Selection = selection;
            Items = items;
        }

        public IntelliScanFilterModel Selection { get; }

        public IndicatorItemView[] Items { get; }

        /// <summary>
        /// A RawFilterError (typed value) or a FilterError (compared item).
        /// </summary>
        public object Value
        {
            get => value;
            set => SetProperty(ref this.value, value);
        }
    }

    /// <summary>
    /// The value of an advanced-filter condition on an item with fixed choices; in error while no
    /// choice is selected.
    /// </summary>
    internal sealed class ErrorState : ObservableViewModel
    {
        public ErrorState(IntelliScanFilterModel selection, IEnumerable<string> options)
        {
            Selection = selection;
            Options = options.Select(o => new FilterOption(o)).ToList();
            foreach (var option in Options)
                option.PropertyChanged += (s, e) => OnPropertyChanged(nameof(IsError));
        }

        public IntelliScanFilterModel Selection { get; }

        public List<FilterOption> Options { get; }

        public bool IsError => !Options.Any(o => o.IsSelected);
    }

    /// <summary>
    /// One choice of an ErrorState.
    /// </summary>
    internal sealed class FilterOption : ObservableViewModel
    {
        private bool isSelected;

        public FilterOption(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
