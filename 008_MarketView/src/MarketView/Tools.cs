using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MarketView
{
    /// <summary>
    /// Helpers on the program's surroundings: its folder, and the processes that hold files open.
    /// </summary>
    internal static class Tools
    {
        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        internal static string AppDirectory() => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Asks the restart manager which processes hold the files; 0 on success, else its error
        /// code. processes receives the processes found.
        /// </summary>
        internal static int WhoIsLocking(IEnumerable<string> files, ref List<Process> processes)
        {
            processes = new List<Process>();
            var result = Utility.NativeMethods.RmStartSession(out uint session, 0, Guid.NewGuid().ToString());
            if (result != 0)
                return result;
            try
            {
                var names = files.ToArray();
                result = Utility.NativeMethods.RmRegisterResources(session, (uint)names.Length, names, 0, null, 0, null);
                if (result != 0)
                    return result;
                uint needed, count = 0, reasons = 0;
                const int moreData = 234;
                result = Utility.NativeMethods.RmGetList(session, out needed, ref count, null, ref reasons);
                if (result != moreData)
                    return result;
                var infos = new Utility.NativeMethods.RM_PROCESS_INFO[needed];
                count = needed;
                result = Utility.NativeMethods.RmGetList(session, out needed, ref count, infos, ref reasons);
                if (result != 0)
                    return result;
                foreach (var info in infos.Take((int)count))
                {
                    try
                    {
                        processes.Add(Process.GetProcessById((int)info.Process.ProcessId));
                    }
                    catch (ArgumentException)
                    {
                        // the process has ended meanwhile
                    }
                }
                return 0;
            }
            finally
            {
                Utility.NativeMethods.RmEndSession(session);
            }
        }
    }
}
