/*
 * Wraps a display text and a fixed value as an option whose selection and text raise change
 * notifications.
 */
using System;

namespace MarketView
{
    internal sealed class SelectableOption : ObservableViewModel
    {
        private bool selected;
        private string text;

        /// <summary>
        /// Assigns the backing field directly, so construction raises no notification; Selected
        /// starts false.
        /// </summary>
        public SelectableOption(string txt, Object v)
        {
            this.text = txt;
            this.Value = v;
        }

        public bool Selected
        {
            get { return selected; }
            set { SetProperty(ref selected, value); }
        }
        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value); }
        }
        public object Value { get; private set; }
    }
}
