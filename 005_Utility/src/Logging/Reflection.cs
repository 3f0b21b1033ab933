/*
 * Finds methods, types and assemblies on the current call stack, and reads descriptive attributes
 * and build data from assemblies. All stack lookups go through CallingFrame, which walks a fresh
 * StackTrace outward from the innermost frame, skipping this class's own frames. It takes the
 * first other frame's type as a reference and returns a later frame chosen by CallerOption.
 * Attribute lookups go through GetAssemblyAttribute, which returns the first match or null. The
 * marketing name and version fall back to the product and informational version. GetBuildDateTime
 * reads the link timestamp from the file's PE header.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Utility.Logging
{
    public class Reflection
    {
        /// <summary>
        /// Class returns the first frame outside the reference type. Method returns the frame right
        /// after the reference frame, even in the same type. Logging is like Class but also skips
        /// Log, LogTimer and LogOpener. Namespace is like Class but also skips frames in the
        /// reference type's namespace.
        /// </summary>
        public enum CallerOption
        {
            Class,
            Method,
            Logging,
            Namespace
        }

        private Reflection()
        {
        }

        private static MethodBase CallingMethod(CallerOption option, out int indent) => CallingFrame(option, out indent).GetMethod();

        public static MethodBase CallingMethod(CallerOption option) => CallingMethod(option, out _);

        public static MethodBase CallerMethod() => CallingMethod(CallerOption.Class);

        /// <summary>
        /// indent is the frame's depth from the outermost frame, so deeper calls give larger
        /// numbers. It is 0 when no frame matched.
        /// </summary>
        public static string CallerMethodName(out int indent)
        {
            var method = CallingFrame(CallerOption.Class, out indent).GetMethod();
            return method.Name;
        }

        public static MethodBase GetCallerMethodInfo(CallerOption option)
        {
            return CallingFrame(option, out _).GetMethod();
        }

        public static string CallerMethodName(CallerOption option, out int indent)
        {
            var method = CallingFrame(option, out indent).GetMethod();
            return method.Name;
        }

        public static string CallingMethodName(out int indent)
        {
            var method = CallingFrame(CallerOption.Method, out indent).GetMethod();
            return method.Name;
        }

        public static string CallerMethodName() => CallerMethodName(out _);
        public static string CallerMethodName(CallerOption option) => CallerMethodName(option, out _);


        /// <summary>
        /// Uses ReflectedType's short name, without a namespace, in the form "Type.Method".
        /// </summary>
        public static string CallerFullMethodName()
        {
            var method = CallerMethod();
            var typeName = method.ReflectedType.Name;
            return string.Format("{0}.{1}", typeName, method.Name);
        }

        public static string CallingMethodName() => CallingMethodName(out _);

        public static Type GetCallingType()
        {
            var method = CallerMethod();
            return method.DeclaringType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Assembly GetCallingAssembly() => GetCallingType().Assembly;


        /// <summary>
        /// Uses the Method option, so the result is the assembly of the frame just beyond the first
        /// non-Reflection frame.
        /// </summary>
        public static Assembly GetCallerAssembly()
        {
            var method = CallingMethod(CallerOption.Method);
            var type = method.ReflectedType;
            return type.Assembly;
        }

        public static bool IsMethodOverridden(Type type, string methodName)
        {
            MethodBase method = CallingMethod(CallerOption.Method);

            // classType is the declaring type of the Method-option frame. The method found on type
            // counts as overridden only if it is declared in a subclass of classType. For example,
            // a Foo declared only on the base returns false. GetMethod sees public members only.
            Type classType = method.DeclaringType;
            method = type.GetMethod(methodName);
            if (method == null)
            {
                return false;
            }
            return method.DeclaringType.IsSubclassOf(classType);
        }

        public static string GetCopyright(Assembly assembly)
        {
            AssemblyCopyrightAttribute customAttribute = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            return customAttribute?.Copyright;
        }
        /// <summary>
        /// Assembly.GetCallingAssembly here resolves to the assembly whose code reads the property.
        /// </summary>
        public static string Copyright => GetCopyright(Assembly.GetCallingAssembly());
        public static string AssemblyName => GetAssemblyName(Assembly.GetCallingAssembly());
        public static string AssemblyCompany => GetAssemblyCompany(Assembly.GetCallingAssembly());
        public static string AssemblyTitle => GetAssemblyTitle(Assembly.GetCallingAssembly());
        public static string EntryAssemblyName => GetAssemblyName(Assembly.GetEntryAssembly());
        public static string EntryAssemblyCompany => GetAssemblyCompany(Assembly.GetEntryAssembly());
        public static string EntryAssemblyTitle => GetAssemblyTitle(Assembly.GetEntryAssembly());

        static string GetAssemblyTitle(Assembly assembly)
        {
            var title = GetAssemblyAttribute<AssemblyTitleAttribute>(assembly);
            return title?.Title;
        }
        public static string AssemblyProduct =>
          GetAssemblyProduct(Assembly.GetCallingAssembly());

        public static string ProductVersion =>
          GetProductVersion(Assembly.GetCallingAssembly());


        public static T GetTypeAttribute<T>(Type type) where T : Attribute
        {
            if (type == null)
                return null;

            foreach (var attribute in type.GetCustomAttributes<T>())
            {
                return attribute;
            }

            return null;
        }

        public static T GetAssemblyAttribute<T>() where T : Attribute => GetAssemblyAttribute<T>(GetCallingAssembly());
        public static T GetAssemblyAttribute<T>(Assembly assembly) where T : Attribute
        {
            if (assembly == null)
                return null;

            // Returns on the first attribute found.
            foreach (var attribute in assembly.GetCustomAttributes<T>())
            {
                return attribute;
            }

            return null;
        }

        public static string GetAssemblyCompany() => GetAssemblyCompany(Assembly.GetCallingAssembly());
        public static string GetAssemblyCompany(Assembly assembly)
        {
            var company = GetAssemblyAttribute<AssemblyCompanyAttribute>(assembly);
            return company?.Company;
        }

        public static string GetAssemblyProduct() => GetAssemblyProduct(Assembly.GetCallingAssembly());
        
        public static string GetAssemblyProduct(Assembly assembly)
        {
            var product = GetAssemblyAttribute<AssemblyProductAttribute>(assembly);
            return product?.Product;
        }

        public static string GetApplicationVersion() => GetAssemblyVersion(Assembly.GetEntryAssembly());

        public static string GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
                return null;
            
            // Formatted as major.minor.build.revision.
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// Field order and sizes follow the COFF file header, 20 bytes in total, which
        /// PtrToStructure reads in declared order.
        /// </summary>
        public struct _IMAGE_FILE_HEADER
        {
            public ushort Machine;
            public ushort NumberOfSections;
            public uint TimeDateStamp;
            public uint PointerToSymbolTable;
            public uint NumberOfSymbols;
            public ushort SizeOfOptionalHeader;
            public ushort Characteristics;
        }

        public static DateTime GetBuildDateTime(Assembly assembly)
        {
            if (File.Exists(assembly.Location))
            {
                var buffer = new byte[Math.Max(Marshal.SizeOf(typeof(_IMAGE_FILE_HEADER)), 4)];
                using (var fileStream = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
                {
                    // In the PE format, the DOS header holds at 0x3C the file offset of the PE
                    // signature.
                    fileStream.Position = 0x3C;
                    fileStream.Read(buffer, 0, 4);
                    fileStream.Position = BitConverter.ToUInt32(buffer, 0);
                    fileStream.Read(buffer, 0, 4);
                    // The previous read skipped the 4-byte PE signature, so this read fills the
                    // buffer with the COFF header.
                    fileStream.Read(buffer, 0, buffer.Length);
                }
                // Pinning keeps the buffer's address fixed while PtrToStructure copies from it.
                var pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    var coffHeader = (_IMAGE_FILE_HEADER)Marshal.PtrToStructure(
                        pinnedBuffer.AddrOfPinnedObject(), typeof(_IMAGE_FILE_HEADER));

                    // TimeDateStamp is seconds since 1970-01-01 UTC, here converted to local time.
                    return TimeZone.CurrentTimeZone.ToLocalTime(
                        new DateTime(1970, 1, 1) + new TimeSpan(coffHeader.TimeDateStamp * TimeSpan.TicksPerSecond));
                }
                finally
                {
                    pinnedBuffer.Free();
                }
            }
            // Without a file at Location, the result is DateTime.MinValue.
            return default;
        }

        public static string GetApplicationMarketingName() => GetAssemblyMarketingName(Assembly.GetEntryAssembly());

        public static string GetAssemblyMarketingName() => GetAssemblyMarketingName(Assembly.GetCallingAssembly());

        public static string GetAssemblyMarketingName(Assembly assembly)
        {
            var marketingName = GetAssemblyAttribute<AssemblyMarketingProductNameAttribute>(assembly);
            return marketingName == null ? GetAssemblyProduct(assembly) : marketingName.Name;
        }
        public static string GetApplicationMarketingVersion() => GetAssemblyMarketingVersion(Assembly.GetEntryAssembly());

        public static string GetAssemblyMarketingVersion(Assembly assembly)
        {
            var marketingVersion = GetAssemblyAttribute<AssemblyMarketingProductVersionAttribute>(assembly);
            return marketingVersion == null ? GetProductVersion(assembly) : marketingVersion.MarketingProductVersion;
        }

        public static string GetAssemblyName() => GetAssemblyName(Assembly.GetCallingAssembly());

        public static string GetAssemblyName(Assembly assembly)
        {
            return Path.GetFileNameWithoutExtension(assembly.Location);
        }

        public static string GetProductVersion() => GetProductVersion(Assembly.GetCallingAssembly());

        public static string GetProductVersion(Assembly assembly)
        {
            var version = GetAssemblyAttribute<AssemblyInformationalVersionAttribute>(assembly);
            return version?.InformationalVersion;
        }
        public static Type[] GetAssemblyTypes<T>(Assembly assembly)
        {
            if (assembly == null)
            {
                return new Type[0];
            }
            var types = new System.Collections.Generic.List<Type>();

            foreach (var type in assembly.GetTypes())
            {
                // IsSubclassOf excludes T itself, and gives false for types that only implement an
                // interface T.
                if (type.IsSubclassOf(typeof(T)))
                {
                    types.Add(type);
                }
            }
            return types.ToArray();
        }

        public static string GetExcutablePath()
        {
            // GetExecutingAssembly is the assembly containing this class, not the entry assembly.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private static StackFrame CallingFrame(CallerOption option, out int indent)
        {
            var stackTrace = new StackTrace();
            StackFrame stackFrame;
            Type referenceClass = null;
            // Frame 0 is the innermost frame, so the walk goes outward toward the thread's entry
            // point.
            for (var index = 0; index < stackTrace.FrameCount; ++index)
            {
                stackFrame = stackTrace.GetFrame(index);
                // Depth counted from the outermost frame. For example, with 10 frames, index 2
                // gives 8.
                indent = stackTrace.FrameCount - index;
                var declaringType = stackFrame.GetMethod().DeclaringType;
                if (declaringType != typeof(Reflection))
                {
                    if (referenceClass == null)
                        referenceClass = declaringType;
                    else if ((option != CallerOption.Logging || !(declaringType == typeof(Log)) && !(declaringType == typeof(LogTimer)) && !(declaringType == typeof(LogOpener))) && (option != CallerOption.Namespace || !(declaringType != null) || !(declaringType.Namespace == referenceClass.Namespace)) && (option == CallerOption.Method || !(declaringType == referenceClass)))
                        return stackFrame;
                }
            }
            indent = 0;
            // With no match, the outermost frame is returned and indent is 0.
            return stackTrace.GetFrame(stackTrace.FrameCount - 1);
        }


    }
}
