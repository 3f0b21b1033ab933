namespace MarketView
{
    /// <summary>
    /// A chart's custom line as an entry of the chart's settings form.
    /// </summary>
    internal sealed class CustomLineWrapper
    {
        public string Name { get; set; }

        public CustomLine2 Line { get; set; }
    }
}
