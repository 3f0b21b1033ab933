namespace DataModel
{
    /// <summary>
    /// Kinds of market tree node that rollover settings are stored for; the values are the
    /// bytes used as the first half of a rollover key.
    /// </summary>
    public enum NodesTypes : byte
    {
        PortfolioNode = 0,
        Category = 1,
        Market = 2
    }
}
