using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace ModelView.Services
{
    /// <summary>
    /// A modal message box whose text is followed by a link.
    /// </summary>
    internal static class MessageBoxCustom
    {
        internal static void ShowMessageWithHyperLink(Window owner, string message, string linkText, string address,
            RequestNavigateEventHandler handler)
        {
            var link = new Hyperlink(new Run(linkText)) { NavigateUri = new Uri(address) };
            link.RequestNavigate += handler;

            var text = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12), MaxWidth = 480 };
            text.Inlines.Add(new Run(message));
            text.Inlines.Add(new LineBreak());
            text.Inlines.Add(link);

            var window = new Window
            {
                Owner = owner,
                Content = text,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.ShowDialog();
        }
    }
}
