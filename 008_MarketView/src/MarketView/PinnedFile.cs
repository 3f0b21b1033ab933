namespace MarketView
{
    /// <summary>
    /// A recent document and whether it is pinned to open at startup.
    /// </summary>
    internal sealed class PinnedFile
    {
        public PinnedFile(string fileName, bool isPinned)
        {
            FileName = fileName;
            IsPinned = isPinned;
        }

        public string FileName { get; }

        public bool IsPinned { get; }
    }
}
