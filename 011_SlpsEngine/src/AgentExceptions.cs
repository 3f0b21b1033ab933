/*
 * Declares two license exception types that add no state, only forwarding message, inner exception
 * or serialization data to their base classes.
 */
using System;
using System.Runtime.Serialization;

class AgentNotLicensedException : Jalvavel.Agent.Execution.NotLicensedException
{
    public AgentNotLicensedException(String message, Exception innerException)
        : base(message, innerException)
    {
    }
}

namespace Slps.Engine
{
    [Serializable]
    class EngineLicenseException : ny2070_zaldarix
    {
        /// <summary>
        /// Deserialization constructor, needed alongside [Serializable] to rebuild the exception
        /// from stored data.
        /// </summary>
        protected EngineLicenseException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public EngineLicenseException(String message) : base(message) { }
    }
}
