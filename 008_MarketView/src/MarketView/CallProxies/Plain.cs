// Call proxies with plain or hashed class names: each method forwards to the framework or project member
// that its call sites imply. Some more are in Plain.*.cs.
using System;
using System.Collections.Generic;
using BusinessServer;
using DataModel;
using Utility.Helpers;
using Utility.Logging;

namespace MarketView
{
    // Strings

    internal static class NameComparer
    {
        internal static bool Invoke(string a, string b) => a != b;
    }

    internal static class SingletonMarker007
    {
        internal static bool Invoke(string s) => s.HasValue();
    }

    // Logging

    internal static class DiagnosticLog
    {
        internal static void Invoke(string message) => Log.Write(message);
    }

    // Exceptions

    internal static class PowerSaver { internal static bool Call(Exception e) => e.IsDataSubscriptionException(); }

    // Data model: markets and categories

    internal static class SageHolder
    {
        internal static string Invoke(ComplexMarket market) => market.LicenseCode;
        internal static string cf74c20d2d15aa6583d86c62ec355a958(ComplexMarket market) => market.LicenseCode;
    }

    internal static class CategoryFallbackNameProvider { internal static string Invoke(Category category) => category.Name; }

    internal static class ComplexMarketQuery { internal static List<ComplexMarket> Invoke(INonVolatileSchemaManager data, long categoryId) => data.LoadComplexMarketsByCategoryId(categoryId); }

    internal static class MarketProvider { internal static List<ComplexMarket> cf74c20d2d15aa6583d86c62ec355a958(INonVolatileSchemaManager data) => data.LoadComplexMarkets(); }

    // Settings and licence credentials

    internal static class SingletonMarker112 { internal static GlobalSettingsManager Invoke() => GlobalSettingsManager.Instance; }

    internal static class UserNameWriter { internal static void Execute(GlobalSettingsManager settings, string userName) => settings.UserName = userName; }

    internal static class Sheave { internal static bool Invoke() => Slps.License.IsEvaluation; }

    internal static class ValeHolder
    {
        internal static bool Invoke(string feature) => Slps.License.IsFeatureLicensed(feature);
        internal static bool IsEnabled(string feature) => Slps.License.IsFeatureLicensed(feature);
    }

    internal static class CredentialVerifier { internal static bool Invoke(string userName, string password) => DownloadTODS.IsValid(userName, password); }
}
