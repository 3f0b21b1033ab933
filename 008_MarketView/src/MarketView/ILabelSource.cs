namespace MarketView
{
    /// <summary>
    /// A view that can name itself in a caption (a chart gives its symbol and market name).
    /// </summary>
    internal interface ILabelSource
    {
        string GetLabel();
    }
}
