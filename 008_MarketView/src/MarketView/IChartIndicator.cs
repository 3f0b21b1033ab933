/*
 * Declares what a chart indicator exposes: identifying text and ids, its axis, its owning chart
 * tab, settable placement and size, its items and two yes-or-no checks, and it extends
 * INotifyPropertyChanged for change notifications.
 */
using ModelView.Models;
using Shared;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MarketView
{
    internal interface IChartIndicator : INotifyPropertyChanged
    {
        String Abbreviation { get; }
        String BaseAbbreviation { get; }
        String Label { get; }
        long AbbreviationHash { get; }
        AxisType Axis { get; }
        long IndicatorId { get; }

        ViewIndicator GetViewIndicator();

        IChartTab ViewModel { get; }
        PositionCriteria PositionCriteria { get; set; }
        Double PositionX { get; set; }
        Double PositionY { get; set; }
        /// <summary>
        /// ObservableCollection raises change notifications when items are added or removed.
        /// </summary>
        ObservableCollection<ViewIndicatorItem> IndicatorItems { get; }
        Boolean ShowArrows { get; set; }
        SizeCriteria SizeCriteria { get; set; }
        ViewIndicator Parent { get; }

        Boolean IsAICore();

        Boolean IsAIMomentum();
    }
}
