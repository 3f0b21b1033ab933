namespace ModelView.Views.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using MarketView;

    /// <summary>
    ///     WaitCursor is a IDisposable class allowing you to run code within a using block.
    ///     I.e. the WaitCursor will be restored when control leaves the using block even if it is left via a return, break,
    ///     goto, exceptional means or other.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {

        #region Fields

        /// <summary>
        ///     The count of wait cursors in effect.   Normally just one, but could be multiple for nesting.
        /// </summary>
        private static int count;

        #endregion

        #region Constructors / Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitCursor"/> class.
        /// </summary>
        public WaitCursor()
        {
            // The cursor is set asynchronously when an application dispatcher exists; the catch
            // sets it directly if queuing throws.
            try
            {
                Action setWaitCursor = () => { Mouse.OverrideCursor = Cursors.Wait; };
                DispatcherHelper.BeginInvokeOnUi(setWaitCursor, DispatcherPriority.Normal);
            }
            catch (InvalidOperationException _)
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }

            // The static count is not synchronized, so constructing and disposing must happen on
            // one thread for nesting to balance.
            count++;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Restores normal cursor at dispose.
        /// </summary>
        public void Dispose()
        {
            // Only the last outstanding instance clears the cursor; disposing one instance twice
            // lowers the count twice.
            if (--count > 0)
            {
                return;
            }
            Action setWaitCursor = () => { Mouse.OverrideCursor = null; };
            // This call is synchronous, so disposing from a thread other than the UI thread blocks
            // until the cursor is cleared.
            DispatcherHelper.InvokeOnUi(setWaitCursor, DispatcherPriority.Normal);
        }
        #endregion
    }
}
