/*
 * Marks a bar as no swing, a swing low or a swing high.
 */
namespace Shared
{
    public enum SwingType
    {
        None,
        Low,
        High
    }
}
