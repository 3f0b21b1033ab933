/*
 * Lists moving average kinds, with None as the zero value.
 */
namespace Shared
{
    public enum MovingAverageType
    {
        None,

        DoubleExponential,

        Exponential,

        Simple,
    }
}
