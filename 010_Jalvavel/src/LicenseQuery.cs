/*
 * Answers license and feature queries for one product. It forwards each call to core licensing
 * services together with the store ids and product tuple fixed at construction. The two feature
 * interfaces behave the same way: ValidAvailable and Valid both call ValidFeatures, and both
 * Contains methods call ValidFeaturesContains. Every member is an explicit implementation, so
 * callers reach them only through the interfaces.
 */
using System;
using System.Collections.Generic;
using Jalvavel.Agent.Internal;
using Jalvavel.Agent.Internal.CoreServices;
using Jalvavel.Agent.Licensing;
using System.Collections.ObjectModel;
using System.Linq;

internal class LicenseQuery : IQueryLicenses, IHideObjectMembers, IQueryLocalFeatures, IQueryFeatures
{
    private readonly ICoreLicensingServices m_coreLicensingServices;
    private readonly Tuple<string, string, string> m_productConfig;
    private readonly ReadOnlyCollection<Guid> m_storeIds;

    internal LicenseQuery(ReadOnlyCollection<Guid> storeIds, ICoreLicensingServices 
        coreLicensingServices, Tuple<string, string, string> productConfig)
    {
        m_productConfig = productConfig;
        m_storeIds = storeIds;
        m_coreLicensingServices = coreLicensingServices;
    }

    IEnumerable<ILicense> IQueryLicenses.All()
    {
        return m_coreLicensingServices.All(m_storeIds, m_productConfig);
    }

    IEnumerable<ILicense> IQueryLicenses.Valid()
    {
        return m_coreLicensingServices.Valid(m_storeIds, m_productConfig);
    }

    IEnumerable<ILicense> IQueryLicenses.DueForRenewalNow()
    {
        // Taken once per call, in local time, and compared against each license's expiration date.
        var now = DateTime.Now;
        var candidates = m_coreLicensingServices.All(m_storeIds, m_productConfig);
        // Where is deferred, so filtering happens when the result is enumerated, still against
        // this captured time. A license is kept only when IsSubscription is exactly true and its
        // expiration is strictly before now. A subscription that expired yesterday is kept, while
        // a non-subscription is dropped whatever its date.
        var filtered = candidates.Where(x => x.Advanced.IsSubscription == true && now > x.Advanced.ExpirationDate);
        return filtered;
    }

    ISet<string> IQueryFeatures.ValidAvailable()
    {
        return m_coreLicensingServices.ValidFeatures(m_storeIds, m_productConfig);
    }

    bool IQueryFeatures.ValidAvailableContains(string featureName)
    {
        return m_coreLicensingServices.ValidFeaturesContains(featureName, m_storeIds, m_productConfig);
    }

    ISet<string> IQueryLocalFeatures.Valid()
    {
        return m_coreLicensingServices.ValidFeatures(m_storeIds, m_productConfig);
    }

    bool IQueryLocalFeatures.ValidContains(string featureName)
    {
        return m_coreLicensingServices.ValidFeaturesContains(featureName, m_storeIds, m_productConfig);
    }

    Type IHideObjectMembers.GetType()
    {
        return GetType();
    }
}
