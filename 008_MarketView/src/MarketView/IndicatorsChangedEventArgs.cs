using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using ModelView.Models;

namespace MarketView
{
    /// <summary>
    /// How a change of a view's indicators shows in its grid: all fields again (Reset), the fields
    /// of an added indicator (Expanded), or a removed indicator's fields hidden (Collapsed).
    /// </summary>
    internal enum ViewMode
    {
        Reset,
        Expanded,
        Collapsed
    }

    internal sealed class IndicatorsChangedEventArgs : EventArgs
    {
        public IndicatorsChangedEventArgs(ViewMode action, ViewIndicator affected)
        {
            Action = action;
            Affected = affected;
        }

        public ViewMode Action { get; }

        /// <summary>
        /// The indicator added or removed; null for Reset.
        /// </summary>
        public ViewIndicator Affected { get; }
    }

    /// <summary>
    /// Reports the changes of a model's indicator collection as IndicatorsChangedEventArgs, one per
    /// indicator added or removed.
    /// </summary>
    internal static class IndicatorsChangedSubscriptions
    {
        private static readonly Dictionary<(BaseModel, EventHandler<IndicatorsChangedEventArgs>), NotifyCollectionChangedEventHandler> handlers =
            new Dictionary<(BaseModel, EventHandler<IndicatorsChangedEventArgs>), NotifyCollectionChangedEventHandler>();

        public static void SubscribeIndicatorsChanged(this BaseModel model, EventHandler<IndicatorsChangedEventArgs> handler)
        {
            if (!(model.Indicators is INotifyCollectionChanged indicators) || handlers.ContainsKey((model, handler)))
                return;
            NotifyCollectionChangedEventHandler translate = (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    handler(model, new IndicatorsChangedEventArgs(ViewMode.Reset, null));
                foreach (var removed in e.OldItems?.OfType<ViewIndicator>() ?? Enumerable.Empty<ViewIndicator>())
                    handler(model, new IndicatorsChangedEventArgs(ViewMode.Collapsed, removed));
                foreach (var added in e.NewItems?.OfType<ViewIndicator>() ?? Enumerable.Empty<ViewIndicator>())
                    handler(model, new IndicatorsChangedEventArgs(ViewMode.Expanded, added));
            };
            handlers[(model, handler)] = translate;
            indicators.CollectionChanged += translate;
        }

        public static void UnSubscribeIndicatorsChanged(this BaseModel model, EventHandler<IndicatorsChangedEventArgs> handler)
        {
            if (model.Indicators is INotifyCollectionChanged indicators && handlers.TryGetValue((model, handler), out var translate))
            {
                indicators.CollectionChanged -= translate;
                handlers.Remove((model, handler));
            }
        }
    }
}
