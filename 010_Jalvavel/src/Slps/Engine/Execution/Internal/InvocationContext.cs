/*
 * Holds the target object, argument array and generic type and method arguments of one
 * protected-method call. ExecutionServices.ExecuteMethod builds it and hands it to ExecuteMethod2.
 * The arrays are returned as the same references passed in, and Stack is the only settable state,
 * null until assigned.
 */
using System;
using Norrovo.Engine.Execution.Internal;

namespace Slps.Engine.Execution.Internal
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed class InvocationContext : IExecutionEngineParams, IExecutionEngineGenericArguments
    {
        private readonly Object m_instance;
        private readonly Object[] m_arguments;
        private readonly Type[] m_typeArgs;
        private readonly Type[] m_methodArgs;
        private IExecutionStack m_stack;

        public InvocationContext(Object instance, Object[] arguments, Type[] genericTypeParameters,
            Type[] genericMethodParameters)
        {
            m_instance = instance;
            m_arguments = arguments;
            m_typeArgs = genericTypeParameters;
            m_methodArgs = genericMethodParameters;
        }

        /// <summary>
        /// Ignores methodData and always yields the stored instance and arguments.
        /// </summary>
        public void ExtractParameters(Object methodData, out Object objectInstance, out Object[] arguments)
        {
            objectInstance = m_instance;
            arguments = m_arguments;
        }

        public Type[] GenericTypeArgs
        {
            get { return m_typeArgs; }
        }

        public Type[] GenericMethodArgs
        {
            get { return m_methodArgs; }
        }

        public IExecutionStack Stack
        {
            get { return m_stack; }
            set { m_stack = value; }
        }
    }
}
