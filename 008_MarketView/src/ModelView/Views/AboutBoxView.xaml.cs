using System.Windows;
using MarketView;
using Utility.Logging;

namespace ModelView.Views
{
    /// <summary>
    /// The about box: the program's name in the title and its version, each in the format of the
    /// UiStrings resource (the plain value where the resource holds no format).
    /// </summary>
    public partial class AboutBoxView : Window
    {
        public AboutBoxView()
        {
            InitializeComponent();
            Title = string.Format(UiStrings.AboutBoxTitleFormat ?? "{0}", Reflection.GetApplicationMarketingName());
            VersionText.Text = string.Format(UiStrings.AboutBoxVersionFormat ?? "{0}", Reflection.GetApplicationMarketingVersion());
        }
    }
}
