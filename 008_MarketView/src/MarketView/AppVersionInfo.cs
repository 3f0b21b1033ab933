using System.Reflection;

namespace MarketView
{
    /// <summary>
    /// The name and version of the program that runs (its entry assembly), as error reports and the
    /// start page send them.
    /// </summary>
    internal sealed class AppVersionInfo
    {
        private static readonly Assembly Program = Assembly.GetEntryAssembly() ?? typeof(AppVersionInfo).Assembly;

        public string ProductName { get; } = Program.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Program.GetName().Name;

        public string Version { get; } = Program.GetName().Version?.ToString();
    }
}
