using System;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;
using DataModel;
using Shared.TODataService;

namespace ModelView.ViewModels
{
    /// <summary>
    /// IntelliScan collections on the data service: the list of uploaded ones, upload (each scan
    /// with its indicators as the catalogue holds them) and download, through BusinessMgr.
    /// </summary>
    internal sealed class UploadDownloadHelpers
    {
        public static UploadDownloadHelpers Instance { get; } = new UploadDownloadHelpers();

        public static bool IsServiceAvailable() => BusinessMgr.Instance.IsOnline;

        public (int, string, string, DateTime, UserDataTypes)[] GetUploadedIntelliScanCollections() =>
            BusinessMgr.Instance.GetIntelliscanList();

        public void UploadIntelliScanCollection(string name, IEnumerable<IntelliScanGrid> scans,
            Func<IEnumerable<Indicator>, string, Indicator> getIndicator, UserDataTypes dataType, string source, bool useFormFilter)
        {
            var grids = scans.ToDictionary(scan => scan, scan =>
            {
                var indicators = scan.GetIndicators();
                return indicators.Select(i => getIndicator(indicators, i.Abbreviation) ?? i).ToArray();
            });
            BusinessMgr.Instance.UploadIntelliScanToTODS(name, grids, dataType, source, useFormFilter);
        }

        public string DownloadIntelliScanCollection(int userDataItemId) => BusinessMgr.Instance.DownloadIntelliScan(userDataItemId);
    }

    /// <summary>
    /// An IntelliScan collection as the data service keeps it: its name, whether it filters with
    /// form filters, and the document's XML.
    /// </summary>
    public sealed class IntelliscanData
    {
        public string Name { get; set; }

        public bool UseFormFilter { get; set; }

        public string Content { get; set; }
    }
}
