using System;
using System.Collections.Generic;

namespace Shared {
  /// <summary>
  /// An exchange's trading hours and holidays, as BarHelper needs them to step over non-trading
  /// time.
  /// </summary>
  public interface IExchange {
    string Name { get; }
    string Description { get; }
    string Abbreviation { get; }
    string Hours { get; }
    string Url { get; }
    string CalendarUrl { get; }
    float GMTOffset { get; }
    IEnumerable<DateTime> Holidays { get; }
    TimeSpan BeginTrading { get; }
    TimeSpan EndTrading { get; }
    bool Is24_7 { get; }
  }
}
