/*
 * Assembly attribute holding a marketing product name. GetAssemblyMarketingName prefers it over
 * AssemblyProductAttribute.
 */
using System;

namespace Utility.Logging
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public class AssemblyMarketingProductNameAttribute : Attribute
    {
        private readonly string name;

        public AssemblyMarketingProductNameAttribute(string name)
        {
            this.name = name;
        }

        public string Name => name;
    }
}
