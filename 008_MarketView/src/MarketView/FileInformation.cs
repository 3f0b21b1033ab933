using System;
using System.IO;
using BusinessServer;
using Shared;

namespace MarketView
{
    /// <summary>
    /// The document type of a file, by its extension: a portfolio, an IntelliScan, or neither.
    /// </summary>
    internal static class FileInformation
    {
        internal static DocumentFileType GetFileType(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            var paths = PathManager.Instance;
            if (IsExtension(extension, paths.PortfolioExtension) || IsExtension(extension, paths.AltPortfolioExtension))
                return DocumentFileType.Portfolio;
            if (IsExtension(extension, paths.IntelliScanExtension) || IsExtension(extension, paths.AltIntelliScanExtension))
                return DocumentFileType.IntelliScan;
            return DocumentFileType.Invalid;
        }

        private static bool IsExtension(string extension, string expected) => string.Equals(extension, expected, StringComparison.OrdinalIgnoreCase);
    }
}
