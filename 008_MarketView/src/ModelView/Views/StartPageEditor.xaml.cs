using System.Windows;
using MarketView;

namespace ModelView.Views
{
	/// <summary>
	/// Edits the start page's announcements; OK closes its window with true.
	/// </summary>
	internal sealed partial class StartPageEditor
	{
		private StartPageEditorViewModel viewModel;

		public StartPageEditor()
		{
			InitializeComponent();
		}

		internal void SetViewModel(StartPageEditorViewModel model) => DataContext = viewModel = model;

		private void HandleAddClick(object sender, RoutedEventArgs e) => viewModel.AddItem();

		private void HandleMoveUpClick(object sender, RoutedEventArgs e) => viewModel.Move((AnnouncementItem)((FrameworkElement)sender).DataContext, -1);

		private void HandleMoveDownClick(object sender, RoutedEventArgs e) => viewModel.Move((AnnouncementItem)((FrameworkElement)sender).DataContext, 1);

		private void HandleOkClick(object sender, RoutedEventArgs e) => Window.GetWindow(this).DialogResult = true;
	}
}
