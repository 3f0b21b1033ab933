/*
 * Button kinds with explicit non-consecutive numbers, e.g. Yes is 6 and Retry is 4.
 */
namespace ModelView.Services
{
    public enum ButtonType
    {
        Custom = 0,
        Ok = 1,
        Yes = 6,
        No = 7,
        Cancel = 2,
        Retry = 4,
        Close = 8
    }
}
