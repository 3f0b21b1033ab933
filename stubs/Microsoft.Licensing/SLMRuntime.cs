// Stand-in for the legacy licensing runtime (Microsoft.Licensing) that 009's LegacyLicense reads.
// It ALWAYS REFUSES: it finds no legacy licence and no machine store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Licensing
{
    public enum LicenseState
    {
        StateValid
    }

    public interface ILicenseLimitations
    {
        DateTime ExpireDate { get; }
    }

    public interface ILicense
    {
        string ActivationKey { get; }
        LicenseState State { get; }
        DateTime ActualExpirationDate { get; }
        ILicenseLimitations Limitations { get; }
        void Uninstall();
    }

    public class LicenseStore
    {
        public string StoreId { get; }
    }

    public class LicenseStores
    {
        public LicenseStore MachineStore => null;
    }

    public class LicenseCollection
    {
        public IEnumerable<ILicense> GetLicenses(string productName, string productVersion) => Enumerable.Empty<ILicense>();
    }

    public class SLMRuntime
    {
        public SLMRuntime(string permutationId)
        {
        }

        public LicenseCollection Licenses { get; } = new LicenseCollection();

        public LicenseStores LicenseStores { get; } = new LicenseStores();
    }
}
