/*
 * Edits which component symbols of a view indicator take part in its formula. The constructor
 * turns every indicator parameter after the first into a FormulaItem labelled by market and name.
 * An item starts selected when its name is among the market-data symbols after the first and it is
 * selectable by configuration. The component list shows a validation message while nothing is
 * selected and calls PropertiesChanged on edits. That method and HandleChanged both go through
 * SortEngineFormulaItems, which rewrites the symbol-futures parameter from the selected keys,
 * accepts and flags changes only if the rebuilt symbol differs, then notifies the callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using DataModel;

using Utility.Helpers;
using ModelView.Models;

namespace MarketView
{
    internal sealed class IndicatorFormulaEditor : IndicatorViewModelBase
    {
        readonly Action<IndicatorFormulaEditor> _propertyChanged;
        readonly FormulaComponentList _formulaItems;
        /// <summary>
        /// Base name from the market data information, used as the prefix whenever the
        /// symbol-futures value is rebuilt.
        /// </summary>
        string SymbolFutures;
        /// <summary>
        /// Holds one looked-up name; FilterProperty hides every grid property not listed here.
        /// </summary>
        readonly List<string> _listAllComponents;

        public IndicatorFormulaEditor(ViewIndicator Indicator, Action<IndicatorFormulaEditor> PropertyChanged) : base(Indicator)
        {
            var components = new List<string>();
            components.Add(ResourceStrings.Lookup(122667));
            _listAllComponents = components;

            _propertyChanged = PropertyChanged;

            // The first parameter is dropped, so components come from the remaining parameters in
            // their stored order.
            List<IndicatorParameter> parameters = Indicator.Indicator.GetIndicatorParameters().Skip(1).ToList();
            (string name, string[] symbols, string isSymFut, string[] outFlds) = Core.GetMarketDataInformation(Core.CreateSymFutUnd(Indicator.Indicator));
            SymbolFutures = name;
            
            // The first symbol is skipped as well; the set gives name lookups for the initial
            // selection.
            var allowedComponents = symbols.Skip(1).ToHashSet();
            // The third argument (initially selected) needs both membership and selectability; the
            // fourth is selectability alone.
            Func<IndicatorParameter, FormulaItem> convert = x =>
                new FormulaItem(x.Name, GetParameterLabel(x), allowedComponents.Contains(x.Name) && IsParameterSelectable(x), IsParameterSelectable(x));

            var fc = parameters.Select(convert).ToList();

            _formulaItems = new FormulaComponentList(fc, items =>
            {
                // Returns the message when every item is unchecked and null when at least one is
                // selected.
                return items.IsNone(x => x.IsSelected) ? ResourceStrings.Lookup(138406) : null;
            }, PropertiesChanged);
        }

        public void HandleChanged(ChangeEventArgs e)
        {
            SortEngineFormulaItems();
        }

        [DisplayName("Indices")]
        [Category("Formula")]
        public FormulaComponentList FormulaComponents
        {
            get { return _formulaItems; }
        }

        [Browsable(false)]
        public ViewIndicator Indicator
        {
            get { return Host; }
        }

        void PropertiesChanged()
        {
            // Recalculation is requested on every list edit, even when the rebuilt symbol turns
            // out unchanged.
            Indicator.IsRecalculate = true;
            SortEngineFormulaItems();
        }
        void SortEngineFormulaItems()
        {

            var items = _formulaItems.Items.Where(x => x.IsSelected)
            .ToArray();

            // Captured before UpdateIndicatorKeys rewrites the parameter, so the comparison below
            // sees the old and new symbols.
            var symbol = Core.CreateSymFutUnd(Indicator.Indicator);
            UpdateIndicatorKeys(items);

            // Changes are accepted and flagged only when the rebuilt symbol differs from the
            // captured one.
            if (symbol != Core.CreateSymFutUnd(Indicator.Indicator))
            {
                Indicator.AcceptChanges();
                Indicator.IsChanged = true;
            }

            // The owner is notified whether or not the symbol changed.
            _propertyChanged?.Invoke(this);
        }

        public void UpdateIndicatorKeys(FormulaItem[] selectedComponents)
        {
            var indicatorItems = Indicator?.IndicatorItems;

            // Leaves the parameter untouched when IsNone reports no indicator items.
            if (indicatorItems.IsNone()) { return; }

            // For name X and selected keys K1 and K2, the value is X, a looked-up separator, K1
            // and K2 joined by ToCSV, then closing text.
            string isSymFut = string.Concat(SymbolFutures, ResourceStrings.Lookup(138499),
            selectedComponents.Select(y => y.Key).ToCSV(), ResourceStrings.Lookup(4503));

            // First throws if no parameter is named SYMBOL_FUTURES.
            Indicator.Indicator.GetIndicatorParameters().First(p => p.Name == Core.SYMBOL_FUTURES).ParameterValue = isSymFut;
        }

        protected override PropertyDescriptor FilterProperty(PropertyDescriptor property)
        {
            if (!_listAllComponents.Contains(property.Name))
            { return null; }

            return base.FilterProperty(property);
        }

        internal static string GetParameterLabel(IndicatorParameter param)
        {
            // Parameter text is read as a symbol id, falling back to 0 when it does not convert.
            long Id = param.ParameterValue.To<long>(0L);

            Symbol symbol = BusinessServer.DataMgr.Instance.GetSymbolsBySymbolIds(Id.AsList()).FirstOrDefault();
            BusinessServer.DataMgr data = BusinessServer.DataMgr.Instance;

            // A missing symbol gives market id 0; if no market is returned, string.Concat treats
            // the null name as empty.
            long symbolMarketId = (object)symbol == null ? 0L : symbol.MarketId;
            ComplexMarket market = data.Market(symbolMarketId);

            return string.Concat(market?.MarketName, ResourceStrings.Lookup(4498), param.Name, ResourceStrings.Lookup(4503));
        }

        internal static bool IsParameterSelectable(IndicatorParameter param)
        {
            // A global switch makes every parameter selectable; otherwise a per-parameter setting
            // formatted with the parameter's name decides.
            if (ApplicationConfiguration.IsEnabled(ResourceStrings.Lookup(138520)))
            {
                return true;
            }

            return ApplicationConfiguration.IsEnabled(string.Format(ResourceStrings.Lookup(138553), param.Name));
        }
    }
}
