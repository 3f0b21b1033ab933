/*
 * Month, Quarter and Year as 0, 1 and 2, the same order as CorrelationPeriod.
 */
using Infragistics.Windows.Editors;
using ModelView.Helpers;

namespace ModelView.Models.IndicatorPropertiesModel
{
    public enum CorrelationsPeriod
    {
        Month,
        Quarter,
        Year
    }
}
