/*
 * A prompt placed in a popup that asks the user how to handle an upgrade. Its message, info text
 * and forced-update flag are dependency properties so they can be bound. Each button stores its
 * choice in Result and closes the nearest enclosing Popup. SetDismissResult stores the close
 * choice without touching the popup.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Utility.Wpf.Helpers;

namespace MarketView
{
	internal sealed partial class UpgradePrompt
	{
		/// <summary>
		/// Holds the enum's default value until a button handler or SetDismissResult assigns it.
		/// </summary>
		private UpgradeChoice result;

		static UpgradePrompt()
		{
			UpgradeMessageProperty = DependencyProperty.Register("UpgradeMessage", typeof(string), typeof(UpgradePrompt));
			UpgradeInfoProperty = DependencyProperty.Register("UpgradeInfo", typeof(string), typeof(UpgradePrompt));
			ForcedUpdateProperty = DependencyProperty.Register("ForcedUpdate", typeof(bool), typeof(UpgradePrompt));
		}

		public static readonly DependencyProperty UpgradeMessageProperty;
		public static readonly DependencyProperty UpgradeInfoProperty;
		public static readonly DependencyProperty ForcedUpdateProperty;

		public UpgradePrompt()
		{
			InitializeComponent();
		}

		internal UpgradeChoice Result
		{
			get => result;
			private set => result = value;
		}

		public string UpgradeMessage
		{
			get => (string) GetValue(UpgradeMessageProperty);
			set => SetValue(UpgradeMessageProperty, value);
		}

		public string UpgradeInfo
		{
			get => (string) GetValue(UpgradeInfoProperty);
			set => SetValue(UpgradeInfoProperty, value);
		}

		public bool ForcedUpdate
		{
			get => (bool) GetValue(ForcedUpdateProperty);
			set => SetValue(ForcedUpdateProperty, value);
		}

		private void CloseWithResult(UpgradeChoice c)
		{
			// Result is set before the popup closes, so code that reacts to the close already
			// reads the new choice.
			Result = c;

			// FindParent searches upward from this control. If there is no enclosing Popup, or it
			// is already closed, only the result is recorded.
			var popup = DependencyObjectHelper.FindParent<Popup>(this);
			if (popup != null && popup.IsOpen)
				popup.IsOpen = false;
		}

		private void HandleUpgradeNowClick(object sender, RoutedEventArgs e)
		{
			CloseWithResult(UpgradeChoice.UpgradeNow);
		}

		private void HandleUpgradeOnExitClick(object sender, RoutedEventArgs e)
		{
			CloseWithResult(UpgradeChoice.UpgradeOnExit);
		}

		private void HandleCloseButtonClick(object sender, RoutedEventArgs e)
		{
			CloseWithResult(UpgradeChoice.Close2);
		}

		/// <summary>
		/// Gives the same result as the close button but leaves the popup's state alone.
		/// </summary>
		internal void SetDismissResult()
		{
			Result = UpgradeChoice.Close2;
		}
	}
}
