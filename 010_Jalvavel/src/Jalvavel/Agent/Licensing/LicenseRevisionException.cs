/*
 * A serializable exception reporting that a license with a newer revision is already installed for
 * an activation key. Its message is built once from the two revision numbers and the key.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace Jalvavel.Agent.Licensing
{
    [Serializable]
    public class LicenseRevisionException : Exception
    {
        public LicenseRevisionException(int newRevision, int existingRevision, string activationKey)
            : base(BuildMessage(newRevision, existingRevision, activationKey))
        {
        }

        private static string BuildMessage(int newRevision, int existingRevision, string activationKey)
        {
            // The invariant culture keeps number formatting fixed. For new 3 and existing 5 the
            // text ends with "(New: 3; Existing: 5)".
            return string.Format(
                CultureInfo.InvariantCulture,
                "A newer license for the activation key: {0} has already been installed (New: {1}; Existing: {2})",
                activationKey,
                newRevision,
                existingRevision);
        }

        protected LicenseRevisionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
