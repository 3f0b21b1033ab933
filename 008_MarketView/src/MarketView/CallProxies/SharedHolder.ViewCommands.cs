// Call proxies to ViewCommands.
using System.Windows.Input;

namespace MarketView
{
    internal static class SharedHolder0682
    {
        internal static ICommand Get() => ModelView.Commands.ViewCommands.IndicatorProperties;
        internal static ICommand Resolve() => ModelView.Commands.ViewCommands.IndicatorProperties;
        internal static ICommand Call() => ModelView.Commands.ViewCommands.IndicatorProperties;
        internal static ICommand Invoke() => ModelView.Commands.ViewCommands.IndicatorProperties;
    }
}
