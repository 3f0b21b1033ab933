namespace ModelView.ViewModels
{
    /// <summary>Merges the flag bits of an item with those of its available counterpart.</summary>
    internal static class StyleHelper
    {
        /// <summary>The bits of keepMask come from current, all other bits from source.</summary>
        public static long Merge(long current, long keepMask, long source) => (current & keepMask) | (source & ~keepMask);
    }
}
