// Call proxies SingletonHolderNNNN: each method forwards to the framework or project member that its
// call sites imply.
using BusinessServer;
using DataModel;

namespace MarketView
{
    internal static class SingletonHolder0172 { internal static long Invoke(ComplexMarket market) => market.CategoryId; }

    internal static class SingletonHolder0234 { internal static string Execute(GlobalSettingsManager settings) => settings.Password; }

    internal static class SingletonHolder0294 { internal static void Execute(GlobalSettingsManager settings, string password) => settings.Password = password; }

    internal static class SingletonHolder1114 { internal static GlobalSettingsManager Invoke() => GlobalSettingsManager.Instance; }

    internal static class SingletonHolder1344 { internal static void Execute(GlobalSettingsManager settings) => settings.Save(); }

    internal static class SingletonHolder222 { internal static string Execute(GlobalSettingsManager settings) => settings.UserName; }
}
