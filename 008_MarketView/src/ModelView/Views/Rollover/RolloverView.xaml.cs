/*
 * Hosts the rollover editor. It loads the view model and makes it the DataContext, then selects
 * the first tree item once the control is loaded. Save writes the view model first and then the
 * property control's pending overrides.
 */
using ModelView.Models;
using System.Windows;
using System.Windows.Controls;
using Utility.Wpf.Helpers;

namespace ModelView.Views.Rollover
{
    /// <summary>
    /// Interaction logic for RolloverView.xaml
    /// </summary>
    public partial class RolloverView : UserControl
    {
        readonly ViewModel.Rollover.RolloverMainViewModel viewModel;

        public RolloverView()
        {
            viewModel = new ViewModel.Rollover.RolloverMainViewModel();
            viewModel.Load(); // for whatever reason this function has to be called before InitializeComponent

            InitializeComponent();

            DataContext = viewModel;

            Loaded += new RoutedEventHandler(RolloverView_Loaded);
        }

        void RolloverView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded because the tree's items exist only by then; the null check covers a
            // tree with no items.
            TreeViewItem item = CategoryTree.FindFirstChild<TreeViewItem>();
            if (item != null)
            {
                item.IsExpanded = true;
                item.IsSelected = true;
            }
        }

        public void Save()
        {
            viewModel.Save();
            RolloverControl.Save();
        }
    }
}
