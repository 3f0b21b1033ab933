/*
 * Declares copying a view's state into another IView.
 */
namespace DataModel
{
    public interface ICloneableView
    {
        void CopyTo(IView view);
    }
}
