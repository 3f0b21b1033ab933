using System;
using System.Collections.Generic;
using System.IO;

namespace Utility.Logging
{
    /// <summary>
    /// Orders files by the chosen property; ascending false puts the largest (newest) first.
    /// </summary>
    public class FileInfoComparer : IComparer<FileSystemInfo>
    {
        readonly FileInfoCompareType compareType;
        readonly bool ascending;

        public FileInfoComparer(FileInfoCompareType compareType, bool ascending)
        {
            this.compareType = compareType;
            this.ascending = ascending;
        }

        public int Compare(FileSystemInfo x, FileSystemInfo y)
        {
            int result;
            switch (compareType)
            {
                case FileInfoCompareType.LastAccessDateTime:
                    result = x.LastAccessTime.CompareTo(y.LastAccessTime);
                    break;
                case FileInfoCompareType.LastWriteDateTime:
                    result = x.LastWriteTime.CompareTo(y.LastWriteTime);
                    break;
                case FileInfoCompareType.CreationDateTime:
                    result = x.CreationTime.CompareTo(y.CreationTime);
                    break;
                case FileInfoCompareType.NameNumeric:
                    result = long.TryParse(Path.GetFileNameWithoutExtension(x.Name), out var a) && long.TryParse(Path.GetFileNameWithoutExtension(y.Name), out var b)
                        ? a.CompareTo(b)
                        : string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                    break;
                case FileInfoCompareType.Extension:
                    result = string.Compare(x.Extension, y.Extension, StringComparison.OrdinalIgnoreCase);
                    break;
                default:
                    result = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
                    break;
            }
            return ascending ? result : -result;
        }
    }
}
