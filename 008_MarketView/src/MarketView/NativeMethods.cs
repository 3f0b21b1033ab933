using System;
using System.Runtime.InteropServices;

namespace MarketView
{
    /// <summary>
    /// The kernel32 calls behind SafeNativeHandle2 (activation contexts) and the safe handles.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct ActivationContext
        {
            public int Size;
            public uint Flags;
            public string Source;
            public ushort ProcessorArchitecture;
            public ushort LangId;
            public string AssemblyDirectory;
            public string ResourceName;
            public string ApplicationName;
            public IntPtr Module;
        }

        /// <summary>
        /// Activation contexts exist from Windows XP on.
        /// </summary>
        internal static bool IsActivationContextSupported =>
            Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(5, 1);

        [DllImport("kernel32.dll", EntryPoint = "CreateActCtxW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeNativeHandle CreateActivationContext(ref ActivationContext context);

        [DllImport("kernel32.dll", EntryPoint = "ActivateActCtx", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ActivateActivationContext(SafeNativeHandle context, out IntPtr cookie);

        [DllImport("kernel32.dll", EntryPoint = "DeactivateActCtx", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeactivateActivationContext(uint flags, IntPtr cookie);

        [DllImport("kernel32.dll", EntryPoint = "ReleaseActCtx")]
        internal static extern void FreeHandle(IntPtr context);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CloseHandle(IntPtr handle);
    }
}
