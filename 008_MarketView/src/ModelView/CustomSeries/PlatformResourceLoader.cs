/*
 * Two position enums; TriStatePosition puts a "with Strength" variant after each simple position.
 */
using System.ComponentModel;

namespace ModelView.CustomSeries
{
    public enum TriStatePositionSimple
    {
        Bottom,
        Top,
        Stretch
    }

    /// <summary>
    /// Ordinals differ: Top is 1 in TriStatePositionSimple but 2 here.
    /// </summary>
    public enum TriStatePosition
    {
        Bottom,
        [Description("Bottom with Strength")] BottomWithStrength,
        Top,
        [Description("Top with Strength")]  TopWithStrength,
        Stretch,
        [Description("Stretch with Strength")]  StretchWithStrength
    }
}
