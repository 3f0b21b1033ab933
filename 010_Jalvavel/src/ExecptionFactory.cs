/*
 * Declares three internal contracts. The first gives license settings as store type ids plus named
 * parameters. The second is a disposable session that hands out per-product permissions, store,
 * activation, license query and customization, plus one anchor. The third runs a protected method
 * given its invocation parameters, method id, product metadata and assembly.
 */
using System;
using Norrovo.Engine.Execution.Internal;
using System.Collections.ObjectModel;
using System.Reflection;
using Slps.Engine.Execution.Internal;
using Jalvavel.Agent.Configuration.Product;

internal interface ILicenseSettings
{
    ReadOnlyCollection<Guid> StoreTypeIds { get; }
    ReadOnlyCollection<Tuple<string, object>> Parameters { get; }
}

internal interface ILicensingSession : IDisposable
{
    Jalvavel.Agent.Internal.Contexts.Permutations.IPermutationContext GetPermissions(string productId);
    Jalvavel.Agent.Storage.IStoreLicenses GetStore(Tuple<string, string> productId);
    Jalvavel.Agent.Activation.IActivateLicenses GetActivation(Tuple<string, string> productId);
    LicenseQuery GetLicenseQuery(Tuple<string, string> productId);
    Jalvavel.Agent.Internal.Contexts.IAnchorContext GetAnchor();

    /// <summary>
    /// The composer receives the product's commence phase and must return its completed phase.
    /// </summary>
    void Customize(Tuple<string, string> productId, Func<IProductCommenceConfigurationPhase, IProductCompletedConfigurationPhase> composer);
}

internal interface IExecutionEngine
{
    object Execute(IExecutionEngineParams invocationParameters, Guid methodId, bool allowProtectedCache, Tuple<string, string, string> productMetadata,
        string assemblyId, Assembly protectedAssembly, int sovereignty);
}
