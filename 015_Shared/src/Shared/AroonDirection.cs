/*
 * Lists the two directions, Down and Up, for Aroon values.
 */
namespace Shared
{
    public enum AroonDirection
    {
        Down,
        Up,
    }
}
