/*
 * Lists the periods Fibonacci levels can be based on, including Auto.
 */
namespace Shared
{
    public enum FibonacciPeriod
    {
        Week,
        Month,
        Quarter,
        Auto,
    }
}
