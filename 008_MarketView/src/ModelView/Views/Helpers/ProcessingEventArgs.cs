namespace ModelView.Views.Helpers
{
    using System;

    /// <summary>
    ///     Event data describing the state of a running process.
    /// </summary>
    public class ProcessingEventArgs : EventArgs
    {
        #region Constructors / Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingEventArgs"/> class.
        /// </summary>
        /// <param name="processText">The process text.</param>
        /// <param name="canCancel">if set to <c>true</c> the process can be canceled.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="count">The count.</param>
        public ProcessingEventArgs(string processText, bool canCancel, int progress, int count)
        {
            // Canceled starts false; a handler sets it to ask the process to stop, and the raiser
            // has to check it afterwards.
            ProcessText = processText;
            CanCancel = canCancel;
            // Count and CanCancel are fixed at construction, while ProcessText and Progress can
            // still be changed by whoever holds the instance.
            Count = count;
            Progress = progress;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the process text.
        /// </summary>
        public string ProcessText { get; set; }

        /// <summary>
        ///     Gets a value indicating whether the process can be canceled.
        /// </summary>
        public bool CanCancel { get; private set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the process was canceled.
        /// </summary>
        public bool Canceled { get; set; }

        /// <summary>
        ///     Gets or sets the progress.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        ///     Gets the count.
        /// </summary>
        public int Count { get; private set; }

        #endregion
    }
}
