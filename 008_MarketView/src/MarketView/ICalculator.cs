namespace MarketView
{
    /// <summary>
    /// Calculates a row's indicator values from the bars the row has loaded.
    /// </summary>
    internal interface ICalculator
    {
        void Calculate(IndicatorRow row);
    }
}
