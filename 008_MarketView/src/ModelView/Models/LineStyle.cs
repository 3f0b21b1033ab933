/*
 * Line size and line type enums; None and Solid are their zero defaults.
 */
namespace ModelView.Models
{
    public enum LineSize
    {
        None,
        Small,
        Medium,
        Large,
        Extra,
        Maximum
    }

    public enum LineType
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        Threshold
    }
}
