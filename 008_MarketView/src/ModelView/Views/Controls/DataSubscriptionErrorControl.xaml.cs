/*
 * WPF control for a data subscription error whose hyperlink URL leads to the shop's license page;
 * clicked links open outside the app through the shell.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ModelView.Loaders;
using Slps;

namespace ModelView.Views.Controls {
    /// <summary>
    /// Interaction logic for DataSubscriptionErrorControl.xaml
    /// </summary>
    public partial class DataSubscriptionErrorControl : UserControl {
        public DataSubscriptionErrorControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilt on every read; the placement is escaped so it stays one query value.
        /// </summary>
        public string LicensePurchaseLink => $"{ServicePointsHelperInfo.GetCoreSite()}/#shop/licenses?placement={Uri.EscapeDataString(ShopPlacement.BuyServicePointsAccessExtentErrorControl)}";

        void HandleRequestNavigate(object sender, RequestNavigateEventArgs e) {
            Process.Start(e.Uri.AbsoluteUri);
            // Marks the event handled so it stops routing further.
            e.Handled = true;
        }
    }
}
