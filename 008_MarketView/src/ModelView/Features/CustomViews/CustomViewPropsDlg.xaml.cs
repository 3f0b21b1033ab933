/*
 * Dialog for editing the properties of either a custom-view entry or a folder item, one per use.
 * SetEntry or SetFolder picks the object, binds it as the DataContext and shows or hides the
 * folder-only details. When OK is clicked, ProcessChanges checks the bound object's name. The
 * dialog closes with a true result only if that check passes. Close sets a false result.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ModelView.Services;
using DataModel;
using MarketView;

namespace ModelView.Features.CustomViews
{
    /// <summary>
    /// Interaction logic for CustomViewPropsDlg.xaml
    /// </summary>
    public partial class CustomViewPropsDlg : Window
    {
        #region Fields
        /// <summary>
        /// Set by SetEntry; when it is non-null, ProcessChanges checks it and ignores the folder
        /// item.
        /// </summary>
        private CustomViewEntry _viewModel;
        /// <summary>
        /// Set by SetFolder; it is checked only while _viewModel is null.
        /// </summary>
        private TiledTemplateItem _viewModelModel;
        #endregion

        #region Constructors
        /********************************************************************/
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CustomViewPropsDlg()
        {
            InitializeComponent();
            // Focusing is queued on the dispatcher, so it runs after the Loaded handler returns
            // instead of inside it.
            Loaded += (s, e) => 
                Dispatcher.BeginInvoke(new Action(FocusName), System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion

        #region Properties
        #endregion

        #region Methods
        /********************************************************************/
        /// <summary>
        /// Show model view properties.
        /// </summary>
        internal void SetEntry(CustomViewEntry viewModel)
        {
            // Neither setter clears the other field, so if SetEntry and SetFolder are both called,
            // the entry is still the one validated on OK.
            tiledDetails.Visibility = Visibility.Collapsed;
            _viewModel = viewModel;
            DataContext = viewModel;
        }
        internal void SetFolder(TiledTemplateItem viewModel)
        {
            tiledDetails.Visibility = Visibility.Visible;
            _viewModelModel = viewModel;
            DataContext = viewModel;
        }

        /********************************************************************/
        /// <summary>
        /// Handle OK button clicks.
        /// </summary>
        private void HandleOkButtonClick(object sender, RoutedEventArgs e)
        {
            // Keeps us open if this fails.
            if (!ProcessChanges())
            {
                // A false result leaves DialogResult unset and the window open, so the user can
                // correct the name.
                return;
            }

            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Returns whether OK may close the dialog. A duplicate name asks the user to confirm and
        /// returns their answer; a name error shows the message and returns false; a name with
        /// neither returns true.
        /// </summary>
        private bool ProcessChanges()
        {
            if (_viewModel != null)
            {
                if (_viewModel.IsDuplicateName)
                {
                    return new MessageService().ConfirmYesNo(
                        string.Format(UiStrings.DuplicateViewName, _viewModel.DisplayNameTrimmed, UiStrings.UPDATE_BUTTON_TEXT));
                }
                else if (_viewModel.IsNameError)
                {
                    // A null NameError becomes an empty string, so the error box still appears,
                    // just without text.
                    new MessageService().ShowError(_viewModel.NameError ?? "");
                    return false;
                }

                return true;
            }
            else if (_viewModelModel != null)
            {
                if (_viewModelModel.IsDuplicateName)
                {
                    return new MessageService().ConfirmYesNo(
                        string.Format(UiStrings.DuplicateViewName, _viewModelModel.DisplayNameTrimmed, UiStrings.UPDATE_BUTTON_TEXT));
                }
                else if (_viewModelModel.IsNameError)
                {
                    new MessageService().ShowError(_viewModelModel.NameError ?? "");
                    return false;
                }
                return true;
            }

            // Reached when neither SetEntry nor SetFolder was called, so OK then never closes the
            // dialog.
            return false;
        }

        /********************************************************************/
        /// <summary>
        /// Handle Close button clicks.
        /// </summary>
        private void HandleCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog ends the modal loop; Close
            // follows to shut the window.
            DialogResult = false;
            Close();
        }

        /********************************************************************/
        /// <summary>
        /// Move the focus to the name textbox.
        /// </summary>
        private void FocusName()
        {
            nameTextBox.Focus();
        }
        #endregion

        #region Event handlers
        /********************************************************************/
        /// <summary>
        /// Select the whole name when the textbox gets the focus.
        /// </summary>
        private void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            // Selects the whole name, so typing replaces it instead of adding to it.
            nameTextBox.SelectAll();
        }
        #endregion
    }
}
