using System.Windows.Input;

namespace ModelView.Commands
{
    /// <summary>
    /// The portfolio's own commands: remove the selected symbols, or an open view or event view.
    /// </summary>
    public static class PortfolioCommands
    {
        public static readonly RoutedUICommand RemoveSymbols = new RoutedUICommand(nameof(RemoveSymbols), nameof(RemoveSymbols), typeof(PortfolioCommands));

        public static readonly RoutedUICommand RemoveView = new RoutedUICommand(nameof(RemoveView), nameof(RemoveView), typeof(PortfolioCommands));

        public static readonly RoutedUICommand RemoveEventView = new RoutedUICommand(nameof(RemoveEventView), nameof(RemoveEventView), typeof(PortfolioCommands));
    }
}
