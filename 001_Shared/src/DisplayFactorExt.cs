using Utility.Helpers;

namespace Shared {
  public static class DisplayFactorExt {
    /// Returns true if this DisplayFactor type can be compared to other 
    /// precisions by seeing which as a higher precision potential
    public static bool IsComparableByPrecision(this DisplayFactor factor) {
      return factor.In(
        DisplayFactor.WholeNumber,
        DisplayFactor.Tenths,
        DisplayFactor.Hundredths,
        DisplayFactor.Thousandths,
        DisplayFactor.TenThousandths, 
        DisplayFactor.HundredThousandths,
        DisplayFactor.Millionths,
        DisplayFactor.Hundreds,
        DisplayFactor.Thousands);
    }

    /// Returns a integer that represents how precise this DisplayFactor
    /// value is... for comparison purposes.
    public static int Precision(this DisplayFactor factor) {
      switch (factor) {
        case DisplayFactor.Thousands:
          return 1;
        case DisplayFactor.Hundreds:
          return 2;
        case DisplayFactor.WholeNumber:
          return 3;
        case DisplayFactor.Tenths:
          return 4;
        case DisplayFactor.Hundredths:
          return 5;
        case DisplayFactor.Thousandths:
          return 6;
        case DisplayFactor.TenThousandths:
          return 7;
        case DisplayFactor.HundredThousandths:
          return 8;
        case DisplayFactor.Millionths:
          return 9;
        default:
          return 0;
      }
    }
  }
}
