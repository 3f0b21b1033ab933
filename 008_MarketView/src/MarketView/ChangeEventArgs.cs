using System;
using System.Collections.ObjectModel;

namespace MarketView
{
    /// <summary>
    /// What the property grid shows after a change: one node per object, with its properties.
    /// </summary>
    internal sealed class ChangeEventArgs : EventArgs
    {
        public ObservableCollection<ObjectNode> PObjects { get; } = new ObservableCollection<ObjectNode>();
    }
}
