using System;

namespace Jalvavel.Agent
{
    /// <summary>
    /// DoNotVerify returns the path without checking or creating the folder, so it may not exist
    /// yet.
    /// </summary>
    internal static class SingleUserStorageStrategy
    {
        /// <summary>
        /// Path to default folder where a download repository can be put on the end users computer.
        /// </summary>
        public static string LocalApplicationDataFolderPath { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify); } }
    }
}
