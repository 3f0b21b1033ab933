using System.Windows.Input;

namespace ModelView
{
    /// <summary>
    /// Builds the command bindings that views and view models attach their handlers with.
    /// </summary>
    internal static class CommandHandlers
    {
        /// <param name="canExecute">Null leaves the command always enabled.</param>
        internal static CommandBinding CreateCommandBinding(ICommand command, ExecutedRoutedEventHandler executed,
            CanExecuteRoutedEventHandler canExecute)
        {
            return canExecute == null
                ? new CommandBinding(command, executed)
                : new CommandBinding(command, executed, canExecute);
        }

        /// <summary>
        /// The handler's task is awaited on the dispatcher, so its exceptions surface there.
        /// </summary>
        internal static CommandBinding CreateAsyncCommandBinding(ICommand command, ExecutedRoutedEventAsyncHandler executed,
            CanExecuteRoutedEventHandler canExecute)
        {
            return CreateCommandBinding(command, async (sender, e) => await executed(sender, e), canExecute);
        }

        /// <summary>
        /// The binding of a key command such as ApplicationCommands.Delete.
        /// </summary>
        internal static CommandBinding CreateKeyBinding(ICommand command, ExecutedRoutedEventHandler executed,
            CanExecuteRoutedEventHandler canExecute) => CreateCommandBinding(command, executed, canExecute);

        internal static CommandBinding HandlerBinding(ICommand command, ExecutedRoutedEventHandler executed,
            CanExecuteRoutedEventHandler canExecute) => CreateCommandBinding(command, executed, canExecute);

        internal static CommandBinding AsyncHandlerBinding(ICommand command, ExecutedRoutedEventAsyncHandler executed,
            CanExecuteRoutedEventHandler canExecute) => CreateAsyncCommandBinding(command, executed, canExecute);
    }
}
