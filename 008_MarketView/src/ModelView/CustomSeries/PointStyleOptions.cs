/*
 * Point styles Spot, Arrow and None; Spot is the zero default.
 */
namespace ModelView.CustomSeries
{
    public enum PointStyleOptions
    {
        Spot,
        Arrow,
        None
    }
}
