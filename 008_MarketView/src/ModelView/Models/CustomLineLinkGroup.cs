/*
 * Seven link-group values, with None at zero and hence the default.
 */
namespace ModelView.Models
{
    public enum CustomLineLinkGroup
    {
        None,
        Open,
        High,
        Low,
        Close,
        PHigh,
        PLow

    }
}
