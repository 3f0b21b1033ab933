// Call proxy SingletonHolderNNNN to DataMgr.
using System.Collections.Generic;
using BusinessServer;
using Shared;

namespace MarketView
{
    // Bar durations the data provider offers (ViewManager2).
    internal static class SingletonHolder112 { internal static List<BarDuration> Invoke(DataMgr manager, bool isIntraDay) => manager.GetBarDurations(isIntraDay); }
}
