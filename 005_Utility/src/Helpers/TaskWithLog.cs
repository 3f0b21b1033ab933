/*
 * Task.Run wrappers that run the delegate inside a Log.NamedThread scope named after the caller.
 * CallerMemberName fills threadName with the calling method's name, so a call from LoadOrders logs
 * under "LoadOrders" unless a name is passed. No parent name is prefixed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Utility.Logging;

namespace Utility.Helpers
{
    public static class TaskWithLog
    {
        public static Task<TResult> Run<TResult>(Func<TResult> function, [CallerMemberName] string threadName = "")
        {
                return Task.Run(() => 
                    {
                        using (Log.NamedThread(threadName)) 
                        {
                            return function();
                        }
                    });
        }

        public static Task Run(Action action, [CallerMemberName] string threadName = "")
        {
            return Task.Run(() => 
                {
                    using (Log.NamedThread(threadName)) 
                    {
                        action();
                    }
                });
        }

        /// <summary>
        /// param is captured at call time and handed to function on the pool thread.
        /// </summary>
        public static Task<TResult> Run<T, TResult>(Func<T, TResult> function, T param, [CallerMemberName] string threadName = "")
        {
            return Task.Run(() => 
                {
                    using (Log.NamedThread(threadName)) 
                    {
                        return function(param);
                    }
                });
        }
    }
}
