/*
 * Three history modes; None is zero and therefore the default value.
 */
namespace ModelView.Controls
{
    public enum KeepHistoryMode
    {
        None,
        Internal,
        External
    }
}
