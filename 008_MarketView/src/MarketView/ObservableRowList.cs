/*
 * A list of calculated rows that tells bound views about changes only when NotifyReset is called;
 * Add, Remove and the other List methods raise no notice, so callers change the rows first and
 * then call NotifyReset once.
 */
using ModelView;
using MarketView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MarketView
{
    sealed class ObservableRowList : List<ModelView.Models.CalculatedRow>, System.Collections.Specialized.INotifyCollectionChanged
    {
        public ObservableRowList()
            : base()
        { }

        public ObservableRowList(Int32 a)
            : base(a)
        { }

        public ObservableRowList(IEnumerable<ModelView.Models.CalculatedRow> a)
            : base(a)
        { }

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;


        public void NotifyReset()
        {
            try
            {

                // Copying the handler to a local keeps the null check and the call on the same
                // delegate even if subscribers change in between.
                var a = CollectionChanged;
                if (a == null)
                    return;

                a.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
            }
            catch (Exception d)
            {
                ErrorLogger.Log(d, ResourceStrings.Lookup(128442));
            }
        }
    }
}
