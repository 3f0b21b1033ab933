/*
 * Defines an exception type with no fields or logic of its own; each constructor passes its
 * arguments unchanged to the matching System.Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace BusinessServer
{
    [Serializable]
    internal class ClientGeneratedDataSubscriptionException : Exception
    {
        public ClientGeneratedDataSubscriptionException()
        {
        }

        public ClientGeneratedDataSubscriptionException(string message) : base(message)
        {
        }

        public ClientGeneratedDataSubscriptionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The formatter calls this when deserializing a serialized instance, so it restores the
        /// base exception's stored state.
        /// </summary>
        protected ClientGeneratedDataSubscriptionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
