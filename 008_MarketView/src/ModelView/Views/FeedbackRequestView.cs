using System.Windows;
using System.Windows.Controls;

namespace ModelView.Views
{
    /// <summary>
    /// The main window's request for the user's feedback: hidden until opened, closed by its button.
    /// </summary>
    public sealed class FeedbackRequestView : UserControl
    {
        public FeedbackRequestView()
        {
            Visibility = Visibility.Collapsed;
            var closeButton = new Button();
            closeButton.Click += (s, e) => Visibility = Visibility.Collapsed;
            Content = closeButton;
        }

        /// <summary>
        /// True when the user opened the request from the menu rather than the program showing it.
        /// </summary>
        public bool IsOpenedManually { get; private set; }

        public void OpenManually()
        {
            IsOpenedManually = true;
            Visibility = Visibility.Visible;
        }
    }
}
