/*
 * Declares a view that holds indicators. It can list, add, remove, test and clear them, find one
 * by id, abbreviation or item key, and find an indicator item by item key.
 */
namespace DataModel
{
    public interface IPredictiveView : IView
    {
        #region Indicator helpers

        Indicator[] GetIndicators();

        Indicator GetIndicator(long id);

        bool AddIndicator(Indicator indicator);

        bool RemoveIndicator(Indicator indicator);

        bool HasIndicator(Indicator indicator);

        bool ClearIndicators();

        Indicator GetIndicatorByAbbreviation(string abbreviation);

        Indicator GetIndicatorFromItemKey(string itemKey);

        IndicatorItem GetIndicatorItemFromItemKey(string itemKey);

        #endregion
    }
}
