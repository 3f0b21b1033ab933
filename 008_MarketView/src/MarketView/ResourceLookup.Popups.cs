using System.Windows.Controls.Primitives;

namespace MarketView
{
    internal static partial class ResourceLookup
    {
        internal static Popup GetLicenseStatusPopup(ModelView.Views.MainView mainView)
        {
            return mainView.GetResource(ResourceStrings.Lookup(14861)) as Popup;
        }
    }
}
