/*
 * Declares two enums for mobile clients, each with None as zero. The first lists contract kinds:
 * equity, forex, and cash, contract or continuous futures. The second lists display factors as
 * fractions from halves to two-hundred-fifty-sixths, decimal places from tenths to millionths,
 * whole numbers, hundreds, thousands and two mixed thirty-second forms.
 */
using AcSys = System.IO;
using System.Security.Cryptography;
using Wcf = System.Runtime.Serialization;
using System.Linq.Expressions;


namespace DataModel
{
    public enum MobileContractTypes
    {
        None = 0,
        Equity = 1,
        Forex = 2,
        FutureCash = 3,
        FutureContract = 4,
        FutureContinuous = 5
    }

    public enum MobileDisplayFactor
    {
        None = 0,
        Quarters = 1,
        Halves = 2,
        ThirtySecondthsAndQuarters = 3,
        TwoFiftySixths = 4,
        OneTwentyEights = 5,
        SixtyFourths = 6,
        ThirtySecondths = 7,
        Sixteenths = 8,
        Eights = 9,
        WholeNumber = 10,
        Tenths = 11,
        Hundredths = 12,
        Thousandths = 13,
        TenThousandths = 14,
        HundredThousandths = 15,
        Millionths = 16,
        Hundreds = 17,
        Thousands = 18,
        ThirtySecondsAndHalves = 19
    }
}
