/*
 * Contract for an indicator host that exposes its indicator and a settable position, raises a
 * resize event, and accepts a last-update time.
 */
namespace MarketView
{
    using ModelView.Models;
    using Shared;
    using System;

    internal interface IIndicatorHost
    {
        ViewIndicator Indicator { get; }

        event EventHandler ElementsResized;

        void SetLastUpdate(DateTime lastUpdate);

        PositionCriteria ActualPosition { get; set; }
    }
}
