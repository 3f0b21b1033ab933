namespace Shared.Code;

using Utility.Helpers;

internal class DaysAboveBelowCounter
{
    /// <summary>
    /// The lower threshold, which defines a transition from "below" situation to "not below"
    /// </summary>
    public float LowerThreshold { get; set; } = 20;

    /// <summary>
    /// The upper threshold, which defines a transition from "above" situation to "not above"
    /// </summary>
    public float UpperThreshold { get; set; } = 80;

    /// <summary>
    /// Count days above and below for a series of values
    /// </summary>
    /// <param name="values">sequence of values, where each is a period awarded a count of days in the above and below states</param>
    /// <returns>two arrays, daysSinceAbove and DaysSinceBelow</returns>
    public (float[] daysAbove, float[] daysBelow) CountValuesAboveBelow(float[] values)
    {
        if (values.IsNone())
        {
            return (null, null);
        }

        // only work on non erroneous values.
        var daysSinceAbove = ValueHelper.AsArray(float.NaN, values.Length);
        var daysSinceBelow = ValueHelper.AsArray(float.NaN, values.Length);
        var daysSinceAboveCurrent = float.NaN;
        var daysSinceBelowCurrent = float.NaN;

        values.ForEach((value, index) =>
        {
            // A value equal to a threshold counts as a crossing and resets that counter to 0.
            if (value >= UpperThreshold)
            {
                daysSinceAboveCurrent = 0;
                daysSinceAbove[index] = 0;
            }
            else
            {
                // The counters start as NaN, so each stays NaN until its first crossing.
                daysSinceAbove[index] = ++daysSinceAboveCurrent;
            }

            if (value <= LowerThreshold)
            {
                daysSinceBelow[index] = 0;
                daysSinceBelowCurrent = 0;
            }
            else
            {
                daysSinceBelow[index] = ++daysSinceBelowCurrent;
            }
        });

        return (daysSinceAbove, daysSinceBelow);
    }
}
