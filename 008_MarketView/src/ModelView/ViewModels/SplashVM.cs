using ModelView.Models;
using ModelView.Views.WinUI;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Has no state; it exists only as the splash view's model.
    /// </summary>
    public class SplashVM : ObservableModelBase
    {
        public SplashVM()
        {
        }
    }
}
