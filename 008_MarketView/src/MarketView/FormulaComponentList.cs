using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using DataModel;

namespace MarketView
{
    /// <summary>
    /// One component (a symbol parameter) of a compound formula, selectable in the property grid.
    /// </summary>
    internal sealed class FormulaItem : INotifyPropertyChanged
    {
        private bool isSelected;

        public FormulaItem(string key, string label, bool isSelected, bool isEnabled)
        {
            Key = key;
            Label = label;
            this.isSelected = isSelected;
            IsEnabled = isEnabled;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key { get; }

        public string Label { get; }

        public bool IsEnabled { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public override string ToString() => Label;
    }

    /// <summary>
    /// The components of a compound formula: a selection change is validated and then handed on.
    /// </summary>
    internal sealed class FormulaComponentList : IDataErrorInfo
    {
        private readonly Func<IEnumerable<FormulaItem>, string> validate;
        private readonly Action changed;

        public FormulaComponentList(IEnumerable<FormulaItem> items, Func<IEnumerable<FormulaItem>, string> validate, Action changed)
        {
            Items = new ObservableCollection<FormulaItem>(items);
            this.validate = validate;
            this.changed = changed;
            foreach (var item in Items)
                item.PropertyChanged += (s, e) => OnItemChanged();
        }

        public ObservableCollection<FormulaItem> Items { get; }

        /// <summary>
        /// The validation message of the current selection; null while it is valid.
        /// </summary>
        public string Error => validate?.Invoke(Items);

        public string this[string columnName] => Error;

        private void OnItemChanged()
        {
            if (Error == null)
                changed?.Invoke();
        }

        public override string ToString() => string.Join(", ", Items.Where(i => i.IsSelected).Select(i => i.Label));
    }

    /// <summary>
    /// The component list of a compound indicator, kept in its symbol-futures parameter as
    /// "name(symbol,symbol,...)".
    /// </summary>
    internal static class Core
    {
        internal const string SYMBOL_FUTURES = "SymbolFutures";

        /// <summary>
        /// The indicator's symbol-futures text; empty when it has none.
        /// </summary>
        internal static string CreateSymFutUnd(Indicator indicator) =>
            indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name == SYMBOL_FUTURES)?.ParameterValue ?? string.Empty;

        /// <summary>
        /// Splits the text into its name and its symbols; the output fields are the symbols.
        /// </summary>
        internal static (string name, string[] symbols, string isSymFut, string[] outFlds) GetMarketDataInformation(string symFut)
        {
            var open = symFut.IndexOf('(');
            var name = open < 0 ? symFut : symFut.Substring(0, open);
            var symbols = open < 0
                ? new string[0]
                : symFut.Substring(open + 1).TrimEnd(')').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
            return (name, symbols, symFut, symbols);
        }
    }

    /// <summary>
    /// On/off switches of the program's configuration file (appSettings).
    /// </summary>
    internal static class ApplicationConfiguration
    {
        internal static bool IsEnabled(string key) =>
            bool.TryParse(ConfigurationManager.AppSettings[key], out var enabled) && enabled;
    }
}
