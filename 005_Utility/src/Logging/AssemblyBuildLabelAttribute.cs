/*
 * Assembly-level attribute storing one string, exposed as Name. It is allowed once per assembly
 * and is not inherited.
 */
using System;

namespace Utility.Logging
{
    [AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = false)]
    public class AssemblyBuildLabelAttribute : Attribute
    {
        private readonly string name;

        public AssemblyBuildLabelAttribute(string name)
        {
            this.name = name;
        }

        public string Name => name;
    }
}
