/*
 * Month, Quarter and Year periods numbered 0, 1 and 2.
 */
namespace ModelView.Features.Correlation
{
    public enum CorrelationPeriod
    {
        Month,
        Quarter,
        Year
    }
}
