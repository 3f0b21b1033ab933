/*
 * Enumerates the operators a grid filter can apply: comparisons, text matches, and top or bottom
 * counts and percentiles. None is the zero value.
 */
using System.Xml.Serialization;

namespace DataModel
{
    public enum GridFilterOperator
    {
        None = 0,
        Equals = 1,
        NotEquals = 2,
        LessThan = 3,
        LessThanOrEqualTo = 4,
        GreaterThan = 5,
        GreaterThanOrEqualTo = 6,
        Contains = 7,
        StartsWith = 8,
        EndsWith = 9,
        Top = 10,
        Bottom = 11,
        TopPercentile = 12,
        BottomPercentile = 13
    }
}
