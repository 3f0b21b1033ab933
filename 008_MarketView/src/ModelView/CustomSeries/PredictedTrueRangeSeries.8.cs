namespace ModelView.CustomSeries
{
    public partial class PredictedTrueRangeSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
    }
}
