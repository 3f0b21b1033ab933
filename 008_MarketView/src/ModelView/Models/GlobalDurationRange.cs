/*
 * Holds one process-wide DurationRange of bar duration, range, custom dates and look-forward,
 * seeded from application settings when the type is first used. Readers get current values through
 * the static properties, or a separate object through Snapshot. SetRange replaces the stored range
 * unless the request matches it. It then writes duration, range, custom dates and the to-now flag
 * back into Settings.Default. LookForward lives only in memory and starts at 0 on each load.
 */
namespace ModelView.Models
{
  using System;
  using Shared;
  
  public static class GlobalDurationRange
  {
    /// <summary>
    /// Replaced as a whole by SetRange, never changed in place, and read by every getter.
    /// </summary>
    private static DurationRange settingsDurationRange;
    
    static GlobalDurationRange()
    {
      BarDuration barDuration;
      barDuration = BarDuration.Day;
      // Saved values that are missing or no longer name a defined member fall back to Day and
      // Year1 instead of failing the type initializer.
      if (Properties.Settings.Default.GlobalBarDuration != null && Enum.IsDefined(typeof (BarDuration), Properties.Settings.Default.GlobalBarDuration))
        barDuration = (BarDuration) Enum.Parse(typeof (BarDuration), Properties.Settings.Default.GlobalBarDuration);
      BarRange barRange;
      barRange = BarRange.Year1;
      if (Properties.Settings.Default.GlobalBarRange != null && Enum.IsDefined(typeof (BarRange), Properties.Settings.Default.GlobalBarRange))
        barRange = (BarRange) Enum.Parse(typeof (BarRange), Properties.Settings.Default.GlobalBarRange);
      // Non-custom ranges span from BaseStartDate to today. Only Custom reads the saved dates and
      // the to-now flag.
      DateTime dateFrom;
      dateFrom = DataModel.Entity.BaseStartDate;
      DateTime dateTo;
      dateTo = DateTime.Today;
      bool isToNow;
      isToNow = false;
      if (barRange == BarRange.Custom)
      {
        dateFrom = Properties.Settings.Default.GlobalCustomDateFrom;
        dateTo = Properties.Settings.Default.GlobalCustomDateTo;
        isToNow = Properties.Settings.Default.GlobalIsCustomDateToNow;
      }
      // Look-forward starts at 0 because it is not read from settings.
      GlobalDurationRange.settingsDurationRange = new DurationRange(barDuration, barRange, dateFrom, dateTo, 0, isToNow);
    }

    public static BarDuration Duration
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.Duration;
      }
    }
    
    public static BarRange Range
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.Range;
      }
    }
    
    public static DateTime CustomDateFrom
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.CustomDateFrom;
      }
    }
    
    public static DateTime CustomDateTo
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.CustomDateTo;
      }
    }
    
    public static int LookForward
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.LookForward;
      }
    }
    
    public static DateTime DataBegin
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.DataBegin;
      }
    }
    
    public static DateTime DataEnd
    {
      get
      {
        return GlobalDurationRange.settingsDurationRange.DataEnd;
      }
    }

    /// <summary>
    /// A null lookForward or isCustomDateToNow keeps the current stored value.
    /// </summary>
    internal static void SetRange(BarDuration duration, BarRange range, DateTime customDateFrom, DateTime customDateTo, int? lookForward, bool? isCustomDateToNow)
    {
      // Custom dates are compared only when range is Custom. An int compared with a null int? is
      // false, so a call with lookForward null never returns early. For example, with Day and
      // Year1 stored, SetRange(Day, Year1, ..., null, null) still rebuilds the range and rewrites
      // settings. isCustomDateToNow is not compared, so a call that differs only in that flag
      // returns early.
      if (GlobalDurationRange.settingsDurationRange.Duration == duration
          && GlobalDurationRange.settingsDurationRange.Range == range
          && GlobalDurationRange.settingsDurationRange.LookForward == lookForward
          && (range != BarRange.Custom || GlobalDurationRange.settingsDurationRange.CustomDateFrom == customDateFrom && GlobalDurationRange.settingsDurationRange.CustomDateTo == customDateTo))
        return;
      // As in the static constructor, non-custom ranges ignore the passed dates and use
      // BaseStartDate through today.
      DateTime dateFrom = range == BarRange.Custom ? customDateFrom : DataModel.Entity.BaseStartDate;
      DateTime dateTo = range == BarRange.Custom ? customDateTo : DateTime.Today;
      int forward = lookForward ?? GlobalDurationRange.settingsDurationRange.LookForward;
      bool toNow = isCustomDateToNow ?? GlobalDurationRange.settingsDurationRange.IsCustomDateToNow;
      GlobalDurationRange.settingsDurationRange = new DurationRange(duration, range, dateFrom, dateTo, forward, toNow);
      // Enums are stored by name, which the Enum.IsDefined and Enum.Parse checks on load expect.
      // LookForward is not written.
      Properties.Settings.Default.GlobalBarDuration = GlobalDurationRange.settingsDurationRange.Duration.ToString();
      Properties.Settings.Default.GlobalBarRange = GlobalDurationRange.settingsDurationRange.Range.ToString();
      Properties.Settings.Default.GlobalIsCustomDateToNow = GlobalDurationRange.settingsDurationRange.IsCustomDateToNow;
      Properties.Settings.Default.GlobalCustomDateFrom = GlobalDurationRange.settingsDurationRange.CustomDateFrom;
      Properties.Settings.Default.GlobalCustomDateTo = GlobalDurationRange.settingsDurationRange.CustomDateTo;
    }

    internal static DurationRange Snapshot()
    {
      // Builds a new DurationRange from the stored fields, so the caller never receives the stored
      // instance itself.
      return new DurationRange(GlobalDurationRange.settingsDurationRange.Duration, GlobalDurationRange.settingsDurationRange.Range, GlobalDurationRange.settingsDurationRange.CustomDateFrom, GlobalDurationRange.settingsDurationRange.CustomDateTo, GlobalDurationRange.settingsDurationRange.LookForward, GlobalDurationRange.settingsDurationRange.IsCustomDateToNow);
    }
  }
}
