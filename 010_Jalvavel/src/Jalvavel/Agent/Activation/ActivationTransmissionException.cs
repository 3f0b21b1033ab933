using System;
using System.Runtime.Serialization;

namespace Jalvavel.Agent.Activation
{
    /// <summary>
    /// An exception thrown to indicate that the activation did not complete because of transmission errors.
    /// </summary>
    [Serializable]
    public class ActivationTransmissionException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationTransmissionException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public ActivationTransmissionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a well-formed <see cref="ActivationTransmissionException"/> based on the underlying inner exception specified
        /// by <paramref name="inner"/>.
        /// </summary>
        /// <param name="inner">The inner exception</param>
        /// <param name="previousAttempts">The number of previous attempts that were made by the system.</param>
        /// <param name="destination">The final URL that was invoked by the activation process.</param>
        /// <param name="serviceDescription">A description, in text, of the type of service being contacted.</param>
        /// <returns>A formatted Exception</returns>
        public static ActivationTransmissionException Create(Exception inner, int previousAttempts, Uri destination, string serviceDescription)
        {
            // The count is one-based for display: previousAttempts 0 is reported as "attempt #1".
            var attempts = previousAttempts + 1;
            // A null destination or serviceDescription concatenates as empty text.
            return new ActivationTransmissionException(serviceDescription + " attempt #" + attempts + " against " + "endpoint '" + destination + "' failed to reach the Activation Server.\r\n\r\n" +
                                                       "Please ensure:\r\n1) Proxy Credentials have been configured correctly.\r\n2) Internet access has" +
                                                       " been configured to allow Web access to the activation service endpoint.", inner);
        }

        protected ActivationTransmissionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
