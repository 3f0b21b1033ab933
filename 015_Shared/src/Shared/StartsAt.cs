/*
 * Lists the calendar periods, from Year down to Week, a start can align to.
 */
namespace Shared
{
    public enum StartsAt
    {
        Year,

        Quarter,

        Month,

        Week,
    }
}
