// Stand-in for the licensing agent runtime (agent and product contexts, core licensing, activation and
// store services, the execution engine and the permuted-method dispatcher). It ALWAYS REFUSES: it holds
// no licence and no feature, stores none, every activation fails, and a protected or permuted method
// body is never run. Compiled into the Jalvavel assembly, whose own classes (LicenseQuery,
// ActivationClient, ExecutionServices) it joins.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Jalvavel.Agent;
using Jalvavel.Agent.Activation;
using Jalvavel.Agent.Configuration;
using Jalvavel.Agent.Configuration.Internal;
using Jalvavel.Agent.Configuration.Product;
using Jalvavel.Agent.Execution;
using Jalvavel.Agent.Internal.CoreServices;
using Jalvavel.Agent.Licensing;
using Jalvavel.Agent.Storage;
using Norrovo.Engine.Execution.Internal;
using Slps.Engine.Execution.Internal;

namespace Jalvavel.Agent
{
    public static class AgentContext
    {
        public static IAgentContext For(string permutationShortCode, Assembly identifyingAssembly)
        {
            var agent = new RefusingAgentContext(permutationShortCode);
            if (identifyingAssembly != null)
            {
                Internal.Contexts.AgentContextsInternal.Instance.Register(identifyingAssembly, agent);
            }
            return agent;
        }
    }

    public static class ProductContextExtensions
    {
        public static IActivateLicensesAdvanced Advanced(this IActivateLicenses that) => (IActivateLicensesAdvanced)that;

        public static string CreateManualActivationRequest(this IActivateLicensesAdvanced that, string activationKey) => that.CreateManualActivationRequest(activationKey, null);

        public static IInitializeStores ForInitialization(this IStoreLicenses that) => (IInitializeStores)that;
    }

    sealed class RefusingAgentContext : IAgentContext
    {
        readonly ConcurrentDictionary<Tuple<string, string>, ProductContext> products = new ConcurrentDictionary<Tuple<string, string>, ProductContext>();

        public RefusingAgentContext(string permutationId)
        {
            PermutationId = permutationId;
        }

        public string PermutationId { get; }

        public string VendorName => throw new NotSupportedException("The stand-in licensing runtime holds no vendor.");

        public void Configure(Func<IAgentCommenceConfigurationPhase, IAgentCompletedConfigurationPhase> composer) => composer(new ConfigurationPhases.AgentPhase());

        public IProductContext ProductContextFor(string productName, string productVersion) =>
            products.GetOrAdd(Tuple.Create(productName, productVersion), p => new ProductContext(PermutationId, p.Item1, p.Item2));
    }
}

namespace Jalvavel.Agent.Internal.Contexts
{
    public sealed class AgentContextsInternal
    {
        public static readonly AgentContextsInternal Instance = new AgentContextsInternal();

        readonly ConcurrentDictionary<Assembly, IAgentContext> agents = new ConcurrentDictionary<Assembly, IAgentContext>();

        internal void Register(Assembly assembly, IAgentContext agent) => agents[assembly] = agent;

        public IProductContext QueryProductContext(Tuple<string, string> productReference, Assembly protectedAssembly)
        {
            if (!agents.TryGetValue(protectedAssembly, out var agent))
            {
                throw new NotLicensedException("No licensing agent is set up for " + protectedAssembly.GetName().Name + ".");
            }
            return agent.ProductContextFor(productReference.Item1, productReference.Item2);
        }
    }
}

namespace Slps.Engine.Execution.Internal
{
    public sealed class AssemblyControlInfo
    {
        public Tuple<string, string> ProductReference { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public bool AllowProtectedCache { get; set; }
        public int Sovereignty { get; set; }
    }

    public static class AssemblyLicenseUtilities
    {
        /// <summary>The control information lives in the protected build; a stand-in has none to give.</summary>
        public static AssemblyControlInfo FetchAssemblyControlInfo(string assemblyId, Assembly protectedAssembly)
        {
            throw new NotLicensedException("No licence control information for assembly " + assemblyId + " (" + protectedAssembly?.GetName().Name + ").");
        }
    }

    internal sealed class ProductContext : IProductContext
    {
        readonly RefusingServices services = new RefusingServices();
        readonly string permutationId;

        public ProductContext(string permutationId, string productName, string productVersion)
        {
            this.permutationId = permutationId;
            ProductName = productName;
            ProductVersion = productVersion;
            var productConfig = Tuple.Create(permutationId, productName, productVersion);
            var storeIds = new ReadOnlyCollection<Guid>(new Guid[0]);
            var query = new LicenseQuery(storeIds, services, productConfig);
            Licenses = query;
            LocalFeatures = query;
            Features = query;
            Stores = services;
            Activation = new ActivationClient(Stores.Install, storeIds, services, productConfig);
        }

        public string ProductName { get; }
        public string ProductVersion { get; }
        public IActivateLicenses Activation { get; }
        public IQueryLicenses Licenses { get; }
        public IQueryFeatures Features { get; }
        public IQueryLocalFeatures LocalFeatures { get; }
        public IStoreLicenses Stores { get; }

        internal IExecutionEngine ExecutionEngine => services;

        internal Tuple<string, string, string> GetProductMetadata(Tuple<string, string> nameAndVersion) => Tuple.Create(permutationId, nameAndVersion.Item1, nameAndVersion.Item2);

        public void Configure(Func<IProductCommenceConfigurationPhase, IProductCompletedConfigurationPhase> composer) => composer(new ConfigurationPhases.ProductPhase());
    }

    /// <summary>The core services of one product: no licence, no feature, no stored licence, no activation, no protected body.</summary>
    internal sealed class RefusingServices : ICoreLicensingServices, ICoreActivationServices, IStoreLicenses, IInitializeStores, IExecutionEngine
    {
        static Exception Refused() => new ActivationTransmissionException("No activation server is available: this licensing runtime is a stand-in that refuses every activation.", null);

        public IEnumerable<ILicense> All(ReadOnlyCollection<Guid> storeTypeIds, Tuple<string, string, string> productId) => Enumerable.Empty<ILicense>();
        public IEnumerable<ILicense> Valid(ReadOnlyCollection<Guid> storeTypeIds, Tuple<string, string, string> productId) => Enumerable.Empty<ILicense>();
        public ISet<string> ValidFeatures(ReadOnlyCollection<Guid> storeTypeIds, Tuple<string, string, string> productId) => new HashSet<string>();
        public bool ValidFeaturesContains(string featureName, ReadOnlyCollection<Guid> storeTypeIds, Tuple<string, string, string> productId) => false;

        /// <summary>An activation key is five groups of five letters or digits joined by dashes.</summary>
        public bool IsWellFormed(string activationKey)
        {
            var groups = activationKey.Split('-');
            return groups.Length == 5 && groups.All(g => g.Length == 5 && g.All(c => c < 128 && char.IsLetterOrDigit(c)));
        }

        byte[] ICoreActivationServices.CreateRequest(string activationKey, Tuple<string, string, string> productId, ReadOnlyCollection<Guid> storeTypeIds, object state) => throw RefuseKey(activationKey);
        string ICoreActivationServices.CreateManualActivationRequest(string activationKey, Tuple<string, string, string> productId, ReadOnlyCollection<Guid> storeTypeIds, object state) => throw RefuseKey(activationKey);

        Exception RefuseKey(string activationKey) => IsWellFormed(activationKey) ? Refused() : new ArgumentException("Malformed activation key.", nameof(activationKey));

        public Task<int> GetCurrentRevisionAync(string activationKey, Tuple<string, string> productId) => Faulted<int>();
        public Task<byte[]> SendRequestAsync(byte[] requestBlob, Tuple<string, string> productId) => Faulted<byte[]>();
        public Uri ComputeActivationUrl(Tuple<string, string> productId, int previousAttempts) => throw Refused();

        static Task<T> Faulted<T>()
        {
            var refused = new TaskCompletionSource<T>();
            refused.SetException(Refused());
            return refused.Task;
        }

        IEnumerable<IStore> IStoreLicenses.All() => Enumerable.Empty<IStore>();
        public void Install(byte[] licenseBlob) => throw new InvalidOperationException("The stand-in licensing runtime stores no licence.");
        public void Delete(string activationKey) { }
        public event EventHandler LicenseInstalled { add { } remove { } }

        public void Initialize() { }
        public void Uninitialize() { }
        public void Verify() { }

        public object Execute(IExecutionEngineParams invocationParameters, Guid methodId, bool allowProtectedCache, Tuple<string, string, string> productMetadata,
            string assemblyId, Assembly protectedAssembly, int sovereignty) =>
            throw new NotLicensedException("The protected body of method " + methodId + " is not run: no licence covers it.");
    }
}

namespace Jalvavel.Agent.Core.Execution
{
    public static class PermutedExecutionServices
    {
        /// <summary>The permuted bodies are hidden in the protected build; none is ever run here.</summary>
        public static object ExecuteMethod(object target, string methodId, string assemblyId, object[] arguments)
        {
            throw new NotLicensedException("The permuted body " + methodId + " is not run: no licence covers it.");
        }
    }
}
