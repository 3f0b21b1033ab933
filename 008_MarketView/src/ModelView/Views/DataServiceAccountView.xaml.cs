/*
 * Collects a user name and password into a LicenseSettings view model, checks the credentials on a
 * background thread, then saves the license and closes with a true dialog result. The
 * displayClosePrompt flag is shared by the close command, the OK handler and Window_Closing. Paths
 * that end the dialog on purpose clear the flag first, so Window_Closing skips its confirmation
 * prompt. Window_Closing leaves a true result alone and otherwise records false unless the close
 * is cancelled. ShowAccountDialog shows the window and turns a null result into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Security.Cryptography;
using System.ComponentModel;
using Microsoft.Win32;
using MarketView;
using ModelView.Services;
using ModelView.Views.Helpers;
using Shared;
using Shared.TODataService;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for DataServiceAccountView.xaml
    /// </summary>
    public partial class DataServiceAccountView : Window
    {
        #region Members

        /// <summary>
        /// One instance serves as both the binding DataContext and the target of the code-behind,
        /// so both see the same values.
        /// </summary>
        private readonly LicenseSettings viewModel;
        /// <summary>
        /// Starts true; Window_Closing asks for confirmation only while it stays set.
        /// </summary>
        private bool displayClosePrompt = true;
        #endregion // Members

        // Constructor
        public DataServiceAccountView()
        {
            InitializeComponent();

            DataContext = viewModel = new LicenseSettings();

            // PasswordBox.Password is not a dependency property, so it is filled by hand here and
            // copied back in txPassword_PasswordChanged.
            passwordBox.Password = viewModel.Password;
        }


        #region Events

        private void CloseCommmandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            bool closeWindow = true;

            // The confirmation appears only when the shared-credentials setting is non-empty;
            // otherwise control falls straight to the close block below.
            if (!string.IsNullOrEmpty(ApplicationSettings.Settings.SharedCredentialsInDSANameInstance))
            {     
                var results = MessageBox.Show(UiStrings.CloseProviderSelectionDialogBoxPrompt, Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (results == MessageBoxResult.Yes)
                {
                    // Clearing the flag before Close() stops Window_Closing from asking the same
                    // question again, and closeWindow false skips the block below.
                    this.displayClosePrompt = false;
                    Close();

                    closeWindow = false;

                    e.Handled = true;
                }
            }
          
            // Reached when the setting is empty or the user answered No.
            if (closeWindow)
            {
                this.displayClosePrompt = false;
                this.cancelButton.IsCancel = true;
                DialogHelper.SetDialogResult(this, true);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2007:Consider calling ConfigureAwait on the awaited task", Justification = "<Pending>")]
        private async void OKButton_Click(object sender, RoutedEventArgs e)
        {
            using (var waitService = new WaitCursor())
            {
                try
                {
                    // The check runs on the thread pool so the window stays responsive, and the
                    // await resumes on the UI thread, which the MessageBox calls need.
                    var result = await Task.Run(() => viewModel.HasCredentials());

                    // A false result leaves the dialog open so the user can enter other
                    // credentials.
                    if (!result)
                    {
                        MessageBoxResult showResult = MessageBox.Show(this, Shared.ModelView.Resources.DialogHost.UserNameAlreadyInUsePrompt);
                        return;
                    }
                }
                catch (FaultException<DataServiceFault> fe)
                {
                    // The fault detail message, or null if Detail is missing, is inserted into the
                    // looked-up format string.
                    Logger.LogError(fe, Environment.StackTrace);
                    MessageBoxResult fire = MessageBox.Show(this, string.Format(ResourceStrings.Lookup(220085), fe.Detail?.Message), "Invalid Provider Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                catch (Exception err)
                {
                    Logger.LogError(err, Environment.StackTrace);
                    MessageBoxResult fire = MessageBox.Show(this, "Error from stored procedure EnsureStaffMemberExist.", "Invalid Provider Configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                try
                { 
                    // Saving happens only after the credential check above has passed.
                    await Task.Run(() => viewModel.PersistLicense());

                    // The flag is cleared before the result is set, so the close this triggers
                    // does not prompt.
                    this.displayClosePrompt = false;

                    DialogHelper.SetDialogResult(this, true);
                }
                catch (Exception err)
                {
                    Logger.LogError(err, Environment.StackTrace);
                    new MessageService().ShowError(UiStrings.InvalidProviderConfiguration);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling with either field empty asks for confirmation, and any answer other than
            // OK keeps the window open.
            if (string.IsNullOrEmpty(this.userNameTextBox.Text) || string.IsNullOrEmpty(this.passwordBox.Password))
            {
                var results = MessageBox.Show(UiStrings.CancelProviderSelectionDialogBoxPrompt,
                       UiStrings.CancelDialogBoxPromptHeader, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (results != MessageBoxResult.OK)
                {
                    return;
                }
            }

            DialogHelper.SetDialogResult(this, false);
        }

       

        private void txPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.Password = passwordBox.Password;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateLayout();

            Activate();
        }

        //The purpose of this method is to open a Dialog Box and retrieve selection from user. 
        internal static bool ShowAccountDialog()
        {
            // Passes null for the owner.
            var result = DialogHelper.ShowDialog<DataServiceAccountView>(null);
            return result.GetValueOrDefault();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool? userResult = DialogHelper.DialogResult(this);

            // A true result means a deliberate successful close, so neither the prompt nor the
            // false result applies.
            if (userResult != null && (bool)userResult == true) return;

            if (this.displayClosePrompt)
            {
                if (!string.IsNullOrEmpty(ApplicationSettings.Settings.SharedCredentialsInDSANameInstance))
                {
                    var results = MessageBox.Show(UiStrings.CloseProviderSelectionDialogBoxPrompt, Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                    if (results == MessageBoxResult.Yes)
                    {
                        // A Yes answer cancels the close.
                        e.Cancel = true;
                    }
                }
            }

            // Any close that goes ahead without a true result records false, so ShowAccountDialog
            // returns false.
            if (!e.Cancel)
            {
                DialogHelper.SetDialogResult(this, false);
            } 
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            string userQuery = "userid={0}";

            string navigateUri = e.Uri.ToString();

            // A link containing "userid={0}" gets the current user name in place of the
            // placeholder through String.Format.
            if (navigateUri != null && navigateUri.Contains(userQuery))
            {
                navigateUri = String.Format(navigateUri, viewModel.UserName);
            }
          
            // Hands the resulting URI to the operating system to open.
            Process.Start(new ProcessStartInfo(navigateUri));
        }

        #endregion //Event Handlers
    }
}
