namespace DataModel
{
    /// <summary>
    /// A history grid as it is kept in a template.
    /// </summary>
    public interface IHistoryGridTemplateView : ISerializableView
    {
    }
}
