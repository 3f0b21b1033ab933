/*
 * Defines two exception types that add no data or behaviour beyond Exception, so callers can catch
 * each failure by its type.
 */
using System;
using System.Runtime.Serialization;

namespace VPApp
{
    [Serializable]
    public class FailedToRemoveCorruptedDatabaseException : Exception
    {
        public FailedToRemoveCorruptedDatabaseException()
        {
        }

        public FailedToRemoveCorruptedDatabaseException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception is kept as InnerException, so a handler can still reach the
        /// underlying error that caused this one.
        /// </summary>
        public FailedToRemoveCorruptedDatabaseException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds a serialized instance; together with the Serializable attribute, this lets the
        /// exception be serialized and restored.
        /// </summary>
        protected FailedToRemoveCorruptedDatabaseException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    [Serializable]
    public class FailedToDownloadSupportFilesException : Exception
    {
        public FailedToDownloadSupportFilesException()
        {
        }

        public FailedToDownloadSupportFilesException(string message) : base(message)
        {
        }

        public FailedToDownloadSupportFilesException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Protected, so only derived types can chain to it.
        /// </summary>
        protected FailedToDownloadSupportFilesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
