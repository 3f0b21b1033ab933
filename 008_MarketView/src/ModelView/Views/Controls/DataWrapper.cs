namespace ModelView.Views.Controls
{
    /// <summary>
    /// The drag payload of a tree drag that no listener filled: it carries nothing.
    /// </summary>
    internal sealed class DataWrapper
    {
    }
}
