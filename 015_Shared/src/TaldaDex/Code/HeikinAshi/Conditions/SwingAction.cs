/*
 * Lists how a new swing compares with the last one of its kind; TrendCondition feeds these to
 * TrendStateMachine.
 */
namespace TaldaDex.Code.HeikinAshi.Conditions
{
    public enum SwingAction
    {
        NoSwing,
        HigherHigh,
        LowerHigh,
        HigherLow,
        LowerLow
    }
}
