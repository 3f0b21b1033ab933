/*
 * Declares P/Invoke bindings to the Windows Restart Manager (rstrtmgr.dll) for finding which
 * processes hold given files. The calls go in this order: RmStartSession gets a session handle,
 * RmRegisterResources adds file paths to it, RmGetList reads RM_PROCESS_INFO entries for the
 * processes using them, and RmEndSession releases the handle. Each call returns a Win32 error
 * code, with zero meaning success.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Utility
{
    public static class NativeMethods
    {
        /// <summary>
        /// The counts nFiles, nApplications and nServices tell the native side how many elements to
        /// read from each array, so each count must match its array's length.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RmRegisterResources(
            uint pSessionHandle,
            uint nFiles,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)]
            string[] rgsFilenames,
            uint nApplications,
            [SuppressMessage("Microsoft.Usage", "CA2249:ConsiderUsingStringCompareOrStartsWithInsteadOfIndexOf", Justification = "Reviewed.")]
            [In] RM_UNIQUE_PROCESS[] rgApplications,
            uint nServices,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)]
            string[] rgsServiceNames
        );

        /// <summary>
        /// The handle written to pSessionHandle is the one the other calls take, and it must
        /// finally go to RmEndSession.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int RmStartSession(
            out uint pSessionHandle,
            int dwSessionFlags,
            [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Reviewed. Suppression is OK here.")]
            string strSessionKey);

        [DllImport("rstrtmgr.dll", SetLastError = true)]
        public static extern int RmEndSession(uint pSessionHandle);
        // Get the apps that are using the file(s)
        [DllImport("rstrtmgr.dll", SetLastError = true)]
        public static extern int RmGetList(
            uint dwSessionHandle,
            out uint pnProcInfoNeeded,
            ref uint pnProcInfo,
            [In, Out]
        RM_PROCESS_INFO[] rgAffectedApps,
            ref uint lpdwRebootReasons);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            /// <summary>
            /// These are fixed inline character buffers: 255 + 1 = 256 characters for the app name
            /// and 63 + 1 = 64 for the service name, the extra place holding the terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (CCH_RM_MAX_APP_NAME + 1))]
            public string AppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (CCH_RM_MAX_SVC_NAME + 1))]
            public string ServiceShortName;

            public RM_APP_TYPE ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool Restartable;
        }

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Reviewed. Suppression is OK here.")]
        public struct RM_UNIQUE_PROCESS
        {
            public uint ProcessId;
            /// <summary>
            /// Together with ProcessId, this start time tells apart processes that reuse an ID. It
            /// stays part of the marshaled layout even though callers cannot read it.
            /// </summary>
            private System.Runtime.InteropServices.ComTypes.FILETIME ProcessStartTime;
        }

#pragma warning disable CA1717 // Only FlagsAttribute enums should have plural names
        public enum RM_APP_TYPE
#pragma warning restore CA1717 // Only FlagsAttribute enums should have plural names
        {
            RmUnknownApp = 0,
            RmMainWindow = 1,
            RmOtherWindow = 2,
            RmService = 3,
            RmExplorer = 4,
            RmConsole = 5,
            RmCritical = 1000
        }
        private const int CCH_RM_MAX_APP_NAME = 255;
        private const int CCH_RM_MAX_SVC_NAME = 63;
    }
}
