/*
 * Shows an error window for a data subscription problem. ShowSubscriptionError runs Show on the
 * application dispatcher. Show builds the window with a LicenseErrorVM as its data context, places
 * it over the main window when there is one (otherwise centred on screen and topmost), stores the
 * shutdown callback and passes the window to NetworkControlDialogHelper.ShowAppDialog.
 */
namespace ModelView.Views {
  using System;
  using System.Windows;
  using ModelView;

  public partial class DataSubcriptionErrorDialog: Window {
    Action? onShutdown;

    public DataSubcriptionErrorDialog() {
      InitializeComponent();
    }

    protected override void OnContentRendered(EventArgs e) {
      base.OnContentRendered(e);
      // Topmost is cleared once the content has rendered, so the ownerless case stays on top only
      // when it first appears.
      Topmost = false;
    }

    public static void Show(string clientid, Action? onShutdown = null) {
      var instance = new DataSubcriptionErrorDialog() {
        DataContext = new LicenseErrorVM(clientid),
        WindowState = WindowState.Normal,
        WindowStyle = WindowStyle.SingleBorderWindow,
        ResizeMode = ResizeMode.NoResize
      };

      var mainWindow = Application.Current.MainWindow;
      if (mainWindow != null && mainWindow != instance) {
        instance.Owner = mainWindow;
        instance.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      } else {
        instance.ShowInTaskbar = true;
        instance.Topmost = true;
        instance.WindowStartupLocation = WindowStartupLocation.CenterScreen;
      }
      var activated = instance.Activate();

      // The callback must be stored before the window is shown, because
      // HandleChangeCredentialsClick reads it.
      instance.onShutdown = onShutdown;

      var result = NetworkControlDialogHelper.ShowAppDialog(instance);
    }

    public static void ShowSubscriptionError(Action? onShutdown = null) {
      // Things may not be initialized when we need to display this notice
      // so run it through the application's dispatcher.

      Application.Current.Dispatcher.Invoke(() => {
        Show(App.ClientID, onShutdown);
      });
    }

    private void HandleCloseClick(object sender, RoutedEventArgs e) {
      Close();
    }

    private void HandleChangeCredentialsClick(object sender, RoutedEventArgs e) {
      if (DataServiceAccountView.ShowAccountDialog()) {
        // The callback runs only when the account dialog returns true, and before the application
        // exits with code -1.
        onShutdown?.Invoke();
        Application.Current.Shutdown(-1);
      } 
    }
  }

  public class LicenseErrorVM {
    public LicenseErrorVM(string clientid) {
      LicensePurchaseLink = "https://vendor.example/document-request/?from=app";
    }

    string? _licensePurchaseLink;
    public string? LicensePurchaseLink {
      get => _licensePurchaseLink;
      private set => _licensePurchaseLink = value;
    }
  }
}
