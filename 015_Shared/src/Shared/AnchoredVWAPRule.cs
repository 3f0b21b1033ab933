/*
 * Lists the periods an anchored VWAP can start from; every member but YearToDate carries a
 * Description label.
 */
using System.ComponentModel;

namespace Shared
{
    public enum AnchoredVWAPRule
    {
        [Description("Prior Month")] Month,

        [Description("Prior Quarter")] Quarter,

        [Description("Prior 6 Months")] SixMonths,

        [Description("Prior Year")] Year,

        YearToDate
    }
}
