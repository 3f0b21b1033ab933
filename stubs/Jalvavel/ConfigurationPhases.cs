// Stand-in for the licensing agent's fluent configuration (phases and the steps the start code calls).
// The phases only lead from one step to the next: the choices made on the way are not kept, since this
// stand-in runtime keeps no licence anywhere (see AgentRuntime.cs). Compiled into the Jalvavel assembly.
using System;
using System.Net;
using Jalvavel.Agent.Configuration.Internal;
using Jalvavel.Agent.Configuration.Product;
using Jalvavel.Agent.Configuration.Product.Activation;

namespace Jalvavel.Agent.Configuration
{
    public interface IAgentCompletedConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers
    {
    }

    /// <summary>The steps the generated start code names, each the phase member of the same type.</summary>
    public static class AgentConfigurationSteps
    {
        public static IAgentHardwareBoundStorageConfigurationPhase WithLocalHardwareBoundStorage(this IAgentCommenceConfigurationPhase that, string basePath, string relativePath) => that.DisableLocalStore();

        public static IAgentHardwareBoundStorageConfigurationPhase WithoutHardwareBoundStorage(this IAgentCommenceConfigurationPhase that) => that.DisableLocalStore();

        public static IAgentExternalStorageConfigurationPhase WithoutExternalStorage(this IAgentHardwareBoundStorageConfigurationPhase that) => that.DisableHardwareBoundStorage();

        public static IAgentCloudStorageConfigurationPhase WithoutCloudStorage(this IAgentExternalStorageConfigurationPhase that) => that.DisableRemovableStorage();

        public static IAgentUserBoundStorageConfigurationPhase WithSoftwarePotentialDistributor(this IAgentCloudStorageConfigurationPhase that) => that.DisableCloudStorage();

        public static IAgentDistributorsConfigurationPhase AndInternetDistributor(this IAgentUserBoundStorageConfigurationPhase that) => that.DisableUserBoundStorage();

        public static IAgentEmbeddedLicensesConfigurationPhase WithoutEmbeddedLicenses(this IAgentDistributorsConfigurationPhase that) => that.DisableDistributor();

        public static IAgentCompletedConfigurationPhase CompleteWithDefaults(this IAgentDistributorsConfigurationPhase that) => that.DisableDistributor().InternalCompleteWithDefaults();

        public static IAgentCompletedConfigurationPhase CompleteWithDefaults(this IAgentEmbeddedLicensesConfigurationPhase that) => that.InternalCompleteWithDefaults();

        public static IProductActivationConfigurationPhase WithDefaultStorage(this IProductCommenceConfigurationPhase that) => that.Activation;

        public static IProductConfigurationPhaseTail WithActivation(this IProductActivationConfigurationPhase that, Func<IProductActivationCommenceConfigurationPhase, IProductActivationCompletedConfigurationPhase> composer) => that.Customize(composer);

        public static IProductActivationTransmissionEndpointConfigurationPhase WithDefaultEndpoint(this IProductActivationTransmissionCommenceConfigurationPhase that) => that.WithRetryPolicy((exception, previousAttempts) => false);

        public static IProductActivationTransmissionProxyConfigurationPhase WithMonitoring(this IProductActivationTransmissionHooksConfigurationPhase that, Action<IActivationAttemptContext> monitor) => that.BeforeEachAttempt(monitor);

        public static IProductActivationTransmissionConfigurationPhaseTail WithProxy(this IProductActivationTransmissionProxyConfigurationPhase that, Func<Uri, IWebProxy> proxyPolicy) => that.WithProxyConfigurationPolicy(proxyPolicy);

        public static IProductActivationDeviceLabelTailConfigurationPhase WithDeviceLabel(this IProductActivationDeviceLabelConfigurationPhase that, Action<IActivationDeviceLabelContext> deviceLabelPolicy) => that.WithDeviceLabelPolicy(deviceLabelPolicy);
    }
}

namespace Jalvavel.Agent.Configuration.Product
{
    public interface IProductCompletedConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers
    {
    }
}

namespace Jalvavel.Agent.Configuration.Product.Activation
{
    public interface IProductActivationCompletedConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers
    {
    }

    public interface IProductActivationTransmissionEndpointConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers
    {
        IProductActivationTransmissionHooksConfigurationPhase WithDefaultTimeouts();
    }

    public interface IProductActivationTransmissionCompletedConfigurationPhase : global::Jalvavel.Agent.Internal.IHideObjectMembers
    {
    }
}

namespace Jalvavel.Agent.Configuration.Internal
{
    public static class ConfigurationPhases
    {
        static NotSupportedException NotAvailable() => new NotSupportedException("Not available in the stand-in licensing runtime.");

        /// <summary>The agent's storage and embedded-licence steps, from the first to the completed phase.</summary>
        public sealed class AgentPhase : IAgentCommenceConfigurationPhase, IAgentHardwareBoundStorageConfigurationPhase, IAgentExternalStorageConfigurationPhase,
            IAgentEmbeddedLicensesConfigurationPhase, IAgentCompletedConfigurationPhase
        {
            public IAgentExternalStorageConfigurationPhase DisableLocalBoundStorage() => this;
            public IAgentHardwareBoundStorageConfigurationPhase DisableLocalStore() => this;
            public IAgentExternalStorageConfigurationPhase DisableHardwareBoundStorage() => this;
            public IAgentEmbeddedLicensesConfigurationPhase DisableExternalStorage() => this;
            public IAgentCloudStorageConfigurationPhase DisableRemovableStorage() => new CloudStoragePhase();
            public IAgentCompletedConfigurationPhase DisableEmbeddedLicenses() => this;
            public IAgentCompletedConfigurationPhase WithEmbeddedLicensesAutoDetected() => this;
        }

        public sealed class CloudStoragePhase : IAgentCloudStorageConfigurationPhase, IInternalCloudStorageConfigurationPhase
        {
            public IAgentUserBoundStorageConfigurationPhase DisableCloudStorage() => ToUserBoundStoragePhase();
            public IAgentUserBoundStorageConfigurationPhase ToUserBoundStoragePhase() => new UserBoundStoragePhase();
            public IAgentUserBoundStorageConfigurationPhase WithCloudStore() => throw NotAvailable();
            public IInternalCloudStorageConfigurationPhase WithAzureStorage(Func<Tuple<object, string>> azureBlobStorageConfiguration) => throw NotAvailable();
            public IInternalCloudStorageConfigurationPhase WithCustomId(Func<string> generateStoreId) => throw NotAvailable();
        }

        public sealed class UserBoundStoragePhase : IAgentUserBoundStorageConfigurationPhase
        {
            public IAgentDistributorsConfigurationPhase DisableUserBoundStorage() => new DistributorsPhase();
            public IInternalDistributorsConfigurationPhase ToDistributorsPhase() => new DistributorsPhase();
            public IAgentUserBoundStorageConfigurationPhase WithCoreParameter(string name, object value) => this;
            public IAgentUserBoundStorageConfigurationPhase WithStoreTypeId(Guid storeTypeId) => this;
        }

        public sealed class DistributorsPhase : IAgentDistributorsConfigurationPhase, IInternalDistributorsConfigurationPhase
        {
            public IAgentEmbeddedLicensesConfigurationPhase DisableDistributor() => new AgentPhase();
            public IAgentEmbeddedLicensesConfigurationPhase DisableDistributors() => new AgentPhase();
            public IAgentDistributorsConfigurationPhase DisableCheckout() => this;
            public IInternalDistributorsConfigurationPhase WithDistributorBaseUri(Func<Uri> selectBaseUri) => throw NotAvailable();
            public IAgentEmbeddedLicensesConfigurationPhase WithNamedUser(Func<string> namedUserDiscovery) => throw NotAvailable();
        }

        /// <summary>The product's activation steps; each composer is run on the same phase.</summary>
        public sealed class ProductPhase : IProductCommenceConfigurationPhase, IProductActivationConfigurationPhase, IProductConfigurationPhaseTail, IProductCompletedConfigurationPhase,
            IProductActivationCommenceConfigurationPhase, IProductActivationTransmissionConfigurationPhase, IProductActivationDeviceLabelConfigurationPhase,
            IProductActivationDeviceLabelTailConfigurationPhase, IProductActivationConfigurationPhaseTail, IProductActivationCompletedConfigurationPhase,
            IProductActivationTransmissionCommenceConfigurationPhase, IProductActivationTransmissionEndpointConfigurationPhase, IProductActivationTransmissionHooksConfigurationPhase,
            IProductActivationTransmissionProxyConfigurationPhase, IProductActivationTransmissionConfigurationPhaseTail, IProductActivationTransmissionCompletedConfigurationPhase
        {
            public IProductActivationConfigurationPhase Activation => this;

            public IProductConfigurationPhaseTail Customize(Func<IProductActivationCommenceConfigurationPhase, IProductActivationCompletedConfigurationPhase> composer)
            {
                composer(this);
                return this;
            }

            IProductCompletedConfigurationPhase IProductConfigurationPhaseTail.CompleteWithDefaults() => this;
            IProductActivationCompletedConfigurationPhase IProductActivationDeviceLabelTailConfigurationPhase.CompleteWithDefaults() => this;
            IProductActivationCompletedConfigurationPhase IProductActivationConfigurationPhaseTail.CompleteWithDefaults() => this;
            IProductActivationTransmissionCompletedConfigurationPhase IProductActivationTransmissionConfigurationPhaseTail.CompleteWithDefaults() => this;

            public IProductActivationTransmissionConfigurationPhase WithTagging(Action<IActivationTaggingContext> applyTagsUsingState) => this;

            public IProductActivationDeviceLabelConfigurationPhase WithTransmission(Func<IProductActivationTransmissionCommenceConfigurationPhase, IProductActivationTransmissionCompletedConfigurationPhase> composer)
            {
                composer(this);
                return this;
            }

            public IProductActivationDeviceLabelTailConfigurationPhase WithDeviceLabelPolicy(Action<IActivationDeviceLabelContext> applyDeviceLabelCustomization) => this;
            public IProductActivationTransmissionEndpointConfigurationPhase WithRetryPolicy(Func<Exception, int, bool> shouldRetryAfterExceptionWithPreviousAttempts) => this;
            public IProductActivationTransmissionHooksConfigurationPhase WithDefaultTimeouts() => this;
            public IProductActivationTransmissionProxyConfigurationPhase BeforeEachAttempt(Action<IActivationAttemptContext> beforeEachAttemptAction) => this;
            public IProductActivationTransmissionConfigurationPhaseTail WithProxyConfigurationPolicy(Func<Uri, IWebProxy> applyProxyConfigurationPolicy) => this;
        }
    }
}
