/*
 * Declares a delegate type for command handlers that return a Task.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace ModelView
{
    public delegate Task ExecutedRoutedEventAsyncHandler(object sender, ExecutedRoutedEventArgs e);
}
