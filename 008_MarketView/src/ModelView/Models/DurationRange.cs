using System;
using System.Linq;

using DataModel;
using MarketView;
using Shared;

namespace ModelView.Models {
  // time line range, duration corresponds to the entity.
  public class DurationRange {
    public DurationRange(BarDuration duration, BarRange range, DateTime customDateFrom, DateTime customDateTo, int lookForward,
      bool isCustomDateToNow) {
      Duration = duration;
      Range = range;
      CustomDateFrom = customDateFrom;
      CustomDateTo = customDateTo;
      IsCustomDateToNow = isCustomDateToNow;
      LookForward = lookForward;
      }

    /// <summary>
    /// Defaults give a daily chart with no custom dates and no look forward.
    /// </summary>
    public DurationRange() : this(BarDuration.Day, BarRange.Day1, DateTime.MinValue, DateTime.MinValue, 0, false) { }

    public DateTime DataBegin {
      // if range is all then start at the base start date, else go back from now
      get {
        // Only Custom loads from the entity's base start date; every other range counts back
        // from the current time, so the begin moves as time moves.
        return Range != BarRange.Custom ? CreateDateTimeRange(Duration, Range, null, DateTime.Now)
          : DataModel.Entity.BaseStartDate;
        }
      }

    public DateTime DataEnd {
      // Read on each access, so DataBegin and DataEnd can differ if the clock moves between reads.
      get { return DateTime.Now; }
      }

    /// <summary>
    /// The start of a range that ends at endTime; a Custom range keeps startTime.
    /// </summary>
    public static DateTime CreateDateTimeRange(BarDuration duration, BarRange range, DateTime? startTime, DateTime endTime) {
      return BarHelper.GetRangeStartTime(duration, range, startTime, endTime);
      }

    public BarDuration Duration { get; private set; }
    public BarRange Range { get; private set; }

    public DateTime CustomDateFrom { get; private set; }
    public DateTime CustomDateTo { get; private set; }
    public bool IsCustomDateToNow { get; private set; }

    public int LookForward { get; private set; }
    }
  }
