using System;
using Norrovo.Engine.Execution.Internal;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
namespace Slps.Engine.Execution.Internal
{
    public static class ExecutionServices
    {
        /// <summary>
        /// Caches control info per assembly id so each protected assembly is read only once;
        /// concurrency level 1 and initial capacity 5 size it for few writers and few assemblies.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AssemblyControlInfo> s_controlInfoCache = new ConcurrentDictionary<string, AssemblyControlInfo>(1, 5);

        /// <summary>
        /// NoInlining keeps this frame on the stack so GetCallingAssembly resolves the protected
        /// assembly that made the call, not a caller further up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        // Warning this method is critically involved in licensing logic.
        // Please do not change without understanding the potential impact.
        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedMethodReturnValue.Global
        public static Object ExecuteMethod(Object target, String methodId, String assemblyId, Object[] arguments, Type[] genericTypeParameters, Type[] genericMethodParameters)
        {
            // This must run directly in this method; moving it into a helper would report this
            // assembly instead of the caller.
            var callingAssembly = Assembly.GetCallingAssembly();
            var invocationParameters = new InvocationContext(target, arguments, genericTypeParameters,
                genericMethodParameters);
            // new Guid throws FormatException if methodId is not a valid GUID string, and
            // ArgumentNullException if it is null.
            var instance = ExecuteMethod2(invocationParameters, new Guid(methodId), assemblyId, callingAssembly);
            return instance;
        }

        // Warning this method is critically involved in licensing logic.
        // Please do not change without understanding the potential impact.
        // ReSharper disable once MemberCanBePrivate.Global
        public static Object ExecuteMethod2(IExecutionEngineParams invocationParameters, Guid methodId, string assemblyId,
            Assembly protectedAssembly)
        {
            // Control info is cached by assemblyId alone, so the first protectedAssembly seen for
            // an id decides the cached result for all later calls.
            var control = QueryAssemblyControlInfo(assemblyId, protectedAssembly);
            var product = (ProductContext)Jalvavel.Agent.Internal.Contexts.AgentContextsInternal.Instance.QueryProductContext(control.ProductReference, protectedAssembly);
            var execution = product.ExecutionEngine;
            // Product metadata is looked up from the control's name and version;
            // allowProtectedCache and sovereignty are passed through to the engine unchanged.
            return execution.Execute(invocationParameters, methodId, control.AllowProtectedCache, product.GetProductMetadata(Tuple.Create(control.ProductName, control.ProductVersion)),
                assemblyId, protectedAssembly,
                control.Sovereignty);
        }

        private static AssemblyControlInfo QueryAssemblyControlInfo(string assemblyId, Assembly protectedAssembly)
        {
            // The factory may run more than once under contention, because GetOrAdd does not lock
            // around it; only one result is kept.
            var assemblyControlValueFactory = new Func<string, AssemblyControlInfo>(o => AssemblyLicenseUtilities.FetchAssemblyControlInfo(o, protectedAssembly));
            return s_controlInfoCache.GetOrAdd(assemblyId, assemblyControlValueFactory);
        }
    }
}
