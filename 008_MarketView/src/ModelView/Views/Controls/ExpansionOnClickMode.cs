/*
 * Choices for how a control reacts to a click in terms of expanding and contracting.
 */
namespace ModelView.Views.Controls
{
    public enum ExpansionOnClickMode
    {
        None,
        ExpandOnly,
        ExpandAndContract
    }
}
