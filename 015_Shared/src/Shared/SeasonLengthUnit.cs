/*
 * Lists the units in which a season length can be expressed.
 */
namespace Shared
{
    public enum SeasonLengthUnit
    {
        Years,

        Quarters,

        Months,

        Weeks,

        Days,
    }
}
