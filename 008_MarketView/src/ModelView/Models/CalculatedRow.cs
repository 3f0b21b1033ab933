using ModelView;
using ModelView.Models;
using MarketView;
using System;
using System.Linq;
using System.Linq.Expressions;
using Utility.Helpers;

namespace ModelView.Models
{
    /// <summary>
    /// One symbol row; any change inside its values is raised as a change of the Values property so
    /// bound cells refresh.
    /// </summary>
    class CalculatedRow : ObservableViewModel
    {
        private ViewSymbol symbol;
        ComputedValue values = new ComputedValue();
        internal CalculatedRow()
        {
            // The handler is attached to the map created here; the Values setter moves it to any later map.
            values.ComputedValueChanged += OnValuesChanged;
        }

        internal CalculatedRow(ViewSymbol symbol)
            : this()
        {
            this.symbol = symbol;
        }

        public ViewSymbol Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                SetProperty<ViewSymbol>(ref symbol, value, ResourceStrings.Lookup(96562));
            }
        }

        public ComputedValue Values
        {
            get
            {
                return values;
            }
            // A map assigned here takes over the handler from the old one, so its change notices
            // reach this row while the old map's no longer do.
            set
            {
                if (values != null)
                    values.ComputedValueChanged -= OnValuesChanged;
                SetProperty<ComputedValue>(ref values, value, ResourceStrings.Lookup(128405));
                if (values != null)
                    values.ComputedValueChanged += OnValuesChanged;
            }
        }

        void OnValuesChanged(object sender, EventArgs e)
        {
            OnPropertyChangedExpression<ComputedValue>(() => Values);
        }
    }
}
