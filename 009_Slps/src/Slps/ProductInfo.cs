/*
 * Reads the product identity from the executing assembly's configuration attribute, a
 * comma-separated string whose fields are taken by position. The fields are parsed once in static
 * initialisers and exposed as read-only properties. A missing attribute or fewer than four fields
 * makes the type fail to initialise.
 */
using System;
using System.Reflection;

namespace Slps
{
    [Obfuscation(ApplyToMembers = true, StripAfterObfuscation = true, Exclude = false)]
    public static class ProductInfo
    {
        [Obfuscation(Exclude = false)]
        enum Config
        {
            ProductName = 0,
            ProductVersion = 1,
            PermutationId = 2,
            AllowedVersion = 3
        };

        [Obfuscation(Exclude = false)]
        const char fieldSeparator = ',';

        /// <summary>
        /// For example, "Name,1.0,7,2" gives name "Name", version "1.0", permutation "7" and
        /// allowed version "2".
        /// </summary>
        [Obfuscation(Exclude = false)]
        static readonly string[] targetConfiguration = ((AssemblyConfigurationAttribute)Assembly
                .GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyConfigurationAttribute), inherit: false)[0])
            .Configuration.Split(new char[] { fieldSeparator });

        [Obfuscation(Exclude = false)]
        static readonly string targetProductName = targetConfiguration[(int)Config.ProductName];

        [Obfuscation(Exclude = false)]
        static readonly string targetProductVersion = targetConfiguration[(int)Config.ProductVersion];

        [Obfuscation(Exclude = false)]
        static readonly string targetPermutationId = targetConfiguration[(int)Config.PermutationId];

        [Obfuscation(Exclude = false)]
        static readonly string allowedVersion = targetConfiguration[(int)Config.AllowedVersion];

        [Obfuscation(Exclude = true)]
        public static string TargetProductName => targetProductName;

        [Obfuscation(Exclude = true)]
        public static string TargetProductVersion => targetProductVersion;

        [Obfuscation(Exclude = true)]
        public static string TargetPermutationId => targetPermutationId;

        [Obfuscation(Exclude = true)]
        public static string TargetAllowedVersion => allowedVersion;

    }
}
