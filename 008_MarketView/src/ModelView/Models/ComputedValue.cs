/*
 * Holds computed values keyed by a 64-bit id, with a second lookup that turns an indicator
 * abbreviation into its hash key; each value is a holder that adds a time stamp and tooltip to a
 * ValueHolder. The map is backed by a concurrent dictionary. It raises ComputedValueChanged only
 * when RaiseComputedValueChanged is called, not on set or remove.
 */
using ModelView.Models;
using MarketView;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ModelView.Models
{
    sealed class ComputedValue : System.Collections.IEnumerable
    {
        readonly ConcurrentDictionary<Int64, ComputedValueHolder> items = new ConcurrentDictionary<Int64, ComputedValueHolder>();

        public ComputedValueHolder this[Int64 id]
        {
            get
            {
                ComputedValueHolder holder = null;
                // There are three outcomes: a missing id gives null, a stored holder is returned
                // as is, and an id stored with a null holder gives a fresh empty holder that is
                // not saved into the map.
                if (!items.TryGetValue(id, out holder))
                    holder = null;

                if (holder == null)
                    if (items.ContainsKey(id))
                        holder = new ComputedValueHolder();

                return holder;
            }
            set
            {
                // Writes only when the id is new or the holder differs from the stored one;
                // setting null is allowed and keeps the key.
                if (!items.ContainsKey(id) || value != items[id])
                    items[id] = value;

            }
        }

        public ComputedValueHolder this[string abbreviation]
        {
            get
            {
                // An abbreviation that IndicatorHelpers cannot resolve gives null instead of a
                // lookup.
                var hash = IndicatorHelpers.GetIndicatorItem(abbreviation)?.AbbreviationHash;
                if (hash.HasValue)
                    return this[hash.Value];

                return null;
            }
        }

        public Int32 Count
        {
            get
            {
                return items.Count;
            }
        }

        public IEnumerable<ComputedValueHolder> Values
        {
            get
            {
                return items.Values;
            }
        }

        public bool ContainsKey(Int64 id)
        {
            return items.ContainsKey(id);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumeration yields the dictionary's key and holder pairs, unlike Values, which
            // yields holders alone.
            return items.GetEnumerator();
        }

        public void Remove(Int64 id)
        {
            // Removing an absent id does nothing.
            items.TryRemove(id, out _);
        }

        public event EventHandler ComputedValueChanged;
        public void RaiseComputedValueChanged()
        {
            var handler = ComputedValueChanged;
            if (handler == null)
                return;

            handler.Invoke(this, EventArgs.Empty);
        }
    }

    sealed class ComputedValueHolder : ValueHolder
    {
        public ComputedValueHolder(DateTime timeStamp, object value, string toolTip)
            : this(timeStamp, value)
        {
            this.toolTip = toolTip;
        }

        public ComputedValueHolder(DateTime timeStamp, object value)
            : base(value)
        {
            this.timeStamp = timeStamp;
        }

        public ComputedValueHolder()
            : base()
        { }

        DateTime timeStamp;
        string toolTip;

        public DateTime TimeStamp
        {
            get
            {
                return timeStamp;
            }
            set
            {
                SetProperty<DateTime>(ref timeStamp, value, ResourceStrings.Lookup(127566));
            }
        }

        public string Tooltip
        {
            get
            {
                return toolTip;
            }
            set
            {
                SetProperty<string>(ref toolTip, value, ResourceStrings.Lookup(128427));
            }
        }
    }
}
