namespace ModelView.Models
{
    /// <summary>
    /// The predicted range trend value (FastMathCompound "PRangeTrend"): a bit mask, 1 when the
    /// predicted low is below the low, 2 when the predicted high is above the high.
    /// </summary>
    public enum PRangeTrend
    {
        None = 0,
        Down = 1,
        Up = 2,
        Both = 3,
    }
}
