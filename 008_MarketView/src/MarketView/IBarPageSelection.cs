namespace MarketView
{
    /// <summary>
    /// A view model shown in its own pane (a chart, a grid or a tiled tab): the panes and the open
    /// views list find, show and close views through it, and dispose it when its pane closes.
    /// </summary>
    internal interface IBarPageSelection : System.IDisposable
    {
    }
}
