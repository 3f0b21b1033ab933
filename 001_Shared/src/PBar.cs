using System;

namespace Shared {
  /// <summary>
  /// The bar the program stores and computes with. StartTime is held as its Key (minutes since
  /// 1970), the way the bars cache stores it.
  /// </summary>
  public class PBar : IPredictiveBar {
    /// <summary>
    /// Marks a bar that starts a stored range in the bars cache.
    /// </summary>
    public enum RangeMark : byte {
      None,
      Start,
    }

    public PBar() {
    }

    public PBar(PBar bar) {
      Copy(bar);
      Mark = bar.Mark;
    }

    public RangeMark Mark { get; set; }

    public float OpenPrice { get; set; }
    public float HighPrice { get; set; }
    public float LowPrice { get; set; }
    public float ClosePrice { get; set; }
    public float Open { get => OpenPrice; set => OpenPrice = value; }
    public float High { get => HighPrice; set => HighPrice = value; }
    public float Low { get => LowPrice; set => LowPrice = value; }
    public float Close { get => ClosePrice; set => ClosePrice = value; }
    public float Typical => (HighPrice + LowPrice + ClosePrice) / 3;
    public float Volume { get; set; }
    public float PreviousVolume { get; set; } = float.NaN;
    public float OpenInterest { get; set; }

    public int Key { get; set; }
    public DateTime StartTime {
      get => BarHelper.ConvertKeyToDate(Key);
      set => Key = value == DateTime.MinValue ? 0 : BarHelper.ConvertDateToKey(value);
    }
    public DateTime EndTime => BarHelper.GetEndTime(Duration, StartTime);
    public BarDuration Duration { get; set; }
    public int SymbolId { get; set; }
    public int AggregateCount { get; set; }

    public float? PHigh { get; set; }
    public float? PLow { get; set; }
    float? pClose;
    public float? PClose { get => pClose ?? 3 * PTypical - PHigh - PLow; set => pClose = value; }
    public float? PTypical { get; set; }
    public float? PTypical2 { get; set; }
    public float? PTypical3 { get; set; }
    public float? PStrength { get; set; }
    public float? PRelativeStrength { get; set; }

    public virtual bool IsLookForward => false;

    /// <summary>
    /// Fundamental values of the bar's period; NaN where the bar has none.
    /// </summary>
    public float AcquisitionsPerShare { get; set; } = float.NaN;
    public float DebtCashRatio { get; set; } = float.NaN;

    /// <summary>
    /// The bar's arbitrage basis as a percent change: above zero a premium, below zero a
    /// discount; NaN where the bar has none.
    /// </summary>
    public float PChArbBasis { get; set; } = float.NaN;

    public float this[BarField field] {
      get => this.GetValue(field);
      set => SetBarFloatField(field, value);
    }

    public virtual IBar New() {
      return new PBar();
    }

    public void Copy(IBar bar) {
      OpenPrice = bar.OpenPrice;
      HighPrice = bar.HighPrice;
      LowPrice = bar.LowPrice;
      ClosePrice = bar.ClosePrice;
      Volume = bar.Volume;
      OpenInterest = bar.OpenInterest;
      Key = bar.Key;
      Duration = bar.Duration;
      SymbolId = bar.SymbolId;
      AggregateCount = bar.AggregateCount;
      PHigh = bar.PHigh;
      PLow = bar.PLow;
      PClose = bar.PClose;
      PTypical = bar.PTypical;
      PTypical2 = bar.PTypical2;
      PTypical3 = bar.PTypical3;
      PStrength = bar.PStrength;
      PRelativeStrength = bar.PRelativeStrength;
    }

    /// <summary>
    /// Sets a stored field; computed fields (Typical, Range, ...) cannot be set.
    /// </summary>
    public void SetBarFloatField(BarField field, float value) {
      switch (field) {
        case BarField.Open: OpenPrice = value; break;
        case BarField.High: HighPrice = value; break;
        case BarField.Low: LowPrice = value; break;
        case BarField.Close: ClosePrice = value; break;
        case BarField.Volume: Volume = value; break;
        case BarField.OpenInterest: OpenInterest = value; break;
        case BarField.PHigh: PHigh = value; break;
        case BarField.PLow: PLow = value; break;
        case BarField.PClose: PClose = value; break;
        case BarField.PTypical: PTypical = value; break;
        case BarField.PTypical2: PTypical2 = value; break;
        case BarField.PTypical3: PTypical3 = value; break;
        case BarField.PStrength: PStrength = value; break;
        case BarField.PRelativeStrength: PRelativeStrength = value; break;
        case BarField.AcquisitionsPerShare: AcquisitionsPerShare = value; break;
        case BarField.DebtCashRatio: DebtCashRatio = value; break;
        default: throw new ArgumentException(field.ToString());
      }
    }
  }
}
