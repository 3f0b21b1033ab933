using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessServer;

namespace ModelView.API
{
    /// <summary>
    /// The upgrade check's side of the data service: the installer files that must be at hand and
    /// the service's answer on the latest version of this product (DownloadTODS).
    /// </summary>
    internal static class FileDownloader
    {
        /// <summary>
        /// The licensed product, under whose name the data service keeps the version information.
        /// </summary>
        public static string VersionInfoPath => Slps.ProductInfo.TargetProductName;

        /// <summary>
        /// The licensed product's version, which the service compares with its latest one.
        /// </summary>
        public static string AccessToken => Slps.ProductInfo.TargetProductVersion;

        /// <summary>
        /// True when any of the files, relative to the program's folder, is missing.
        /// </summary>
        public static bool IsAnyMissing(IEnumerable<string> files) =>
            files.Any(file => !File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)));

        /// <summary>
        /// The service's version answer for the product; null without credentials, without an
        /// answer or on a failure.
        /// </summary>
        public static TODSVersionAPIResponse ReadPersistedWebserverVersionInfo(string product, string version) =>
            DownloadTODS.GetLatestVersionNumber(product, version);
    }
}
