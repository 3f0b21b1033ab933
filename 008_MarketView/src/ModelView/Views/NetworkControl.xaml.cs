/*
 * Code-behind for a window that shows a ServiceBlock and lets the user skip or stop each item's
 * waiting. Instance holds the last window built. Each new window takes the previous one's
 * DataContext and size and position, so Recreate can replace the window without losing its data.
 * The shared ServiceBlock is enabled on Loaded and disabled on Closed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MarketView;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for NetworkControl.xaml
    /// </summary>
    public partial class NetworkControl : Window
    {
        /// <summary>
        /// Instance must still point to the previous window here, because both the DataContext copy
        /// and UpdateWindowSizeAndPosition read it before Instance is reassigned at the end.
        /// </summary>
        public NetworkControl()
        {
            Trace.WriteLine("NetworkControl created");
            InitializeComponent();
            if (Instance != null)
            {
                DataContext = Instance.DataContext;
            }
            WindowListener.AddListener(this, true);
            // A fresh ServiceBlock is made only when no earlier window supplied one.
            if (DataContext == null)
            {
                DataContext = new ServiceBlock();
            }
            UpdateWindowSizeAndPosition();
            Instance = this;
        }

        /// <summary>
        /// Instance is not cleared on close, so it can refer to a closed window; Recreate checks
        /// for that through WindowListener.
        /// </summary>
        public static NetworkControl Instance { get; private set; }


        /// <summary>
        /// This pairs with the disable in Window_Closed. During Recreate the old window closes
        /// first, so the shared ServiceBlock is disabled and then enabled again once the new window
        /// loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           var manager = DataContext as ServiceBlock;
           if (manager != null)
           {
               manager.IsEnabled = true;
           }
        }

        /// <summary>
        /// The first window keeps its XAML size and is placed so its bottom-right corner meets that
        /// of the scroll view area: with a right edge of 1200 and a width of 300, Left is 900.
        /// Later windows copy the previous window's size and position.
        /// </summary>
        private void UpdateWindowSizeAndPosition()
        {
            Rect svRect = ZoomAndMoveControl.GetScrollViewArea();
            if (Instance != null)
            {
                this.Width = NetworkControl.Instance.Width;
                this.Height = NetworkControl.Instance.Height;
                this.Left = NetworkControl.Instance.Left;
                this.Top = NetworkControl.Instance.Top;
            }
            else
            {
                this.Left = svRect.Right - this.Width;
                this.Top = svRect.Bottom - this.Height;
            }
        }

        /// <summary>
        /// These handlers need the clicked element's DataContext to be a ServiceBlockItem. They
        /// differ only in the argument passed to SkipWaiting and in the message saved.
        /// </summary>
        private void Timeout_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var target = (sender as FrameworkElement).DataContext as ServiceBlock.ServiceBlockItem;
            target.Service.SkipWaiting(TimeSpan.Zero);
            target.PrepareOutputAndSaveData("Skipped timeout");
        }

        private void Break_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var target = (sender as FrameworkElement).DataContext as ServiceBlock.ServiceBlockItem;
            target.Service.SkipWaiting();
            target.PrepareOutputAndSaveData("Stopped timer");
        }

        /// <summary>
        /// This handler does not call SkipWaiting or save output; it hands the work to the item's
        /// SkipCurrentBreak.
        /// </summary>
        private void SkipWait_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var target = (sender as FrameworkElement).DataContext as ServiceBlock.ServiceBlockItem;
            target.SkipCurrentBreak();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            var selectedHistory = listBox.SelectedItem;
            // SelectedItem is null when the selection is cleared, and then there is nothing to
            // scroll to.
            if (selectedHistory != null)
            {
                listBox.ScrollIntoView(selectedHistory);
            }
        }

        public static void Recreate()
        {
            var instance = NetworkControl.Instance;
            // Only an open window is rebuilt. If there is no window, or it is already closed,
            // nothing happens.
            if (instance == null || !WindowListener.IsOpen(instance))
                return;
            // Closing first fires Window_Closed. The new window is built while Instance still
            // refers to the closed one, so it takes that window's ServiceBlock and size and
            // position.
            NetworkControl.Instance.Close();
            WindowManager.AddWindow(new NetworkControl());
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            var manager = DataContext as ServiceBlock;
            if (manager != null)
            {
                manager.IsEnabled = false;
            }
        }
    }

}
