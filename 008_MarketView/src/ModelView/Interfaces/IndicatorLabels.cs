namespace ModelView.Interfaces
{
    /// <summary>
    /// An indicator's label on a chart's price axis, for a value that stays as calculated.
    /// </summary>
    public interface IStaticIndicator
    {
    }

    /// <summary>
    /// An indicator's label on a chart's price axis, for a value that follows the latest bar.
    /// </summary>
    public interface IDynamicIndicator
    {
    }
}
