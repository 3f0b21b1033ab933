/*
 * Defines four GUID-formatted string constants as internal compile-time values, usable anywhere in
 * the assembly and in constant expressions such as attribute arguments.
 */
#pragma warning disable 1591


namespace MarketView
{
    #line default
    internal static class IdentifierConstants
    {
        internal const string FirstIdentifier = "0AC0837C-BBF8-452A-850D-79D08E667CA7";
        internal const string SecondIdentifier = "1777F761-68AD-4D8A-87BD-30B759FA33DD";
        internal const string ThirdIdentifier = "FDD39AD0-238F-46AF-ADB4-6C85480369C7";
        internal const string FourthIdentifier = "5E6C858F-0E22-4760-9AFE-EA3317B67173";
    }
}
