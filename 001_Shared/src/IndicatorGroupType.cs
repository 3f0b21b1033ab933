using System.Collections.Generic;

namespace Shared {
  /// <summary>
  /// Indicator groups, as stored in the product database (GroupType column). Values from 10000 up
  /// are specialized groups.
  /// </summary>
  public enum IndicatorGroupType {
    None = 0,
    Price,
    Predictive,
    IntelliScan,
    Other,
    Pivots,
    Other2,
    Williams,
    Schwager,
    Vince,
    Person,
    TraderGPS,
    Seasonal,
    Oscillators,
    Fundamental,
    Calculated,
    Undefined,
    Gauges,
    AICore = 10000,
    FxRates,
  }

  public static class IndicatorGroupTypeExt {
    /// <summary>
    /// Gauges, and any value of 10000 or more, are treated as specialized groups.
    /// </summary>
    public static bool IsSpecialized(this IndicatorGroupType value) {
      return value == IndicatorGroupType.Gauges ||
             (int)value >= 10000;
    }
  }

  public static class IndicatorGroupTypesOrdered {
    public static IEnumerable<IndicatorGroupType> Get() {
      return mOrdered;
    }

    /// <summary>
    /// Display order of the groups; None must stay first because it is the default meaning no
    /// grouping.
    /// </summary>
    private static readonly IndicatorGroupType[] mOrdered = {
      IndicatorGroupType.None, // first item should always be None... it is the default for no grouping
      IndicatorGroupType.Price,
      IndicatorGroupType.Predictive,
      IndicatorGroupType.IntelliScan,
      IndicatorGroupType.Other,
      IndicatorGroupType.Pivots,
      IndicatorGroupType.Other2,
      IndicatorGroupType.Williams,
      IndicatorGroupType.Schwager,
      IndicatorGroupType.Vince,
      IndicatorGroupType.Person,
      IndicatorGroupType.TraderGPS,
      IndicatorGroupType.Seasonal,
    };
  }
}
