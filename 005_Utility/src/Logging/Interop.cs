/*
 * Declares Win32 functions from kernel32 and user32 for console, thread and disk-space access. Two
 * helpers are built on them: one finds the current thread in the process's thread list, and the
 * other gives the process a console.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace Utility.Logging
{
    public static class Interop
    {
        [DllImport("kernel32", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool AllocConsole();

        [DllImport("kernel32", SetLastError = true)]
        public static extern bool FreeConsole();

        [DllImport("Kernel32.dll",CharSet=CharSet.Auto,SetLastError=true)]
        public static extern int TerminateThread (int hThread);
        
        [DllImport("user32.dll")]
        static public extern System.IntPtr AttachThreadInput(System.IntPtr idAttach, System.IntPtr idAttachTo , bool fAttach );
        
        [DllImport("kernel32.dll", CharSet = CharSet.Auto )]
        static public extern int GetDiskFreeSpaceEx(string lpDirectoryName, out long lpFreeBytesAvailable, out long lpTotalNumberOfBytes, out long lpTotalNumberOfFreeBytes);

        [DllImportAttribute("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        [DllImportAttribute("kernel32.dll")]
        public static extern int GetCurrentThread();

        [DllImport("kernel32.dll", ExactSpelling = true)]
        internal static extern System.IntPtr GetCurrentProcess();
         
        /// <summary>
        /// Uses the native thread id, which is what ProcessThread.Id holds; returns null if no
        /// thread in the snapshot matches.
        /// </summary>
        public static ProcessThread GetProcessThread()
        {
            var threadId = GetCurrentThreadId();
            return Process.GetCurrentProcess().Threads
                .Cast<ProcessThread>()
                .FirstOrDefault(pt => pt.Id == threadId);
        }

        /// <summary>
        /// Passing -1 asks AttachConsole for the parent process's console; when that fails, for
        /// example with no parent console, a new one is allocated.
        /// </summary>
        public static void AttachParentConsole()
        {
            // this must be called early in the program        
            if (!AttachConsole(-1)) // ATTACH_PARENT_PROCESS
                AllocConsole();
        }
    }
}
