/*
 * Declares a lookup that resolves a numeric column id to a DataModel.Column.
 */
namespace MarketView
{
    internal interface IColumnLocator
    {
        DataModel.Column FindColumn(long columnId);
    }
}
