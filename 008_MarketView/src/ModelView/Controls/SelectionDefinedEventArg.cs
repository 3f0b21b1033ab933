/*
 * Carries a term string and an untyped selection object as event data, both fixed at construction.
 */
using System;

namespace ModelView.Controls
{
    public class SelectionDefinedEventArg : EventArgs
    {
        readonly string _term;
        readonly object _selection;

        public SelectionDefinedEventArg(string term, object selection)
        {
            _term = term;
            _selection = selection;
        }

        public string Term => _term;

        public object Selection => _selection;
    }
}
