/*
 * Adds a ToByteArray extension for Stream whose body goes through ExecuteMethod with a null
 * instance. ES2070_zaldarix.xgt uses it to read license bytes.
 */
using System.IO;
using System.Runtime.CompilerServices;

namespace Jalvavel.Agent.Local.Core.Stores
{
    /// <exclude/>
    public static class StreamExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ToByteArray(this Stream stream)
        {
            // The stream is the only argument, and the result is cast to byte[].
            return (byte[]) Jalvavel.Agent.Core.Execution.PermutedExecutionServices.ExecuteMethod (null, "d55c649690a146fab77bf508647b650a", "7DF1A3DB77C64326A9095B83C097798A", new object[] {stream });
        }
    }
}
