using System.IO;
using BusinessServer;
using DataModel;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Whether an uploaded IntelliScan collection still matches the local file it was uploaded from.
    /// </summary>
    internal enum MatchResult
    {
        OK,
        NG
    }

    /// <summary>
    /// The uploaded copy (image) of a local IntelliScan file, as the mobile IntelliScan dialog lists it.
    /// </summary>
    internal static class UserDataImage
    {
        /// <summary>
        /// NG when the local file of the record's name (the file Upload sends) was saved after the
        /// upload, so the uploaded copy is out of date; OK otherwise, also when there is no local file.
        /// </summary>
        public static (MatchResult Result, string FileName) GetImageInfo(this UserData data)
        {
            var file = Path.Combine(DataMgr.Paths.IntelliscansDefaultDirectory, data.Name + DataMgr.Paths.IntelliScanExtension);
            var outdated = File.Exists(file) && File.GetLastWriteTimeUtc(file) > data.LastModified;
            return (outdated ? MatchResult.NG : MatchResult.OK, file);
        }
    }
}
