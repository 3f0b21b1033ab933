/*
 * Exception type for a missing standard template; every constructor only forwards its message,
 * inner exception or serialized state to the base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace BusinessServer
{
    [Serializable]
    public class StandardTemplateNotFoundException : Exception
    {
        public StandardTemplateNotFoundException() : base()
        { }

        public StandardTemplateNotFoundException(string message) : base(message)
        { }

        public StandardTemplateNotFoundException(string message, Exception innerException) : base(message, innerException)
        { }

        /// <summary>
        /// Called during deserialization, letting the base class rebuild its message and inner
        /// exception from the serialized data.
        /// </summary>
        protected StandardTemplateNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
