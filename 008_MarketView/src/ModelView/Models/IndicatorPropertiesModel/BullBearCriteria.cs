/*
 * Two criteria, PMALong (0) and TripleCrossLong (1); only PMALong has a Description.
 */
using System.ComponentModel;

namespace ModelView.Models.IndicatorPropertiesModel
{
    public enum BullBearCriteria
    {
        [Description("Long PMA")] PMALong,
        TripleCrossLong
    }
}
