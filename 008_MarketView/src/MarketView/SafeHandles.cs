/*
 * Wraps raw native handles in SafeHandle subclasses so the runtime releases each one once,
 * including during finalization. SafeUnmanagedHandle counts only zero as invalid and closes
 * through NativeMethods.CloseHandle, passing on that call's result. SafeNativeHandle counts zero
 * and minus one as invalid and frees through NativeMethods.FreeHandle.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace MarketView
{
    /// <summary>
    /// Unmanaged handle that is invalid when zero.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal sealed class SafeUnmanagedHandle : SafeHandle
    {
        /// <summary>
        /// Passing true marks the handle as owned, so ReleaseHandle runs when it is disposed or
        /// finalized.
        /// </summary>
        public SafeUnmanagedHandle()
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                return (handle == IntPtr.Zero);
            }
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            return (NativeMethods.CloseHandle(handle));
        }
    }

    /// <summary>
    /// Native handle that is invalid when zero or minus one.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    internal sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNativeHandle()
            : base(true)
        {
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            NativeMethods.FreeHandle(handle);
            // FreeHandle's outcome is not inspected, so the release always reports success.
            return (true);
        }
    }
}
