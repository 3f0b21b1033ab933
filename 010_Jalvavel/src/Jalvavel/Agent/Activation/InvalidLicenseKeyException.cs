/*
 * A serializable exception that carries, besides its message, the license key it concerns. The key
 * can be read back through LicenseKey, and the parameterless constructor leaves it null.
 */
using System;
using System.Runtime.Serialization;

namespace Jalvavel.Agent.Activation
{
    [Serializable]
    public class InvalidLicenseKeyException : Exception
    {
        private readonly string m_activationKey;

        public InvalidLicenseKeyException()
        {
        }

        public InvalidLicenseKeyException(string message, string licenseKey)
            : base(message)
        {
            // Stored as given, null included, and not added to the message text.
            m_activationKey = licenseKey;
        }

        protected InvalidLicenseKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string LicenseKey
        {
            get { return m_activationKey; }
        }
    }
}
