/*
 * Odd year spans from 5 to 25 in steps of two, each member's value equal to its year count.
 */
using System.ComponentModel;

namespace ModelView.Models
{
    public enum TrueRangeYears
    {
        /// <summary>
        /// Description attributes hold labels such as "5 Years" that match each value.
        /// </summary>
        [Description("5 Years")] Years5 = 5,
        [Description("7 Years")] Years7 = 7,
        [Description("9 Years")] Years9 = 9,
        [Description("11 Years")] Years11 = 11,
        [Description("13 Years")] Years13 = 13,
        [Description("15 Years")] Years15 = 15,
        [Description("17 Years")] Years17 = 17,
        [Description("19 Years")] Years19 = 19,
        [Description("21 Years")] Years21 = 21,
        [Description("23 Years")] Years23 = 23,
        [Description("25 Years")] Years25 = 25
    }
}
