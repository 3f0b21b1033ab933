using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BusinessServer;
using DataAccess;
using DataModel;
using Newtonsoft.Json;
using Shared;
using Shared.TODataService;
using Xunit;

namespace Tests
{
    // DataMgr and BusinessMgr started as the program starts them, over a product database made from
    // the shipped schema and a factory "Templates" folder beside the test assembly. PathManager puts
    // the common documents and local data under XDG_DATA_HOME, pointed here at a temp folder; the
    // user documents stay under $HOME ("Tests N"), and are removed afterwards when this made them.
    public sealed class BusinessServerEnvironment : IDisposable
    {
        public readonly int Port = MDBrokerTests.FreePort();
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "BusinessServerTests-" + Guid.NewGuid().ToString("N"));
        public readonly string ServiceFolder;
        public readonly Exception NoStandardTemplate;
        readonly string factoryTemplates = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
        readonly string savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly PathManager savedPaths;
        readonly bool userDocumentsExisted;

        class Paths : ThreadsafeSingleton<PathManager>
        {
            internal static PathManager Swap(PathManager paths) { var old = instance; instance = paths; return old; }
        }

        public BusinessServerEnvironment()
        {
            PathManager.SetProductAssembly();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Dir);
            savedPaths = Paths.Swap(null);
            userDocumentsExisted = Directory.Exists(PathManager.Instance.UserDocumentsDirectory);
            ServiceFolder = Path.Combine(Dir, "service");
            Directory.CreateDirectory(ServiceFolder);
            DataServiceClient.Address = $"http://127.0.0.1:{Port}/DataService";

            var path = PathManager.Instance.NonVolatileDatabasePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var connection = new SQLiteConnection($"Data Source={path};DateTimeFormat=Ticks"))
            {
                connection.Open();
                var schema = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(NonVolatileSchemaManager).Assembly.Location), "ProductDatabase.sql"));
                using var command = new SQLiteCommand(schema + @"
                    INSERT INTO [Group] (Id, Name, GroupType, Ordinal) VALUES (1, 'Futures', 1, 1);
                    INSERT INTO [Category] (Id, GroupId, Name) VALUES (10, 1, 'Energies');
                    INSERT INTO [Exchange] (Id, Name, Abbreviation) VALUES (3, 'Mercantile', 'MX');
                    INSERT INTO [Holiday] (Id, ExchangeId, Name, Celebrated) VALUES (30, 3, 'New Year', @celebrated);
                    INSERT INTO [Market] (Id, ExchangeId, Name, ExchangeSymbol) VALUES (100, 3, 'Crude Oil', 'CL');
                    INSERT INTO [MarketCategory] (Id, CategoryId, MarketId, CategoryMarketFlags) VALUES (1000, 10, 100, 0);
                    INSERT INTO [Symbol] (Id, MarketId, Name, Description, ContractType) VALUES (5, 100, 'CL', 'Cash', 3);
                    INSERT INTO [Indicator] (ID, Name, Abbreviation, Formula, GroupType) VALUES (1, 'Moving Average', 'MA', 'MovAvg(Close,@Period,Simple)', 0);
                    INSERT INTO [IndicatorItem] (ID, IndicatorId, Name, Abbreviation, Heading, Label) VALUES (11, 1, 'Average', 'MA', 'MA', 'MA');
                    INSERT INTO [IndicatorParameter] (ID, IndicatorId, Name, ParameterValue) VALUES (12, 1, 'Period', '3');", connection);
                command.Parameters.AddWithValue("celebrated", new DateTime(2026, 1, 1));
                command.ExecuteNonQuery();
            }

            // Without a standard template the start stops; with one the start copies it to the public folder.
            Directory.CreateDirectory(factoryTemplates);
            NoStandardTemplate = Record.Exception(() => TemplateManager.Instance.Startup(new List<Exception>()));
            var standard = new Template { Name = "Standard" };
            standard.AddOrReplaceTemplateView(new Chart());
            new XmlSerializationStrategy<Template> { FileExtension = ".template" }.Serialize(standard, Path.Combine(factoryTemplates, "Standard.template"));

            _ = DataMgr.Instance;
            DataMgr.GlobalSettings.UserName = "user";
            DataMgr.GlobalSettings.Password = "secret";
        }

        public void Dispose()
        {
            if (!userDocumentsExisted)
                Directory.Delete(PathManager.Instance.UserDocumentsDirectory, true);
            Paths.Swap(savedPaths);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", savedDataHome);
            Directory.Delete(factoryTemplates, true);
            Directory.Delete(Dir, true);
        }

        public void Store(string name, object value)
        {
            var path = Path.Combine(ServiceFolder, name + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value));
        }
    }

    public class BusinessServerTests : IClassFixture<BusinessServerEnvironment>
    {
        readonly BusinessServerEnvironment env;
        static readonly Symbol Symbol5 = new Symbol { ID = 5, MarketId = 100 };

        public BusinessServerTests(BusinessServerEnvironment env) => this.env = env;

        static PBar Bar(DateTime start, float open, float high, float low, float close, BarDuration duration = BarDuration.Day) =>
            new PBar { StartTime = start, Duration = duration, Open = open, High = high, Low = low, Close = close };

        [Fact]
        public void Indicator_of_the_product_database_gives_its_formula_values()
        {
            var indicator = DataMgr.Instance.NonVolatileData.LoadAndFillIndicators("Abbreviation = 'MA'").Single();
            var bars = Enumerable.Range(0, 4).Select(i => (IBar)Bar(new DateTime(2025, 3, 3).AddDays(i), 10 + i, 10 + i, 10 + i, 10 + i)).ToList();
            for (var i = 0; i < 4; i++)
                (bars[i].PHigh, bars[i].PLow, bars[i].PTypical) = (15 + i, 13 + i, 14 + i);

            var (values, _) = CalculateIndicator.Calculate(bars, Symbol5, false, bars, new List<IBar>(), indicator, false, abbr => IndicatorManager.Instance.GetIndicator(abbr), null);

            // MovAvg over @Period = 3: two actual closes and the bar's predicted close.
            Assert.Equal(new[] { 10f, 12f, 13f, 14f }, values[0]);
        }

        [Fact]
        public void Bull_bear_gauge_scores_every_bar_when_the_service_holds_more_dates_than_bars()
        {
            var days = new[] { 10, 11, 12 }.Select(day => new DateTime(2025, 3, day)).ToArray();
            env.Store("bullbear/5", new BullBearData { History = days.Select(day => new BullBearHistoryItem { Date = day,
                CorrelatedMarketValues = new[] { new BullBearCorrelatedSymbolItem { SymbolId = 6, Correlation = 1, Value = 1 } } }).ToArray() });
            var bars = days.Skip(1).Select(day => (IBar)Bar(day, 1, 1, 1, 1)).ToList();

            float[][] values;
            using (DataService.DataService.Start(env.ServiceFolder, env.Port))
                (values, _) = CalculateIndicator.Calculate(bars, Symbol5, false, bars, new List<IBar>(), new Indicator { Abbreviation = "BullBearGauge" }, false, null, null);

            // One positively correlated market, rising: the top score on both bars.
            Assert.Equal(new[] { 100f, 100f }, values[0]);
        }

        [Fact]
        public void Firman_seasonal_forecasts_the_month_from_the_same_month_of_earlier_years()
        {
            // Two bars a month from 2024 on: every March rises (open 100, high 110, low 95), every February falls.
            var daily = new List<IBar>();
            for (var month = new DateTime(2024, 1, 1); month <= new DateTime(2026, 3, 1); month = month.AddMonths(1))
            {
                var close = month.Month == 2 ? 90 : 105;
                daily.Add(Bar(month, 100, 110, 100, 100));
                daily.Add(Bar(month.AddDays(14), 100, 100, 95, close));
            }
            var monthly = BarHelper.Aggregate(daily.OfType<PBar>(), BarDuration.Month).Cast<IBar>().ToList();

            var result = FirmanSeasonal.CalculateMonthlySeasonal(monthly, daily, 2);

            var march = result.CurrentMonth;
            Assert.Equal((3, PredictedTrueRangeResultType.Bullish, PredictedTrueRangeResultType.Bullish, 100f), (march.Month, march.Move, march.LastMove, march.Confidence));
            Assert.Equal(2, march.Moves.Count);
            Assert.Equal((10f, 5f), (march.Moves[0].OpenHigh, march.Moves[0].OpenLow));
            Assert.Equal(PredictedTrueRangeResultType.Bearish, result.PreviousMonth.Move);
            // Fewer matching years than asked for give no forecast.
            Assert.Null(FirmanSeasonal.CalculateMonthlySeasonal(monthly, daily, 3).CurrentMonth);
        }

        [Fact]
        public void Templates_start_from_the_factory_folder_and_a_saved_one_reads_back()
        {
            Assert.IsType<StandardTemplateNotFoundException>(env.NoStandardTemplate);
            Assert.True(File.Exists(Path.Combine(PathManager.Instance.PublicTemplatesDirectory, "Standard.template")));
            Assert.True(DataMgr.StandardTemplate.IsStandardTemplate);
            Assert.NotNull(DataMgr.Chart());

            var mine = new Template { Name = "Mine" };
            mine.AddOrReplaceTemplateView(new Chart());
            TemplateManager.Instance.SaveTemplate(mine);
            var read = TemplateManager.Instance.LoadUserTemplate(mine.SourcePath);

            Assert.Equal((mine.RefID, "Mine", false), (read.RefID, read.Name, read.IsSystemTemplate));
            Assert.Same(read, TemplateManager.Instance.GetTemplate(mine.RefID));
        }

        [Fact]
        public void System_template_loaded_at_start_is_deleted_from_the_public_folder()
        {
            var path = Path.Combine(PathManager.Instance.PublicTemplatesDirectory, "Public.template");
            var template = new Template { Name = "Public", RefID = Guid.NewGuid() };
            template.AddOrReplaceTemplateView(new Chart());
            new XmlSerializationStrategy<Template> { FileExtension = ".template" }.Serialize(template, path);
            TemplateManager.Instance.LoadSystemTemplates(new List<Exception>());
            var loaded = TemplateManager.Instance.Templates.Single(t => t.Name == "Public");

            TemplateManager.Instance.DeleteTemplate(loaded);
            TemplateManager.Instance.RemoveTemplate(path);

            Assert.False(File.Exists(path));
            Assert.DoesNotContain(TemplateManager.Instance.Templates, t => t.Name == "Public");
        }

        [Fact]
        public void System_template_picked_to_load_stays_in_the_public_folder()
        {
            var standard = DataMgr.StandardTemplate;
            var path = standard.SourcePath;

            // The load dialog lists system templates too, and passes on the path of the one picked.
            var loaded = TemplateManager.Instance.LoadUserTemplate(path);

            Assert.True(File.Exists(path));
            Assert.Same(standard, loaded);
        }

        [Fact]
        public void Portfolio_and_intelliscan_documents_are_made_saved_opened_and_listed()
        {
            var portfolios = PortfolioManager.Instance;
            portfolios.New("Energy:1");
            portfolios.AddSymbol(Symbol5);
            // A template without a chart view falls back to the standard template's chart.
            portfolios.AddChart(Symbol5, new Template());
            portfolios.Save();
            var path = portfolios.Path;
            portfolios.Close();
            portfolios.Open(path);

            Assert.Equal(("Energy_1", 1, 1), (portfolios.Name, portfolios.SymbolCount, portfolios.ChartCount));
            Assert.Single(portfolios.ListAvailable(), path);

            var scans = IntelliScanManager.Instance;
            scans.New("Scan");
            scans.Save();
            scans.Open(scans.Path);
            Assert.Equal(("Scan", 0), (scans.Name, scans.ScanCount));
            Assert.Single(scans.ListAvailable(), scans.Path);
        }

        [Fact]
        public void Corrupt_portfolio_file_opens_as_no_document()
        {
            var path = Path.Combine(PathManager.Instance.PortfoliosDefaultDirectory, "Broken.ptf");
            File.WriteAllText(path, "<Portfolio><Symbols>");
            PortfolioManager.Instance.New("Other");

            PortfolioManager.Instance.Open(path);

            Assert.Null(PortfolioManager.Instance.Current);
            File.Delete(path);
        }

        sealed class FileSettings : SettingsManager<FileSettings>
        {
            public FileSettings(string path) => _filePath = path;
        }

        [Fact]
        public void Settings_from_an_unreadable_file_are_reset_and_reported()
        {
            var path = Path.Combine(env.Dir, "settings", "broken.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "<Settings><Setting");
            var exceptions = new List<Exception>();
            var settings = new FileSettings(path);

            settings.Startup(exceptions);

            Assert.Single(exceptions);
            Assert.Equal("False", settings.GetValue("FirstUse"));
        }

        [Fact]
        public void Global_settings_keep_the_password_encrypted()
        {
            var settings = DataMgr.GlobalSettings;
            settings.Password = "pa55word";
            settings.Save();
            settings.Load();

            Assert.DoesNotContain("pa55word", File.ReadAllText(PathManager.Instance.GlobalSettingsFilePath));
            Assert.Equal(("user", "pa55word"), (settings.UserName, settings.Password));
            settings.Password = "secret";
        }

        [Fact]
        public void Indicator_catalogue_updates_and_resets_to_factory_defaults()
        {
            var indicators = IndicatorManager.Instance;
            var ma = indicators.GetIndicator("MA");
            Assert.Equal("MovAvg(Close,3,Simple)", ma.TranslatedFormula);

            ma.GetIndicatorParameters().Single().ParameterValue = "5";
            indicators.UpdateIndicator(ma, null, null, true);
            Assert.Contains("<ParameterValue>5</ParameterValue>", File.ReadAllText(PathManager.Instance.IndicatorsFilePath));

            var reset = indicators.ReloadIndicatorFromFactoryDefault(ma);
            Assert.Equal("3", reset.GetIndicatorParameters().Single().ParameterValue);
            Assert.Same(reset, indicators.GetIndicator("MA"));
        }

        [Fact]
        public void Markets_exchanges_and_holidays_come_from_the_product_database()
        {
            var market = DataMgr.Instance.GetComplexMarketById(100);
            Assert.Equal(("Crude Oil", 3L), (market.MarketName, market.ExchangeId));
            Assert.Equal("CL", DataMgr.Instance.GetSymbolsBySymbolIds(new List<long> { 5 }).Single().Name);
            Assert.Equal("Mercantile", DataMgr.Instance.Exchange(3).Name);
            Assert.Equal(new DateTime(2026, 1, 1), DataMgr.Exchanges.GetHolidaysByExchangeId(3).Single().Celebrated);
            // The next daily bar steps over the exchange's holiday.
            Assert.Equal(new DateTime(2026, 1, 2), BusinessMgr.Instance.GetNextPeriod(new DateTime(2025, 12, 31), BarDuration.Day, market, false));
        }

        [Fact]
        public void Version_check_schedules_and_currency_rates_come_from_the_data_service()
        {
            env.Store("versions/Product", new ProductVersionInfo { ProductName = "Product", ProductVersion = "2.0", ForceUpdate = true });
            env.Store("exchangeschedules", new[] { new ExchangeScheduleItem { ExchangeId = 3, DataPullTimeUTC = TimeSpan.FromHours(22) }, new ExchangeScheduleItem { ExchangeId = 99 } });
            env.Store("currencyexchanges", new[] { new CurrencyExchangeItem { Id = 1, MarketId = 100, Name = "EUR", ConversionValue = 1.1f } });
            using (DataService.DataService.Start(env.ServiceFolder, env.Port))
            {
                var version = DownloadTODS.GetLatestVersionNumber("Product", "1.0");
                Assert.Equal(("2.0", true), (version.ProductVersion, version.ForceUpdate));

                // Schedules of exchanges the product database lacks are dropped.
                var schedule = DownloadTODS.GetExchangeSchedulesFromTODS().Single();
                Assert.Equal(("Mercantile", TimeSpan.FromHours(22)), (schedule.ExchangeName, schedule.DataPullTimeUTCField));

                CurrencyExchangeCache.Instance = null;
                CurrencyExchangeManager.UpdateCurrencyExchangeCache(true);
                for (var i = 0; i < 100 && CurrencyExchangeCache.Instance == null; i++)
                    Thread.Sleep(100);
                Assert.Equal(1.1f, CurrencyExchangeCache.Instance.items.Single().ConversionValue);
            }
        }

        [Fact]
        public void Product_database_download_replaces_the_listed_database_and_an_unreachable_service_is_logged()
        {
            // With no service the error is logged, so the start goes on offline with the database it has.
            new DownloadTODS(null).ProcessDatabaseFile(false).Wait();

            // The service lists the database (here a copy of the one in use) with a newer date.
            var database = PathManager.Instance.NonVolatileDatabasePath;
            Directory.CreateDirectory(Path.Combine(env.ServiceFolder, "files"));
            File.Copy(database, Path.Combine(env.ServiceFolder, "files", "Product.s3db"));
            var modified = new DateTime(2030, 1, 2);
            env.Store("artifacts", new[] { new TaskArtifactUpdateDTO { EffectiveDateUTC = new DateTime(2025, 1, 1), Location = "Database",
                FileName = "Product.s3db", Url = "http://files.example/files/Product.s3db", Description = "Database", FileModifiedDate = modified } });
            using (DataService.DataService.Start(env.ServiceFolder, env.Port))
                new DownloadTODS(null).ProcessDatabaseFile(false).Wait();
            Assert.Equal(modified, File.GetLastWriteTime(database));
        }

        [Fact]
        public void Download_that_breaks_off_leaves_no_partial_file_so_it_is_fetched_again()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Each request gets the first chunk of the file, and then the connection is closed.
            Task.Run(() =>
            {
                for (var i = 0; i < 2; i++)
                {
                    using var client = listener.AcceptTcpClient();
                    var stream = client.GetStream();
                    stream.Read(new byte[4096], 0, 4096);
                    var response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\na\r\n<Page>    \r\n");
                    stream.Write(response, 0, response.Length);
                }
            });
            var file = Path.Combine(env.Dir, "News", "StartPage.xaml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<Page/>");
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/StartPage.xaml";

            try
            {
                Assert.ThrowsAny<Exception>(() => new DownloadTODS(null).DownloadFileData(new DownloadTODS.FileData { CloudUri = url, LocalFile = file }));
            }
            finally
            {
                listener.Stop();
            }
            Assert.Equal("<Page/>", File.ReadAllText(file));
            Assert.False(File.Exists(file + ".part"));
        }

        [Fact]
        public void Download_under_way_leaves_the_file_it_replaces_as_it_was()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var release = new ManualResetEventSlim();
            // Both requests get the headers, and then nothing until the test lets the connections close.
            Task.Run(() =>
            {
                var clients = new List<TcpClient>();
                for (var i = 0; i < 2; i++)
                {
                    clients.Add(listener.AcceptTcpClient());
                    var stream = clients[i].GetStream();
                    stream.Read(new byte[4096], 0, 4096);
                    var response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n");
                    stream.Write(response, 0, response.Length);
                }
                release.Wait();
                clients.ForEach(client => client.Close());
            });
            var file = Path.Combine(env.Dir, "News", "Ticker.xaml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<Page/>");
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/Ticker.xaml";

            var download = Task.Run(() => new DownloadTODS(null).DownloadFileData(new DownloadTODS.FileData { CloudUri = url, LocalFile = file }));
            try
            {
                for (var i = 0; i < 100 && !File.Exists(file + ".part"); i++)
                    Thread.Sleep(50);
                // Had the program quit now, this is the file the next start would find.
                Assert.Equal("<Page/>", File.ReadAllText(file));
            }
            finally
            {
                release.Set();
                listener.Stop();
            }
            Assert.ThrowsAny<Exception>(() => download.Wait());
        }

        [Fact]
        public void COT_data_lines_up_with_weekly_reports_and_is_zero_when_the_service_is_offline()
        {
            env.Store("cot/5", new[] { new COTItem { Date = new DateTime(2025, 3, 10), Commercial = 10, Large = 20, Small = 3 } });
            var bars = new[] { 10, 12, 17 }.Select(day => (IBar)Bar(new DateTime(2025, 3, day), 1, 1, 1, 1)).ToList();

            float[][] cot;
            using (DataService.DataService.Start(env.ServiceFolder, env.Port))
                cot = BusinessMgr.Instance.GetCOTData(Symbol5, bars, 2);

            // A Wednesday bar takes the report of its Monday, a week without one is NaN; small speculators are scaled.
            Assert.Equal(new[] { 10f, 10f, float.NaN }, cot[0]);
            Assert.Equal(new[] { 6f, 6f, float.NaN }, cot[2]);

            var offline = BusinessMgr.Instance.GetCOTData(Symbol5, bars, 2);
            Assert.True(offline.All(series => series.All(v => v == 0)));
        }
    

        [Fact]
        public void Strike_prices_of_the_last_bar_come_from_the_data_service()
        {
            env.Store("strikeprices/5", new OptionStrikePrices { SymbolId = 5, StrikePrices = new[] {
                new OptionStrikePrice { ExpirationDate = new DateTime(2025, 6, 20), Price = 105 },
                new OptionStrikePrice { ExpirationDate = new DateTime(2025, 1, 17), Price = 95 } } });
            var bars = new[] { 10, 11 }.Select(day => (IBar)Bar(new DateTime(2025, 3, day), 1, 1, 1, 1)).ToList();

            OptionStrikePrices strikes;
            using (DataService.DataService.Start(env.ServiceFolder, env.Port))
                strikes = StrikePrices.Calculate(Symbol5, bars);

            Assert.Equal(105f, strikes.StrikePrices.Single().Price);
            Assert.Null(StrikePrices.Calculate(Symbol5, bars.Take(1).ToList()));
        }
    }
}
