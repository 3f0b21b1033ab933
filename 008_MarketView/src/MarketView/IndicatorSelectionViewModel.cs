/*
 * Wraps indicator model items for display and builds, for one indicator, a selector whose Value is
 * either a list of other indicators or a set of selectable options. IndicatorSelector's
 * constructor looks up the item's possible values by base abbreviation. With none, Value becomes
 * an ItemListValue of the other existing items that also have no possible values. Otherwise Value
 * becomes an ErrorState over a filtered option list. GetSelectedValueText then joins, with commas,
 * the possible values that the current selection accepts.
 */
using ModelView.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace MarketView
{
    #region viewItem
    sealed class IndicatorItemView
    {
        private readonly ViewIndicatorItem _model;
        private readonly string m_Name;
        private readonly string m_ToolTip;

        public IndicatorItemView(ViewIndicatorItem model)
        {
            _model = model;
            m_Name = GetHeading(model.Heading);
            // The tooltip is the parent name, a fixed literal and the item name, joined by dots.
            m_ToolTip = string.Format("{0}.{1}.{2}", _model.Parent.Name, "IndicatorTabViewModel", _model.Name);
        }

        /// <summary>
        /// Keeps uppercase letters and digits and turns every other character into a space, so
        /// "RsV2" becomes "R  V2".
        /// </summary>
        private string GetHeading(string heading)
        {
            var ret = new System.Text.StringBuilder();
            for (var idx = 0; idx < heading.Length; idx++)
            {
                var cur = heading[idx];
                if (char.IsUpper(cur) || char.IsDigit(cur))
                {
                    var _ = ret.Append(cur);
                }
                else
                {
                    var _ = ret.Append(' ');
                }
            }

            return ret.ToString();
        }

        public string Name => m_Name;

        public string ToolTip => m_ToolTip;

        public string FullAbbreviation => _model.GetFullAbbreviation();

        public string BaseAbbreviation => _model.BaseAbbreviation;

        public string Abbreviation => _model.Abbreviation;
    }
    #endregion viewItem

    sealed class IndicatorSelector : ObservableViewModel
    {
        #region private fields

        private bool m_AllowUnset;
        private object m_Value;
        private readonly string[] _possibleValues;
        private IndicatorItemView m_Item;

        #endregion private fields

        #region constructors

        public IndicatorSelector(IntelliScanFilterModel selection, IndicatorItemView item, IEnumerable<ViewIndicatorItem> existingItems)
        {
            m_AllowUnset = true;

            var xItem = item;
            Item = item;
            // A null result becomes an empty array, so the later filters and the join never run on
            // null.
            _possibleValues = ViewIndicatorItem.GetItemPossibleValues(xItem.BaseAbbreviation) ?? new string[0];

            if (_possibleValues.IsNone())
            {
                // Excludes this item itself, matched by abbreviation, and any item that has its
                // own possible values.
                var existing = existingItems.Where(x => ViewIndicatorItem.GetItemPossibleValues(x.BaseAbbreviation) == null).Where(x => x.Abbreviation != xItem.Abbreviation)
                    .Select(x => new IndicatorItemView(x));

                Value = new ItemListValue(selection, existing.ToArray());
                return;
            }

            // Options are built after Item is assigned, because GetOptionsAvailable filters by
            // Item.Abbreviation.
            Value = new ErrorState(selection, GetOptionsAvailable());
        }

        #endregion constructors

        #region private properties

        public IndicatorItemView Item
        {
            get { return m_Item; }
            private set { m_Item = value; }
        }

        public object Value
        {
            get { return m_Value; }
            set { SetProperty(ref m_Value, value, ResourceStrings.Lookup(73114)); }
        }

        internal string GetSelectedValueText()
        {
            return string.Join(",", _possibleValues.Where(IndicatorMultiItemValidOption));
        }

        private bool IndicatorMultiItemValidOption(string arg)
        {
            // With an ItemListValue there are no possible values, so GetSelectedValueText returns
            // an empty string.
            var choice = Value as ErrorState;

            if (choice == null)
            {
                return true;
            }

            var values = choice.Options.Where(x => x.IsSelected).Select(x => x.Name);

            var check = values.Contains(arg);

            // For NI3 the no-change variants are left out of the options, so they count as chosen
            // when their plain direction is chosen. If Down is selected, the down no-change value
            // is included in the joined text too.
            if (!check && m_AllowUnset)
            {
                if (Item.Abbreviation == ModelAbbreviation.NI3)
                {
                    if (arg == UiStrings.DirectionDownNoChange)
                    {
                        check = values.Contains(UiStrings.DirectionDown);
                    }

                    if (arg == UiStrings.DirectionUpNoChange)
                    {
                        check = values.Contains(UiStrings.DirectionUp);
                    }
                }
            }
            return check;
        }

        private string[] GetOptionsAvailable()
        {
            var values = _possibleValues;

            // The constructor sets m_AllowUnset to true, so this filtering runs for every selector
            // built there.
            if (m_AllowUnset)
            {
                if (Item.Abbreviation == ResourceStrings.Lookup(93674))
                {
                    values = values.Where(x => x != UiStrings.NeuralIndexNoCall).ToArray();
                }

                if (Item.Abbreviation == ModelAbbreviation.NI3)
                {
                    values = values.Where(x => x != UiStrings.DirectionDownNoChange
                    && x != UiStrings.DirectionUpNoChange)
                    .ToArray();
                }
            }

            return values;
        }

        #endregion private properties
    }
}
