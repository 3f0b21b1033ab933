using System.Linq;

namespace MarketView
{
    /// <summary>
    /// The charts' resources at exit: the models of the docked views are disposed.
    /// </summary>
    internal static class ChartServices
    {
        internal static void ReleaseResources()
        {
            foreach (var view in ViewManager2.EnumerateDockedViews().ToList())
            {
                view.Dispose();
            }
        }
    }
}
