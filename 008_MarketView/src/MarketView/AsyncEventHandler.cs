/*
 * Event handler delegate returning a Task, so callers can await handlers.
 */
using System.Threading.Tasks;

namespace MarketView
{
	internal delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);
}
