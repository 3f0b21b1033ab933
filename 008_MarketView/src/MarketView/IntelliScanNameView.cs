using System.Windows;
using System.Windows.Controls;

namespace MarketView
{
    /// <summary>
    /// Asks for the name of an IntelliScan tab: a text box holding the current name, OK and Cancel.
    /// </summary>
    internal sealed class IntelliScanNameView : Window
    {
        private readonly TextBox nameBox = new TextBox { MinWidth = 250, Margin = new Thickness(8) };

        private IntelliScanNameView(string name)
        {
            Owner = Application.Current?.MainWindow;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            nameBox.Text = name ?? string.Empty;
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
            ok.Click += (s, e) => DialogResult = true;
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness(4) };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(nameBox);
            Content = panel;
            Loaded += (s, e) => { nameBox.Focus(); nameBox.SelectAll(); };
        }

        /// <summary>
        /// The name entered, trimmed; null when the user cancels or leaves it empty.
        /// </summary>
        internal static string ShowIntelliScanNameView(string name)
        {
            var dialog = new IntelliScanNameView(name);
            return dialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(dialog.nameBox.Text) ? dialog.nameBox.Text.Trim() : null;
        }
    }
}
