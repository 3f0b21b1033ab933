using System;

namespace CryptoObfuscatorHelper
{
    [Flags]
    internal enum RuleVisibility
    {
        None = 0,
        Public = 1,
        Private = 2,
        Protected = 4,
        Internal = 8,
        ProtectedInternal = 0x10,
        /// <summary>
        /// Sum of the five flags: 1+2+4+8+16.
        /// </summary>
        All = 31
    }

    [Flags]
    internal enum RuleTarget
    {
        None = 0,
        Classes = 1,
        Fields = 2,
        Properties = 4,
        Methods = 8,
        Events = 0x10,
        Resources = 0x20,
        All = 63
    }

    internal enum RuleType
    {
        DoNotObfuscate = 0,
        Obfuscate = 1
    }
}
