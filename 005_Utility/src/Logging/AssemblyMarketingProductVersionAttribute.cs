/*
 * Assembly attribute holding a marketing version string, allowed once per assembly.
 * GetAssemblyMarketingVersion returns it, falling back to the informational version when it is
 * absent.
 */
using System;

namespace Utility.Logging
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public class AssemblyMarketingProductVersionAttribute : Attribute
    {
        private readonly string marketingProductVersion;

        public AssemblyMarketingProductVersionAttribute(string marketingProductVersion)
        {
            this.marketingProductVersion = marketingProductVersion;
        }

        public string MarketingProductVersion => marketingProductVersion;
    }
}
