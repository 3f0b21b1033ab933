/*
 * Defines a serializable exception type derived from Exception, with the usual parameterless,
 * message, message-plus-inner-exception and serialization constructors, each passing its arguments
 * straight to the base class.
 */
using System.Data.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System;
using System.Runtime.Serialization;

namespace ModelView
{
    [Serializable]
    public class ClientErrorDialogFailedException : Exception
    {
        public ClientErrorDialogFailedException()
        {
        }

        public ClientErrorDialogFailedException(string message)
            : base(message)
        {
        }

        public ClientErrorDialogFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Used during deserialization to rebuild the exception; the base constructor restores its
        /// message and inner exception from info.
        /// </summary>
        protected ClientErrorDialogFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
