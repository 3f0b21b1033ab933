/*
 * Line color item for indicator lines that adds nothing to its base and passes all arguments
 * straight through.
 */
using BusinessServer;
using DataModel;
using ModelView.Models;
using System.Windows;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class IndicatorLineItem : LineColorItem
    {
        public IndicatorLineItem(ViewIndicator indicator, ViewIndicatorItem item, DataModel.Line line, Style contextMenu) : base(indicator, item, line, contextMenu)
        {
        }
    }
}
