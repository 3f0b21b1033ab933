/*
 * A serializable exception for calls refused for lack of a license. The one-argument constructor
 * passes a null inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Jalvavel.Agent.Execution
{
    [Serializable]
    public class NotLicensedException : Exception
    {
        public NotLicensedException(string message)
            : this(message, null)
        {
        }

        public NotLicensedException(string message, Exception exception)
            : base(message, exception)
        {
        }

        protected NotLicensedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
