/*
 * Bundles a market's bars with its earnings records and option data; EarningDataItem and
 * MarketOptionDataItem are plain holders, and a BarsData counts as empty when it has no bars,
 * whatever its earnings hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Shared {
  public class EarningDataItem {
    public int SymbolId { get; set; }
    public DateTime ReportDate { get; set; }
    public DateTime? PeriodEndDate { get; set; }
    public float? Estimate { get; set; }
    public float? EPS { get; set; }
    public float? LastYearEPS { get; set; }
    public int? LateLastFlag { get; set; }
    public string SourceFlag { get; set; }
    public string TimeOfDayCode { get; set; }
    public float? AIEarningIndex { get; set; }

    /// <summary>
    /// Nullable values that are null format as empty text, e.g. "/1.2" when there is no Estimate.
    /// </summary>
    public override string ToString() {
      return string.Format("{0} {1} {2} {3}/{4} {5}", base.ToString(), SymbolId, ReportDate, Estimate, EPS, AIEarningIndex);
    }
  }

  public class MarketOptionDataItem {
    public float? IV { get; set; }
    public float? IVRank { get; set; }
    public float? IVPercentile { get; set; }
    public DateTime? ExpDate { get; set; }
  }

  public class BarsData {
    public BarsData() {
    }

    /// <summary>
    /// Copies bars into a new list, so bars must not be null; a null earnings leaves EarningsData
    /// null instead of empty, and optionData is kept by reference.
    /// </summary>
    public BarsData(IEnumerable<IBar> bars, IEnumerable<EarningDataItem> earnings, MarketOptionDataItem optionData) {
      Bars = bars.ToList();
      EarningsData = earnings?.ToList();
      OptionData = optionData;
    }

    public MarketOptionDataItem OptionData { get; set; }
    public List<IBar> Bars { get; private set; } = new List<IBar>();
    public List<EarningDataItem> EarningsData { get; } = new List<EarningDataItem>();

    public bool IsEmpty() {
      return Bars.Count == 0;
    }
  }
}
