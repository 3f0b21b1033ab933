using System.Windows.Input;

namespace ModelView.Commands
{
    /// <summary>
    /// The commands that show a symbol: in this model, in a new one, in the matching one, in the
    /// portfolio or in the IntelliMarket.
    /// </summary>
    public static class NoteCommands
    {
        public static readonly RoutedCommand ViewSymbolInThisModel = new RoutedCommand(nameof(ViewSymbolInThisModel), typeof(NoteCommands));

        public static readonly RoutedCommand ViewSymbolInNewModel = new RoutedCommand(nameof(ViewSymbolInNewModel), typeof(NoteCommands));

        public static readonly RoutedCommand ViewSymbolInMatchingModel = new RoutedCommand(nameof(ViewSymbolInMatchingModel), typeof(NoteCommands));

        public static readonly RoutedCommand ViewInPortfolio = new RoutedCommand(nameof(ViewInPortfolio), typeof(NoteCommands));

        public static readonly RoutedCommand ViewInIntellimarket = new RoutedCommand(nameof(ViewInIntellimarket), typeof(NoteCommands));
    }
}
