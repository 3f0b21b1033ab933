using System;

namespace CryptoObfuscatorHelper
{
    // Marks what the obfuscator is to leave alone; it has no effect at run time.
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class ObfuscationAttribute : Attribute
    {
        public bool ApplyToMembers { get; set; } = true;
        public bool Exclude { get; set; } = true;
    }
}
