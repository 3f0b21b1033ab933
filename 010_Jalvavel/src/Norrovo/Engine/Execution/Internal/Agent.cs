/*
 * Declares the contracts of a licensing agent and of a method execution engine, along with
 * constant texts for activation failures. Callers get an IProductContext from
 * IAgentContext.ProductContextFor. That context exposes activation, license queries, local
 * features and stores without product arguments, while the matching core service interfaces take
 * the product as explicit id tuples plus a collection of store type ids. Configuration is a fluent
 * chain of phase interfaces in which each method returns a phase type, so the compiler fixes which
 * calls may follow which. A Configure composer can only finish by reaching the completed phase its
 * signature demands. The execution engine contracts describe how a method's instance, arguments,
 * generic arguments and call stack are handed over.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Xml.Schema;
using System.Xml.Serialization;

using Norrovo.Engine.Execution;
using Norrovo.Engine.Execution.Internal;
using Norrovo.Engine;
using Norrovo.Engine.Internal;


/// <summary>
/// Holds the activation failure texts as constants. Because they are const, the compiler copies
/// each string into every assembly that reads it, so an edited message only reaches callers after
/// they are rebuilt.
/// </summary>
internal static class LicenseErrorMessages {
    public const string MaxActivationsExceededMessage = "Maximum number of activations exceeded for the provided key.";
    public const string LicenseExpiredMessage = "The License associated with the provided key has Expired.";
    public const string LicenseDisabledMessage = "The License associated with the provided key is Disabled.";
    public const string SingleMachineLicenseMessage = "The license associated with the provided key is a Single Machine License. Reactivations of this license are only permitted on the machine on which it was first activated.";
    public const string UnmatchedCustomTagsMessage = "The license being activated has unmatched Custom Tag constraints. Reactivations of this license are only permitted on matching machine environments.";
    public const string SubscriptionRenewalNotAuthorizedMessage = "The subscription license being renewed has not yet been authorized for renewal.";
    public const string UnsupportedRuntimeVersionMessage = "The license being activated is not supported by this version of the runtime assemblies.";
    public const string WrongProductForKeyMessage = "The License associated with the provided Activation Key is not for the expected product.";
    /// <summary>
    /// This message and the next split the Linked failure by the number of compatible stores found:
    /// this one covers none, and the next covers more than one.
    /// </summary>
    public const string NoLinkedStoreMessage = "The license being activated is of type Linked, but no compatible license stores have been detected.";
    public const string AmbiguousLinkedStoreMessage = "The license being activated is of type Linked, but multiple compatible license stores have been detected, and as such it was not possible to select a matching store.";
    public const string DistributorRuntimeRequiredMessage = "The license associated with the provided key is for a Distributor license, but the request was not sent from a Distributor runtime.";
}

/// <summary>
/// A single-method string mapping contract; the interface itself sets no rule for null input or
/// output.
/// </summary>
internal interface IStringTransform {
    string Transform(string ht);
}

#region IExecutionEngineParams interface

namespace Norrovo.Engine.Execution.Internal {
    /// <summary>
    /// ComVisible(false) keeps the interface out of COM exposure even when the assembly as a whole
    /// is COM-visible.
    /// </summary>
    [ComVisible(false)]
    public interface IExecutionEngineParams {
        /// <summary>
        /// Splits an opaque methodData value into a target instance and an argument array. As out
        /// parameters, both must be assigned by every implementation before it returns normally,
        /// and callers get neither value if it throws.
        /// </summary>
        void ExtractParameters(
            object methodData,
            out object objectInstance,
            out object[] arguments
        );
    }
}

#endregion

#region IExecutionEngineGenericArguments

namespace Norrovo.Engine.Execution.Internal {
    /// <summary>
    /// Keeps the declaring type's generic arguments and the method's own generic arguments as
    /// separate arrays, since a generic method on a generic type needs both lists. Stack has a
    /// setter, so the stack object can be replaced on an existing instance.
    /// </summary>
    [ComVisible(false)]
    public interface IExecutionEngineGenericArguments {
        Type[] GenericTypeArgs { get; }
        Type[] GenericMethodArgs { get; }
        IExecutionStack Stack { get; set; }
    }
}

#endregion

namespace Jalvavel.Agent {
    /// <summary>
    /// Per-product entry point returned by IAgentContext.ProductContextFor, grouping activation,
    /// license queries, feature checks and store management for the name and version it reports.
    /// </summary>
    public interface IProductContext : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        string ProductName { get; }
        string ProductVersion { get; }

        Jalvavel.Agent.Activation.IActivateLicenses Activation { get; }
        Jalvavel.Agent.Licensing.IQueryLicenses Licenses { get; }

        /// <summary>
        /// Obsolete with false turns use into a compiler warning rather than an error, so older
        /// callers still build. EditorBrowsable Never drops the member from completion lists while
        /// it still compiles.
        /// </summary>
        [Obsolete("This property has been renamed. Please change your code to use the new name: LocalFeatures", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        Jalvavel.Agent.Licensing.IQueryFeatures Features { get; }

        Jalvavel.Agent.Licensing.IQueryLocalFeatures LocalFeatures { get; }
        Jalvavel.Agent.Storage.IStoreLicenses Stores { get; }

        /// <summary>
        /// The composer receives the first product phase and must return
        /// IProductCompletedConfigurationPhase. With these interfaces, that value is reached by
        /// reading Activation, calling Customize, then CompleteWithDefaults.
        /// </summary>
        void Configure(
            Func<
                global::Jalvavel.Agent.Configuration.Product.IProductCommenceConfigurationPhase,
                global::Jalvavel.Agent.Configuration.Product.IProductCompletedConfigurationPhase
            > composer
        );
    }
}
namespace Jalvavel.Agent.Activation {
    /// <summary>
    /// Async members return Task, so failures surface when the task is awaited. The synchronous
    /// overloads are obsolete but still part of the contract, so every implementation must keep
    /// providing them.
    /// </summary>
    public interface IActivateLicenses : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        bool IsWellFormedKey(string activationKey);

        Task OnlineActivateAsync(string activationKey, object state);

        Task OnlineActivateAsync(string activationKey);

        /// <summary>
        /// Its core counterpart, ICoreActivationServices.GetCurrentRevisionAync, takes the same key
        /// plus a two-part product id; both names are spelled as declared.
        /// </summary>
        Task<int> GetCurrentLicenseRevisionAync(string activationKey);

        [Obsolete("This method has been deprecated. Please use the asynchronous version of this method: OnlineActivateAsync", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnlineActivate(string activationKey, object state);

        [Obsolete("This method has been deprecated. Please use the asynchronous version of this method: OnlineActivateAsync", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void OnlineActivate(string activationKey);
    }

    /// <summary>
    /// Splits activation into separate steps. CreateDeferredRequest builds a byte blob,
    /// SendDeferredRequestAsync transmits a blob and yields a reply blob, and
    /// CreateManualActivationRequest builds a string form instead. CLSCompliant(false) exempts the
    /// interface from CLS compliance checks.
    /// </summary>
    [CLSCompliant(false)]
    public interface IActivateLicensesAdvanced : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        byte[] CreateDeferredRequest(string activationKey, object state);

        string CreateManualActivationRequest(string activationKey, object state);

        Task<byte[]> SendDeferredRequestAsync(byte[] requestBlob);

        /// <summary>
        /// ActivationUrl has no attempt input. GenerateActivationAddress takes previousAttempts, so
        /// the address can differ per attempt: 0 on the first try, 1 after one failed try.
        /// </summary>
        [Obsolete("Now parameterized by number previousAttempts, please use GenerateActivationAddress() instead", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        Uri ActivationUrl { get; }

        Uri GenerateActivationAddress(int previousAttempts);
    }
}
namespace Jalvavel.Agent.Configuration {
    /// <summary>
    /// Each agent phase disables one storage or license source and returns the next decision. From
    /// the commence phase, DisableLocalStore leads to hardware-bound storage, then external
    /// storage, then embedded licenses, then completion.
    /// </summary>
    public interface IAgentCloudStorageConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        /// <summary>
        /// Leads on to user-bound storage, then distributors, then embedded licenses.
        /// </summary>
        IAgentUserBoundStorageConfigurationPhase DisableCloudStorage();
    }

    public interface IAgentCommenceConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        /// <summary>
        /// Skips the hardware-bound phase and goes straight to external storage, the same phase
        /// DisableHardwareBoundStorage reaches.
        /// </summary>
        IAgentExternalStorageConfigurationPhase DisableLocalBoundStorage();
        IAgentHardwareBoundStorageConfigurationPhase DisableLocalStore();
    }

    /// <summary>
    /// Root agent contract. Configure takes a composer from IAgentCommenceConfigurationPhase to
    /// IAgentCompletedConfigurationPhase, and ProductContextFor takes a product name and version.
    /// </summary>
    public interface IAgentContext : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        void Configure(
            Func<
                global::Jalvavel.Agent.Configuration.IAgentCommenceConfigurationPhase,
                global::Jalvavel.Agent.Configuration.IAgentCompletedConfigurationPhase
            > composer
        );

        string PermutationId { get; }
        string VendorName { get; }

        global::Jalvavel.Agent.IProductContext ProductContextFor(
            string productName,
            string productVersion
        );
    }

    public interface IAgentDistributorsConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IAgentEmbeddedLicensesConfigurationPhase DisableDistributor();
    }

    /// <summary>
    /// The two methods are alternatives that both return the completed phase, so exactly one of
    /// them ends the chain: embedded licenses are either disabled or auto-detected.
    /// </summary>
    public interface IAgentEmbeddedLicensesConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IAgentCompletedConfigurationPhase DisableEmbeddedLicenses();
        IAgentCompletedConfigurationPhase WithEmbeddedLicensesAutoDetected();
    }

    public interface IAgentExternalStorageConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IAgentEmbeddedLicensesConfigurationPhase DisableExternalStorage();
        /// <summary>
        /// DisableRemovableStorage does not end the external branch. It moves to cloud storage,
        /// then user-bound storage and distributors, before rejoining embedded licenses, which
        /// DisableExternalStorage reaches directly.
        /// </summary>
        IAgentCloudStorageConfigurationPhase DisableRemovableStorage();
    }

    public interface IAgentHardwareBoundStorageConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IAgentExternalStorageConfigurationPhase DisableHardwareBoundStorage();
    }

    public interface IAgentUserBoundStorageConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IAgentDistributorsConfigurationPhase DisableUserBoundStorage();
    }

    /// <summary>
    /// Initialize, Uninitialize and Verify line up by name with ICoreStorageServices Initialize,
    /// Uninitialize and VerifyInitialized, which take the product id and store type ids explicitly.
    /// </summary>
    public interface IInitializeStores : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        void Initialize();
        void Uninitialize();
        void Verify();
    }
}
namespace Jalvavel.Agent.Configuration.Product {
    /// <summary>
    /// Product configuration starts with a property read rather than a method call, so reading
    /// Activation is the first step of any product composer.
    /// </summary>
    public interface IProductCommenceConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationConfigurationPhase Activation { get; }
    }

    /// <summary>
    /// CompleteWithDefaults is the only member and returns the completed product phase that
    /// IProductContext.Configure requires.
    /// </summary>
    public interface IProductConfigurationPhaseTail : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.IProductCompletedConfigurationPhase CompleteWithDefaults();
    }
}
namespace Jalvavel.Agent.Configuration.Product.Activation {
    /// <summary>
    /// Passed to the BeforeEachAttempt callback. It exposes the attempt count, the target address
    /// and the SOAP client protocol object, whose standard settings such as Timeout or Credentials
    /// the callback can change before the attempt.
    /// </summary>
    public interface IActivationAttemptContext : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        int PreviousAttempts { get; }
        SoapHttpClientProtocol Protocol { get; }
        Uri Address { get; }
    }

    /// <summary>
    /// Passed to WithDeviceLabelPolicy callbacks, which can read the current label and replace it
    /// through SetDeviceLabel.
    /// </summary>
    public interface IActivationDeviceLabelContext : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        string DeviceLabel { get; }
        void SetDeviceLabel(string deviceLabel);
    }

    /// <summary>
    /// Passed to WithTagging callbacks. State is read-only and typed object, so it may hold any
    /// value, including null. The contract sets no rule for adding the same tag name twice.
    /// </summary>
    public interface IActivationTaggingContext : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        object State { get; }
        void AddTag(string name, string value);
    }

    /// <summary>
    /// Order of the activation composer: WithTagging, then WithTransmission, then
    /// WithDeviceLabelPolicy, then CompleteWithDefaults, which yields the completed phase that
    /// Customize's composer must return.
    /// </summary>
    public interface IProductActivationCommenceConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionConfigurationPhase WithTagging(
            Action<global::Jalvavel.Agent.Configuration.Product.Activation.IActivationTaggingContext> applyTagsUsingState
        );
    }

    public interface IProductActivationConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        /// <summary>
        /// Customize returns the product tail rather than the completed product phase, so the
        /// product composer still has to call CompleteWithDefaults afterwards.
        /// </summary>
        global::Jalvavel.Agent.Configuration.Product.IProductConfigurationPhaseTail Customize(Func<
            global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationCommenceConfigurationPhase,
            global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationCompletedConfigurationPhase
        > composer);
    }

    /// <summary>
    /// A separate route to the completed activation phase, whose only step is CompleteWithDefaults.
    /// </summary>
    public interface IProductActivationConfigurationPhaseTail : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IProductActivationCompletedConfigurationPhase CompleteWithDefaults();
    }

    public interface IProductActivationDeviceLabelConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationDeviceLabelTailConfigurationPhase
        WithDeviceLabelPolicy(
            Action<
                global::Jalvavel.Agent.Configuration.Product.Activation.IActivationDeviceLabelContext
            > applyDeviceLabelCustomization
        );
    }

    public interface IProductActivationDeviceLabelTailConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationCompletedConfigurationPhase
        CompleteWithDefaults();
    }

    public interface IProductActivationTransmissionCommenceConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        /// <summary>
        /// The retry policy receives the exception from a failed attempt and the count of attempts
        /// already made, and returns a Boolean decision. For example, (e, n) =&gt; n &lt; 3 returns
        /// true for counts 0, 1 and 2 and false from 3 on.
        /// </summary>
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionEndpointConfigurationPhase
        WithRetryPolicy(
            Func<Exception, int, bool> shouldRetryAfterExceptionWithPreviousAttempts
        );
    }

    /// <summary>
    /// Takes a nested composer from the transmission commence phase to the transmission completed
    /// phase, then returns the device-label phase. Transmission settings are therefore chosen
    /// before the device label policy.
    /// </summary>
    public interface IProductActivationTransmissionConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationDeviceLabelConfigurationPhase
        WithTransmission(Func<
            global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionCommenceConfigurationPhase,
            global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionCompletedConfigurationPhase
        > composer);
    }

    public interface IProductActivationTransmissionConfigurationPhaseTail : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionCompletedConfigurationPhase CompleteWithDefaults();
    }

    /// <summary>
    /// BeforeEachAttempt leads to proxy configuration. From there the transmission tail's
    /// CompleteWithDefaults produces the completed transmission phase.
    /// </summary>
    public interface IProductActivationTransmissionHooksConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionProxyConfigurationPhase BeforeEachAttempt(
            Action<global::Jalvavel.Agent.Configuration.Product.Activation.IActivationAttemptContext> beforeEachAttemptAction
        );
    }

    public interface IProductActivationTransmissionProxyConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        /// <summary>
        /// The proxy policy maps each target Uri to an IWebProxy, so different addresses can be
        /// given different proxies.
        /// </summary>
        global::Jalvavel.Agent.Configuration.Product.Activation.IProductActivationTransmissionConfigurationPhaseTail
        WithProxyConfigurationPolicy(Func<Uri, IWebProxy> applyProxyConfigurationPolicy);
    }
}
namespace Jalvavel.Agent.Internal {
    /// <summary>
    /// Redeclares GetType with EditorBrowsable Never to hide it from completion lists on every
    /// deriving interface. Each class already satisfies it through the inherited public
    /// object.GetType, so implementers write nothing for it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IHideObjectMembers {
        [EditorBrowsable(EditorBrowsableState.Never)]
        Type GetType();
    }
}
namespace Jalvavel.Agent.Internal.Contexts {
    /// <summary>
    /// Takes an anchor blob and a root path; ICoreAnchoringServices declares the same signature.
    /// </summary>
    public interface IAnchorContext {
        void AddAnchorBlob(byte[] blob, string rootPath);
    }

    /// <summary>
    /// Returns a service typed as T for an extension name; the contract sets no rule for an unknown
    /// name.
    /// </summary>
    public interface IExtensionServiceResolver {
        T Resolve<T>(string extensionName);
    }
}
namespace Jalvavel.Agent.Internal.Contexts.Permutations {
    public interface IPermutationContext {
        string FetchVendorName();
    }
}
namespace Jalvavel.Agent.Internal.CoreServices {
    /// <summary>
    /// Core activation takes the product explicitly. Request builders get a three-part id plus
    /// store type ids, while revision lookup, sending and address computation get a two-part id.
    /// IsWellFormed needs only the key.
    /// </summary>
    [CLSCompliant(false)]
    public interface ICoreActivationServices {
        bool IsWellFormed(string activationKey);

        /// <summary>
        /// The same four inputs produce a binary request here and a string request in
        /// CreateManualActivationRequest.
        /// </summary>
        byte[] CreateRequest(
            string activationKey,
            Tuple<string, string, string> productId,
            ReadOnlyCollection<Guid> storeTypeIds,
            object state
        );

        string CreateManualActivationRequest(
            string activationKey,
            Tuple<string, string, string> productId,
            ReadOnlyCollection<Guid> storeTypeIds,
            object state
        );

        Task<int> GetCurrentRevisionAync(string activationKey, Tuple<string, string> productId);

        Task<byte[]> SendRequestAsync(byte[] requestBlob, Tuple<string, string> productId);

        Uri ComputeActivationUrl(Tuple<string, string> productId, int previousAttempts);
    }

    public interface ICoreAnchoringServices {
        void AddAnchorBlob(byte[] blob, string rootPath);
    }

    /// <summary>
    /// Receives the invocation parameters, the method id, whether to include the embedded license,
    /// the product and store identity, the assembly with its id, and a permutation revision, and
    /// returns the result as object.
    /// </summary>
    public interface ICoreExecutionServices {
        object ExecuteMethod(
            IExecutionEngineParams invocationParameters,
            Guid methodId,
            bool includeEmbeddedLicense,
            Tuple<string, string, string> productId,
            ReadOnlyCollection<Guid> storeTypeIds,
            string assemblyId,
            Assembly assembly,
            int permutationRevision
        );
    }

    /// <summary>
    /// All and Valid read licenses for the given store types and product. ValidFeatures returns the
    /// whole set, while ValidFeaturesContains answers for a single name. IQueryLicenses and
    /// IQueryLocalFeatures offer similar queries without the ids.
    /// </summary>
    public interface ICoreLicensingServices {
        IEnumerable<global::Jalvavel.Agent.Licensing.ILicense> All(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        IEnumerable<global::Jalvavel.Agent.Licensing.ILicense> Valid(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        ISet<string> ValidFeatures(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        bool ValidFeaturesContains(
            string featureName,
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );
    }

    public interface ICorePermutationServices {
        string FetchVendorName();
    }

    /// <summary>
    /// Besides enumerating stores, this contract yields configuration stores whose GetFolder maps a
    /// name to a folder string. AddLicenseBlob and Delete take the same blob or key as
    /// IStoreLicenses Install and Delete, plus the explicit product and store ids.
    /// </summary>
    public interface ICoreStorageServices {
        IEnumerable<global::Jalvavel.Agent.Storage.IStore> All(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        IEnumerable<global::Jalvavel.Agent.Storage.Internal.IInternalConfigurationStore> ConfigurationStores(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        void AddLicenseBlob(
            byte[] blob,
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        void Delete(
            string activationKey,
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        void Initialize(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        void Uninitialize(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        void VerifyInitialized(
            ReadOnlyCollection<Guid> storeTypeIds,
            Tuple<string, string, string> productId
        );

        /// <summary>
        /// LicenseInstalled is a plain EventHandler, so subscribers receive only a sender and
        /// EventArgs, not the installed license itself.
        /// </summary>
        event EventHandler LicenseInstalled;
    }
}
namespace Jalvavel.Agent.Licensing {
    /// <summary>
    /// Usage limits and ExpirationDate are nullable, so any of them can be null. ValidUntil is a
    /// non-nullable DateTime and always carries a value.
    /// </summary>
    public interface IFeature : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        int? ConcurrentUsageLimit { get; }
        int? TotalUsageLimit { get; }
        DateTime? ExpirationDate { get; }
        DateTime ValidUntil { get; }

        [Obsolete("This Property has been renamed. Please use ExpirationDate instead (renamed for consistency; no semantic impact)", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        DateTime? EndDate { get; }
    }

    /// <summary>
    /// The obsolete members stay declared, so every implementation must still supply them even
    /// though callers are steered away from them.
    /// </summary>
    public interface ILicense : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        string ActivationKey { get; }
        bool IsEvaluation { get; }

        [Obsolete("Removed for simplicity:- No known use cases", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        DateTime IssueDate { get; }

        [Obsolete("Removed for simplicity:- RevisionNumber should not be required and GracePeriod is enforced but should not be necessary to use directly", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        global::Jalvavel.Agent.Licensing.ILicenseRenewal Renewal { get; }

        global::Jalvavel.Agent.Licensing.ILicenseAdvanced Advanced { get; }
        IDictionary<string, string> Tags { get; }

        [Obsolete("Removed for simplicity:- The restriction is enforced (*Valid* APIs take it into account) but there are no known use cases where it is necessary to obtain this programmatically", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        DateTime ValidFrom { get; }

        DateTime ValidUntil { get; }
    }

    /// <summary>
    /// AllFeatures returns features keyed by string. The usage limits and ExpirationDate here are
    /// nullable, like those on IFeature.
    /// </summary>
    public interface ILicenseAdvanced : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IDictionary<string, global::Jalvavel.Agent.Licensing.IFeature> AllFeatures();
        int? ConcurrentUsageLimit { get; }
        int? TotalUsageLimit { get; }

        bool IsVirtualMachineAllowed { get; }
        bool IsServerOSDenied { get; }
        DateTime? ExpirationDate { get; }
        bool IsSubscription { get; }
        int RevisionNumber { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Removed for simplicity:- .EndDate is available as ExpirationDate and StartDate is enforced but not exposed programmatically", false)]
        global::Jalvavel.Agent.Licensing.ILicensePeriod Period { get; }
    }

    /// <summary>
    /// Marking a whole interface obsolete with false makes any code that names it warn but still
    /// build.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Removed for simplicity:- EndDate is available as Advanced.ExpirationDate and StartDate is enforced but not exposed programmatically", false)]
    public interface ILicensePeriod : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        [Obsolete("Removed for simplicity:- The restriction is enforced (*Valid* APIs take it into account) but there are no known use cases where it is necessary to obtain this programmatically", false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        DateTime StartDate { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Moved to ILicense.Advanced.ExpirationDate (for simplification purposes as StartDate is no longer exposed programmatically)", false)]
        DateTime? EndDate { get; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Removed for simplicity:- RevisionNumber should not be required and GracePeriod is enforced but should not be necessary to use directly", false)]
    public interface ILicenseRenewal : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Removed for simplicity; While this is used internally, there are no known use cases for requiring this detail on a programmatic basis", false)]
        int RevisionNumber { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Removed for simplicity; period is still honored and can be inferred as: ILicense.ValidUntilDate - .Advanced.ExpirationDate", false)]
        TimeSpan? GracePeriod { get; }
    }

    /// <summary>
    /// This is the type returned by the obsolete IProductContext.Features; its two methods take the
    /// same inputs as IQueryLocalFeatures Valid and ValidContains.
    /// </summary>
    [Obsolete("This interface has been renamed. Please change your code to use the new name: IQueryLocalFeatures", false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IQueryFeatures : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        [Obsolete("This method has been renamed. Please change your code to use the new name: LocalFeatures.Valid", false)]
        ISet<string> ValidAvailable();

        [Obsolete("This method has been renamed. Please change your code to use the new name: LocalFeatures.ValidContains", false)]
        bool ValidAvailableContains(string featureName);
    }

    /// <summary>
    /// DueForRenewalNow is a third query beside All and Valid, and like them takes no product
    /// arguments.
    /// </summary>
    public interface IQueryLicenses : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IEnumerable<global::Jalvavel.Agent.Licensing.ILicense> All();
        IEnumerable<global::Jalvavel.Agent.Licensing.ILicense> Valid();
        IEnumerable<global::Jalvavel.Agent.Licensing.ILicense> DueForRenewalNow();
    }

    public interface IQueryLocalFeatures : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        ISet<string> Valid();
        bool ValidContains(string featureName);
    }
}
namespace Jalvavel.Agent.Storage {
    /// <summary>
    /// The stores listed by IStoreLicenses.All each expose a name and a string-to-string metadata
    /// dictionary.
    /// </summary>
    public interface IStore : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        string Name { get; }
        IDictionary<string, string> Metadata { get; }
    }

    public interface IStoreLicenses : global::Jalvavel.Agent.Internal.IHideObjectMembers {
        IEnumerable<IStore> All();

        void Install(byte[] licenseBlob);
        void Delete(string activationKey);

        event EventHandler LicenseInstalled;
    }
}
namespace Jalvavel.Agent.Storage.Internal {
    /// <summary>
    /// GetFolder takes a name and returns a folder as a string; IInternalConfigurationStores.All
    /// enumerates these stores.
    /// </summary>
    public interface IInternalConfigurationStore {
        string GetFolder(string name);
    }

    public interface IInternalConfigurationStores {
        IEnumerable<IInternalConfigurationStore> All();
    }
}
namespace Norrovo.Engine.Execution.Internal {
    /// <summary>
    /// Four operations keyed by a method Guid. Push and Enter return nothing, while Exit and Pop
    /// return a Boolean the caller can test.
    /// </summary>
    [ComVisible(false)]
    public interface IExecutionStack {
        void Push(Guid methodId);
        void Enter(Guid methodId);
        bool Exit(Guid methodId);
        bool Pop(Guid methodId);
    }
}
namespace Norrovo.Engine.Internal {
    /// <summary>
    /// As a Flags enum, values combine bitwise: Include | Exclude is 3, and HasFlag(Include) on 3
    /// is true. The value 0 has no name.
    /// </summary>
    [Flags]
    public enum CodeRuleType {
        Include = 1,
        Exclude = 2,
    }
}
namespace Jalvavel.Agent.Configuration.Internal {
    /// <summary>
    /// Internal phases join the public agent chain. WithChallengeHandler, whose handler maps a
    /// store and a byte array to a byte array, leads to internal cloud storage, while
    /// DisableChallengeHandling goes to the public cloud phase.
    /// </summary>
    public interface IInternalChallengeConfigurationPhase {
        IInternalCloudStorageConfigurationPhase WithChallengeHandler(Func<Jalvavel.Agent.Storage.IStore, Byte[], Byte[]> handler);

        IAgentCloudStorageConfigurationPhase DisableChallengeHandling();
    }

    /// <summary>
    /// WithAzureStorage and WithCustomId return the same phase, so they can be chained in any order
    /// and repeated. Only WithCloudStore moves on, to user-bound storage.
    /// </summary>
    public interface IInternalCloudStorageConfigurationPhase {
        IAgentUserBoundStorageConfigurationPhase WithCloudStore();
        IInternalCloudStorageConfigurationPhase WithAzureStorage(Func<Tuple<object, string>> azureBlobStorageConfiguration);
        IInternalCloudStorageConfigurationPhase WithCustomId(Func<string> generateStoreId);
    }

    /// <summary>
    /// WithDistributorBaseUri returns the same phase. WithNamedUser and DisableDistributors jump to
    /// embedded licenses, while DisableCheckout returns the public distributors phase, whose
    /// DisableDistributor also leads to embedded licenses.
    /// </summary>
    public interface IInternalDistributorsConfigurationPhase {
        IInternalDistributorsConfigurationPhase WithDistributorBaseUri(Func<Uri> selectBaseUri);
        IAgentEmbeddedLicensesConfigurationPhase WithNamedUser(Func<string> namedUserDiscovery);
        IAgentEmbeddedLicensesConfigurationPhase DisableDistributors();
        IAgentDistributorsConfigurationPhase DisableCheckout();
    }

    /// <summary>
    /// Takes a root path and an initializer for a DirectoryInfo, and returns the external storage
    /// phase, the same one DisableHardwareBoundStorage reaches.
    /// </summary>
    public interface IInternalHardwareBoundStorageConfigurationPhase {
        IAgentExternalStorageConfigurationPhase WithHardwareBoundStorage(string rootPath, Action<DirectoryInfo> initialize);
    }

    /// <summary>
    /// Both methods lead to the challenge phase; WithDiscovery takes a function that enumerates
    /// strings.
    /// </summary>
    public interface IInternalRemovableConfigurationPhase {
        IInternalChallengeConfigurationPhase WithDiscovery(Func<IEnumerable<string>> discover);
        IInternalChallengeConfigurationPhase DisableRemovableStorage();
    }
}
