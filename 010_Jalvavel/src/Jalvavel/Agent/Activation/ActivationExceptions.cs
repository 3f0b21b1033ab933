using System;
using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace Jalvavel.Agent.Activation
{
    /// <summary>
    /// An exception thrown to indicate that the number of allowed activations has been exceeded.
    /// </summary>
    [Serializable]
    public class NumberOfActivationsExceededActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumberOfActivationsExceededActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public NumberOfActivationsExceededActivationServerException(Exception innerException, string code)
            : base("Maximum number of activations exceeded for the provided key.", innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; FaultCode-specific subclasses pass Code through to the base.
        /// </summary>
        protected NumberOfActivationsExceededActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key has Expired.
    /// </summary>
    [Serializable]
    public class LicenseExpiredActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseExpiredActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public LicenseExpiredActivationServerException(Exception innerException, string code)
            : base("The License associated with the provided key has Expired.", innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor required for [Serializable] exceptions; no extra state is
        /// restored.
        /// </summary>
        protected LicenseExpiredActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key is Disabled.
    /// </summary>
    [Serializable]
    public class LicenseDisabledActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseDisabledActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public LicenseDisabledActivationServerException(Exception innerException, string code)
            : base("The License associated with the provided key is Disabled.", innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; the base does not restore Code, so it is null after
        /// deserialization.
        /// </summary>
        protected LicenseDisabledActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with
    /// the provided Activation Key is for a Single Machine, but has been
    /// activated against a different device (more than once)
    /// </summary>
    [Serializable]
    public class DeviceChangedActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceChangedActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public DeviceChangedActivationServerException(Exception innerException, string code)
            : base("The license associated with the provided key is a Single Machine License. Reactivations of this license are only permitted on the machine on which it was first activated.", innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is not carried across serialization.
        /// </summary>
        protected DeviceChangedActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key has CustomMachineTags requirements that
    /// are not currently being met. Reactivations of this license are therefore not permitted on this machine environment.
    /// </summary>
    [Serializable]
    public class TagsChangedActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TagsChangedActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public TagsChangedActivationServerException(Exception innerException, string code)
            : base("The license being activated has unmatched Custom Tag constraints. Reactivations of this license are only permitted on matching machine environments.", innerException
                , code)
        {
        }

        /// <summary>
        /// Serialization constructor; only the base Exception state is restored.
        /// </summary>
        protected TagsChangedActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the subscription license being renewed, with associated with a provided Activation Key has
    /// not yet been authorized for renewal at the server.
    /// </summary>
    [Serializable]
    public class RenewalNotAuthorizedActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RenewalNotAuthorizedActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public RenewalNotAuthorizedActivationServerException(Exception innerException, string code)
            : base("The subscription license being renewed has not yet been authorized for renewal.", innerException
                , code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is null on the deserialized instance.
        /// </summary>
        protected RenewalNotAuthorizedActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the license associated with the provided Activation Key has
    /// a version identifier which is not supported by the current runtime distribution.
    /// </summary>
    [Serializable]
    public class InvalidVersionActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidVersionActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public InvalidVersionActivationServerException(Exception innerException, string code)
            : base("The license being activated is not supported by this version of the runtime assemblies.",
                innerException
                , code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is null after deserialization.
        /// </summary>
        protected InvalidVersionActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key is for a different product than expected.
    /// </summary>
    [Serializable]
    public class ProductIdMismatchActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductIdMismatchActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public ProductIdMismatchActivationServerException(Exception innerException, string code)
            : base(
                "The License associated with the provided Activation Key is not for the expected product.",
                innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is not serialized by this hierarchy.
        /// </summary>
        protected ProductIdMismatchActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key is for a distributor, but
    /// the request has not been sent from a distributor copy of the runtime (or a distributor copy of the runtime
    /// is not currently available).
    /// </summary>
    [Serializable]
    public class DistributorLicenseActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DistributorLicenseActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public DistributorLicenseActivationServerException(Exception innerException, string code)
            : base(
                "The license associated with the provided key is for a Distributor license, but the request was not sent from a Distributor runtime.",
                innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is not serialized.
        /// </summary>
        protected DistributorLicenseActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key is a Cloud-stored license,
    /// but that no compatible license store was detected.
    /// </summary>
    [Serializable]
    public class LinkedLicenseNoStorageActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinkedLicenseNoStorageActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public LinkedLicenseNoStorageActivationServerException(Exception innerException, string code)
            : base(
                "The license being activated is of type Linked, but no compatible license stores have been detected.",
                innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is null after a round trip.
        /// </summary>
        protected LinkedLicenseNoStorageActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// An exception thrown to indicate that the License associated with the provided Activation Key is a Cloud-stored license,
    /// and that multiple compatible license stores were detected but it was not possible to select a matching store.
    /// </summary>
    [Serializable]
    public class LinkedLicenseAmbiguousStorageActivationServerException : ActivationServerException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinkedLicenseAmbiguousStorageActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public LinkedLicenseAmbiguousStorageActivationServerException(Exception innerException, string code)
            : base(
                "The license being activated is of type Linked, but multiple compatible license stores have been detected, and as such it was not possible to select a matching store.",
                innerException, code)
        {
        }

        /// <summary>
        /// Serialization constructor; Code is null after a round trip.
        /// </summary>
        protected LinkedLicenseAmbiguousStorageActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A Generalized Exception that reports faults on the Activation Server.
    /// </summary>
    [Serializable]
    public class ActivationServerException : Exception
    {
        /// <summary>
        /// Set only by the message constructor; it is not written to or read from
        /// SerializationInfo, so it is lost across serialization.
        /// </summary>
        private readonly string m_code;

        /// <summary>
        /// Gets the Activation Service FaultCode that was issued by the endpoint.
        /// </summary>
        /// <value>
        /// The Activation Service FaultCode that was issued by the endpoint.
        /// </value>
        public string Code
        {
            get { return m_code; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationServerException"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="code">The FaultCode reported by the service.</param>
        public ActivationServerException(Exception innerException, string code)
            : this("Activation Server Exception occurred with Fault Code: " + code + ".", innerException, code)
        {
        }

        /// <summary>
        /// Protected so that subclasses can give their own message while still recording the
        /// FaultCode.
        /// </summary>
        protected ActivationServerException(string message, Exception innerException, string code)
            : base(message, innerException)
        {
            m_code = code;
        }

        /// <summary>
        /// Does not restore m_code, so Code is null on a deserialized instance.
        /// </summary>
        protected ActivationServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
