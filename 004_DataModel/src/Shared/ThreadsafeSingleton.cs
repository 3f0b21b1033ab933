/*
 * Gives a class T one lazily created instance. Instance returns the cached reference and, only
 * while it is null, takes the lock, checks again and builds T through its non-public constructor.
 */
namespace Shared
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    public abstract class ThreadsafeSingleton<T> where T : class
    {
        private static readonly string invalidSingletonImplementation
            = "{0} has one or more accessible constructors. This violates singleton semantics. Please refactor.";

        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes", Justification = "By design")]
        [Obfuscation(Exclude = true)]
        public static T Instance
        {
            get { return instance ?? (CreateInstanceSync()); }
        }

        protected static object syncRoot = new Object();
        protected static volatile T instance;

        [Obfuscation(Exclude = true)]
        private static T CreateInstanceSync()
        {
            lock (syncRoot)
            {
                T created = instance;
                if (created == null)
                {
                    created = CreateInstance();
                }

                return created;
            }
        }

        private static T CreateInstance()
        {
            Type generic = typeof(T);

            // GetConstructors lists only public instance constructors, so a private one passes;
            // any public one throws InvalidOperationException before anything is created.
            if (generic.GetConstructors().Any())
            {
                throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            invalidSingletonImplementation,
                            generic.Name));
            }

            // Passing true lets Activator use the non-public parameterless constructor. Instance
            // is assigned only after that constructor returns, so one that throws leaves nothing
            // cached and the next access tries again.
            T result = (T)Activator.CreateInstance(generic, true);
            instance = result;
            return result;
        }
    }
}
