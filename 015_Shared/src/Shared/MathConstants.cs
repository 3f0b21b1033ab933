namespace Shared
{
    /// <summary>
    /// Named numbers used by the Vince indicators.
    /// </summary>
    internal static class MathConstants
    {
        public const int zero_integer = 0;
        public const float zeroValue = 0f;
        public const int two = 2;
    }

    /// <summary>
    /// Named numbers the Vince indicators compare and index with.
    /// </summary>
    internal static class ComparisonTypes
    {
        public const int zero = 0;
        public const int zero_integer = 0;
        public const int one_integer = 1;
        public const float zeroValue = 0f;
    }
}
