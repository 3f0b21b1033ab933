using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using DataModel;
using MDBroker;
using Newtonsoft.Json;
using Shared;
using Shared.TODataService;
using Xunit;

namespace Tests
{
    // The bars provider and the data service client against the stand-in server (stubs/DataService)
    // on a free port of 127.0.0.1, with a data folder each test fills. The bars cache goes under
    // XDG_DATA_HOME (PathManager's local data), pointed at the same temp folder.
    public class MDBrokerTests : IDisposable
    {
        private readonly int _port = FreePort();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mdbroker-" + Guid.NewGuid().ToString("N"));
        private readonly string _savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly PathManager _savedPaths;
        private IDisposable _server;

        private class Paths : ThreadsafeSingleton<PathManager>
        {
            internal static PathManager Swap(PathManager paths) { var old = instance; instance = paths; return old; }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private class Settings : IDataProviderConfiguration
        {
            public string Name => "test";
            public string UserName => "user";
            public string Password => "secret";
            public bool IsIntraDay => false;
            public bool IsSame(IDataProviderConfiguration provider) => provider == this;
        }

        static MDBrokerTests()
        {
            PathManager.SetProductAssembly();
        }

        public MDBrokerTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
            _savedPaths = Paths.Swap(null);
            DataServiceClient.Address = $"http://127.0.0.1:{_port}/DataService";
        }

        public void Dispose()
        {
            _server?.Dispose();
            Paths.Swap(_savedPaths);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _savedDataHome);
            Directory.Delete(_folder, true);
        }

        private void Store(string name, object value)
        {
            var path = Path.Combine(_folder, name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value));
        }

        private BarsDataProvider NewProvider(bool serve = true)
        {
            Directory.CreateDirectory(_folder);
            if (serve)
                _server = DataService.DataService.Start(_folder, _port);
            var provider = new BarsDataProvider();
            Assert.True(provider.Startup());
            provider.ClearCache();
            Assert.True(provider.Setup(new Settings()));
            return provider;
        }

        private static float[] Closes(BarsData data) => data.Bars.Select(b => b.Close).ToArray();

        [Fact]
        public void BarsComeFromTheServiceThenFromTheCache()
        {
            var monday = new DateTime(2024, 3, 4);
            Store("bars/7_Day", Enumerable.Range(0, 4).Select(i => new PBarData { StartTime = monday.AddDays(i), Open = i, High = i + 2, Low = i, Close = i + 1 }).ToArray());
            var provider = NewProvider();
            var symbol = new Symbol { ID = 7 };

            Assert.Equal(new float[] { 1, 2 }, Closes(provider.GetBars(symbol, BarDuration.Day, monday, monday.AddDays(1), null, null, null)));
            // Only the missing end is asked for, and merged with the cached start.
            Assert.Equal(new float[] { 1, 2, 3, 4 }, Closes(provider.GetBars(symbol, BarDuration.Day, monday, monday.AddDays(3), null, null, null)));

            _server.Dispose();
            _server = null;
            Assert.Equal(new float[] { 2, 3 }, Closes(provider.GetBars(symbol, BarDuration.Day, monday.AddDays(1), monday.AddDays(2), null, null, null)));
            Assert.True(provider.IsOnline);
        }

        [Fact]
        public void UploadedIntelliScanIsListedDownloadedAndRemoved()
        {
            var provider = NewProvider();
            var grids = new Dictionary<IntelliScanGrid, Indicator[]> { [new IntelliScanGrid { Name = "Scan" }] = new[] { new Indicator { Abbreviation = "RSI" } } };

            provider.UploadIntelliScanToTODS("Mine", grids, UserDataTypes.PersonalIntelliScanFile, "<scan/>", true);
            var listed = provider.GetIntelliscanList().Single();
            Assert.Equal(("Mine", UserDataTypes.PersonalIntelliScanFile), (listed.Item2, listed.Item5));
            Assert.Contains("&lt;scan/&gt;", provider.DownloadIntelliScan(listed.Item1));

            provider.DeleteIntelliScan("Mine", UserDataTypes.PersonalIntelliScanFile);
            Assert.Empty(provider.GetIntelliscanList());
        }

        [Fact]
        public void UnreachableServiceGoesToOnErrorAndTurnsOffline()
        {
            var provider = NewProvider(serve: false);
            var symbol = new Symbol { ID = 8 };

            Assert.ThrowsAny<CommunicationException>(() => provider.GetBars(symbol, BarDuration.Day, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5), null, null, null));
            Assert.False(provider.IsOnline);
            // Unhandled, a lost connection makes the edges come from the cache.
            provider.IsOnline = true;
            Assert.True(provider.GetBarEdges(symbol, BarDuration.Day).IsCachedData);

            Exception seen = null;
            provider.OnError = e => (seen = e) != null;
            provider.IsOnline = true;
            Assert.True(provider.GetBars(symbol, BarDuration.Day, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5), null, null, null).IsEmpty());
            Assert.IsAssignableFrom<CommunicationException>(seen);
            Assert.False(provider.IsOnline);
        }

        [Fact]
        public void CacheWriteErrorGoesToOnErrorSetAfterConstruction()
        {
            var monday = new DateTime(2024, 3, 4);
            // The service sends the same day twice, which the cache's unique index refuses.
            Store("bars/9_Day", new[] { new PBarData { StartTime = monday, Close = 1 }, new PBarData { StartTime = monday, Close = 2 } });
            var provider = NewProvider();
            Exception seen = null;
            provider.OnError = e => (seen = e) != null;

            Assert.Single(provider.GetBars(new Symbol { ID = 9 }, BarDuration.Day, monday, monday, null, null, null).Bars);
            Assert.IsType<SQLiteException>(seen);
        }
    }
}
