namespace ModelView.Views.Controls.PropertyGrid.Helpers
{
    /// <summary>
    /// Keys of the property grid's editors: Type names the row property that holds the edited value's
    /// type (PropertyEntry.DataType), by which PropertyDataTemplateSelector picks the editor.
    /// </summary>
    public static class PropertyGridEditorFactory
    {
        public const string Type = "DataType";
    }

    /// <summary>The value type of an indicator's options property; the grid gives it the options editor.</summary>
    public sealed class Options
    {
    }

    /// <summary>The value type of a candlestick-pattern options property; the grid gives it its own editor.</summary>
    public sealed class CandlestickOptions
    {
    }
}
