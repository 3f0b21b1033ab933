/*
 * Declares a public view model that adds nothing to ObservableModelBase.
 */
using ModelView.Models;

namespace ModelView.ViewModels
{
    public class SplashVM : ObservableModelBase
    {
        public SplashVM()
        {
        }
    }
}
