using System;

namespace Shared {
  /// <summary>
  /// One bar of a market: prices, volume, time and the predicted values that come with it.
  /// OpenPrice and Open (and the other price pairs) are two names for the same value.
  /// </summary>
  public interface IBar {
    float OpenPrice { get; set; }
    float HighPrice { get; set; }
    float LowPrice { get; set; }
    float ClosePrice { get; set; }
    float Open { get; set; }
    float High { get; set; }
    float Low { get; set; }
    float Close { get; set; }
    float Typical { get; }
    float Volume { get; set; }
    /// <summary>
    /// Volume of the bar before this one; NaN where the bar does not carry it.
    /// </summary>
    float PreviousVolume { get; }
    float OpenInterest { get; set; }

    DateTime StartTime { get; set; }
    DateTime EndTime { get; }
    BarDuration Duration { get; set; }
    /// <summary>
    /// StartTime as minutes since 1970 (BarHelper.ConvertDateToKey).
    /// </summary>
    int Key { get; set; }
    int SymbolId { get; set; }
    /// <summary>
    /// Number of bars merged into this one by BarHelper.Aggregate.
    /// </summary>
    int AggregateCount { get; set; }

    float? PHigh { get; set; }
    float? PLow { get; set; }
    float? PClose { get; set; }
    float? PTypical { get; set; }
    float? PTypical2 { get; set; }
    float? PTypical3 { get; set; }
    float? PStrength { get; set; }
    float? PRelativeStrength { get; set; }

    bool IsLookForward { get; }
    float this[BarField field] { get; }

    /// <summary>
    /// Returns an empty bar of the same type.
    /// </summary>
    IBar New();

    /// <summary>
    /// Copies every value of the given bar into this one.
    /// </summary>
    void Copy(IBar bar);
  }

  /// <summary>
  /// A bar that carries predicted values.
  /// </summary>
  public interface IPredictiveBar : IBar {
  }
}
