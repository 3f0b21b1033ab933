/*
 * Five levels numbered from Unknown at 0 to Excellent at 4.
 */
namespace ModelView.Models
{
    public enum ConfidenceLevel
    {
        Unknown,
        Low,
        Neutral,
        High,
        Excellent

    }
}
