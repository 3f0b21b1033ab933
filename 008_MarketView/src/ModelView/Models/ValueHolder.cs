using System;
using System.Collections.Generic;
using System.Globalization;

namespace ModelView.Models
{
    /// <summary>
    /// One computed value of a chart point or grid cell, a number or a text, with named extra
    /// values stored beside it (a gauge's final value, a pattern's details, a series' second value).
    /// </summary>
    public class ValueHolder : ObservableModelBase
    {
        private object value;
        private Dictionary<string, object> extraValues;

        public ValueHolder()
        {
        }

        public ValueHolder(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
            set
            {
                if (SetProperty(ref this.value, value))
                    OnPropertyChangedEx(nameof(NumericValue), nameof(IsNumber), nameof(IsText));
            }
        }

        public bool IsNumber => value is float || value is double || value is int || value is long || value is short || value is decimal || value is byte;

        public bool IsText => value is string;

        /// <summary>
        /// The value as a float; NaN when it is not a number.
        /// </summary>
        public float NumericValue => IsNumber ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : float.NaN;

        /// <summary>
        /// An extra value by name; null when none is stored under that name.
        /// </summary>
        public object this[string key]
        {
            get { return extraValues != null && key != null && extraValues.TryGetValue(key, out var extra) ? extra : null; }
            set
            {
                (extraValues ??= new Dictionary<string, object>())[key] = value;
                OnPropertyChanged("Item[]");
            }
        }

        public bool HasExtraValue(string key) => extraValues != null && key != null && extraValues.ContainsKey(key);

        /// <summary>
        /// The extra value converted to T; default(T) when none is stored.
        /// </summary>
        public T GetExtraValue<T>(string key)
        {
            var extra = this[key];
            if (extra is T typed)
                return typed;
            return extra == null ? default : (T)Convert.ChangeType(extra, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
