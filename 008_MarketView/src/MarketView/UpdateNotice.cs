/*
 * Holds one shared update notice for bindings: local and server messages plus a force flag. Both
 * mutators replace all three values together, then raise change notifications, including the
 * derived IsAvailable, and ask WPF to re-query command states.
 */
using System.Windows.Input;
namespace MarketView
{
    internal sealed class UpdateNotice : ObservableViewModel
    {
        public static UpdateNotice Instance { get; } = new UpdateNotice();

        public UpdateNotice()
        {
        }
        #region Properties

        public string LocalUpdateMessage { get; private set; }
        public string ServerUpdateMessage { get; private set; }
        public bool ForceUpdate { get; private set; }

        /// <summary>
        /// Depends only on the local message, so a server message alone does not make an update
        /// available.
        /// </summary>
        public bool IsAvailable => !string.IsNullOrEmpty(LocalUpdateMessage);

        #endregion Properties

        #region Methods

        internal void ClearUpdateNotice()
        {
            this.ServerUpdateMessage = LocalUpdateMessage = null;
            this.ForceUpdate = false;
            OnPropertyChangedEx(nameof(this.LocalUpdateMessage), nameof(this.ServerUpdateMessage), nameof(this.ForceUpdate), nameof(this.IsAvailable));
            // Prompts WPF to re-evaluate CanExecute on commands, since their state may depend on
            // this notice.
            CommandManager.InvalidateRequerySuggested();
        }

        internal void SetUpdateNotice(string localUpdateMessage, string serverUpdateMessage, bool forceUpdate)
        {
            this.LocalUpdateMessage = localUpdateMessage;
            this.ServerUpdateMessage = serverUpdateMessage;
            this.ForceUpdate = forceUpdate;
            OnPropertyChangedEx(nameof(this.LocalUpdateMessage), nameof(this.ServerUpdateMessage), nameof(this.ForceUpdate), nameof(this.IsAvailable));
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion Methods
    }
}
