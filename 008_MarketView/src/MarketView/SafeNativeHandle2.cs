/*
 * Activates a shared activation context for the lifetime of an instance, so code run between
 * construction and Dispose runs inside it. The context is built once from a manifest in the core
 * library's directory and is shared by all instances under a lock. Each instance keeps only its
 * own activation cookie, which Dispose uses to deactivate the context.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MarketView
{
    /// <summary>
    /// Активирует контекст активации на время своего существования.
    /// Контекст создаётся однократно под блокировкой.
    /// </summary>
    internal sealed class SafeNativeHandle2 : IDisposable
    {
        /// <summary>
        /// Zero means nothing is active for this instance, which makes Dispose do nothing.
        /// </summary>
        private IntPtr _activationCookie;
        private static NativeMethods.ActivationContext _activationContext;
        private static SafeNativeHandle _activationContextHandle;
        /// <summary>
        /// Set only after a valid handle is created; while it is false, each new instance tries
        /// creation again.
        /// </summary>
        private static bool _contextCreated;

        /// <summary>
        /// Активирует контекст на время жизни объекта.
        /// </summary>
        public SafeNativeHandle2(bool enable)
        {
            if (!enable)
            {
                return;
            }

            if (!NativeMethods.IsActivationContextSupported)
            {
                return;
            }

            if (!EnsureActivationContext())
            {
                return;
            }
            // If activation fails, the cookie is forced back to zero so Dispose does not try to
            // deactivate.
            if (!NativeMethods.ActivateActivationContext(_activationContextHandle, out _activationCookie))
            {
                _activationCookie = IntPtr.Zero;
            }
        }

        private static readonly object _syncObject = new();

        #region Function

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_activationCookie != IntPtr.Zero)
            {

                // The cookie is cleared only when deactivation succeeds, so a later Dispose call
                // retries a failed one.
                if (NativeMethods.DeactivateActivationContext(0u, _activationCookie))
                {
                    _activationCookie = IntPtr.Zero;
                }
            }
        }

        private static bool EnsureActivationContext()
        {
            lock (_syncObject)
            {
                if (!_contextCreated)
                {
                    // The manifest is looked up in the directory of the assembly that defines
                    // System.Object.
                    string assemblyLocation = typeof(object).Assembly.Location;
                    string manifestPath = null;
                    string assemblyDirectory = null;
                    if (assemblyLocation != null)
                    {
                        assemblyDirectory = Path.GetDirectoryName(assemblyLocation);
                        manifestPath = Path.Combine(assemblyDirectory, ResourceStrings.Lookup(118081));
                    }

                    if (manifestPath != null && assemblyDirectory != null)
                    {
                        _activationContext = new NativeMethods.ActivationContext
                        {
                            Size = Marshal.SizeOf(typeof(NativeMethods.ActivationContext)),
                            Source = manifestPath,
                            AssemblyDirectory = assemblyDirectory,
                            Flags = 4u
                        };

                        _activationContextHandle = NativeMethods.CreateActivationContext(ref _activationContext);
                        // An invalid handle leaves the flag false, so the next call under the lock
                        // tries again.
                        _contextCreated = !_activationContextHandle.IsInvalid;
                    }
                }

                return _contextCreated;
            }
        }
        #endregion
    }
}
