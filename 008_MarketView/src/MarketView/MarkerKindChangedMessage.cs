namespace MarketView
{
    /// <summary>
    /// Message carrying a marker kind; the kind is fixed at construction because the setter is
    /// private, and defaults to Off when none is given.
    /// </summary>
    internal sealed class MarkerKindChangedMessage : Utility.Messaging.MessageBase
    {
        private ToggleState kind;

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerKindChangedMessage"/> message type.
        /// </summary>
        /// <param name="kind">
        /// The kind value used to initialize the underlying message data
        /// </param>
        public MarkerKindChangedMessage(ToggleState kind = ToggleState.Off)
        {
            Kind = kind;
        }

        /// <summary>
        /// Gets the underlying message data
        /// </summary>
        public ToggleState Kind
        {
            get { return kind; }
            private set { kind = value; }
        }
    }
}
