using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using DataAccess;
using DataAccess.VP9;
using Shared;
using Xunit;

namespace Tests
{
    // The schema managers find their files through PathManager, which places both databases under
    // the local application data folder on Linux: each test points that folder at a temp folder.
    public class DataAccessTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "DataAccessTests-" + Guid.NewGuid().ToString("N"));
        readonly string savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly PathManager savedPaths;

        class Paths : ThreadsafeSingleton<PathManager>
        {
            internal static PathManager Swap(PathManager paths) { var old = instance; instance = paths; return old; }
        }

        public DataAccessTests()
        {
            PathManager.SetProductAssembly();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            savedPaths = Paths.Swap(null);
        }

        public void Dispose()
        {
            Paths.Swap(savedPaths);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", savedDataHome);
            Directory.Delete(dir, true);
        }

        static PBar Bar(int symbolId, DateTime start, float close, BarDuration duration = BarDuration.Day) =>
            new PBar { SymbolId = symbolId, Duration = duration, StartTime = start, Open = close, High = close + 1, Low = close - 1, Close = close };

        static float[] Closes(BarsSchemaManager bars, string filter) =>
            bars.LoadPBars(filter).OrderBy(b => b.Key).Select(b => b.Close).ToArray();

        [Fact]
        public void Bars_come_back_for_their_symbol_and_duration_with_edges_and_counts()
        {
            var day = DateTime.Today.AddDays(-10);
            using var bars = new BarsSchemaManager();
            bars.SQLBulkInsert(1, BarDuration.Day, Enumerable.Range(0, 3).Select(i => Bar(1, day.AddDays(i), 10 + i)).ToList());
            bars.SQLBulkInsert(2, BarDuration.Day, new[] { Bar(2, day, 50) });
            // Bars overlapping a stored range replace it.
            bars.SQLBulkInsert(1, BarDuration.Day, new[] { Bar(1, day.AddDays(2), 20), Bar(1, day.AddDays(3), 21) });

            Assert.Equal(new[] { 10f, 11f, 20f, 21f }, Closes(bars, "SymbolId = 1 AND Duration = 7"));
            Assert.Equal((day, day.AddDays(3)), bars.GetEdgeBars(1, (int)BarDuration.Day));
            Assert.Equal((DateTime.MinValue, DateTime.MinValue), bars.GetEdgeBars(1, (int)BarDuration.Week));
            Assert.Equal(5, bars.GetCountOfPBars());
            Assert.Equal(new[] { 1, 2 }, bars.GetSymbolIDSOfPBars().OrderBy(id => id));
            Assert.Equal(day.AddDays(3), bars.GetLatestBarDateTime()[1]);
        }

        [Fact]
        public void Bars_the_cache_refuses_make_the_insert_throw()
        {
            var day = DateTime.Today.AddDays(-10);
            using var bars = new BarsSchemaManager();
            // Two bars of one start time break the unique index of the bars table.
            Assert.ThrowsAny<SQLiteException>(() => bars.SQLBulkInsert(1, BarDuration.Day, new[] { Bar(1, day, 10), Bar(1, day, 11) }));
        }

        [Fact]
        public void Neural_data_without_accuracy_or_error_loads_with_those_values_empty()
        {
            using var bars = new BarsSchemaManager();
            bars.Startup();
            bars.ExecuteNonQuery("INSERT INTO [NeuralData] (SymbolId, Duration, PredictionId, Accuracy, Error) VALUES (1, 7, 2, NULL, 0.5), (1, 7, 3, 0.75, NULL)");

            var items = bars.LoadNeuralData().OrderBy(i => i.PredictionType).ToList();

            Assert.Equal(new float?[] { null, 0.75f }, items.Select(i => i.Accuracy));
            Assert.Equal(new float?[] { 0.5f, null }, items.Select(i => i.Error));
        }

        [Fact]
        public void Purge_drops_bars_older_than_their_durations_window_and_marks_the_new_first_bar()
        {
            var old = DateTime.Today.AddYears(-6);
            var recent = DateTime.Today.AddDays(-3);
            using var bars = new BarsSchemaManager { AllowPurge = true };
            bars.SQLBulkInsert(1, BarDuration.Day, new[] { Bar(1, old, 1), Bar(1, recent, 2), Bar(1, recent.AddDays(1), 3) });
            bars.SQLBulkInsert(1, BarDuration.Month, new[] { Bar(1, old, 4, BarDuration.Month) });

            // The purge timer's own step, without waiting for the timer.
            typeof(BarsSchemaManager).GetMethod("PurgeOldRecords", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(bars, null);

            var day = bars.LoadPBars("Duration = 7").OrderBy(b => b.Key).Cast<PBar>().ToList();
            Assert.Equal(new[] { 2f, 3f }, day.Select(b => b.Close));
            Assert.Equal((PBar.RangeMark.Start, PBar.RangeMark.None), (day[0].Mark, day[1].Mark));
            Assert.Equal(new[] { 4f }, Closes(bars, "Duration = 9"));
        }

        [Fact]
        public void Bars_cache_of_another_schema_version_is_rebuilt()
        {
            using (var bars = new BarsSchemaManager())
            {
                Assert.True(bars.IsNewDatabase());
                bars.SQLBulkInsert(1, BarDuration.Day, new[] { Bar(1, DateTime.Today, 1) });
            }
            using (var bars = new BarsSchemaManager())
            {
                Assert.False(bars.IsNewDatabase());
                Assert.Equal(1, bars.GetCountOfPBars());
                bars.ExecuteNonQuery("UPDATE [DbVersion] SET [Version] = 2");
            }
            using (var bars = new BarsSchemaManager())
            {
                Assert.True(bars.IsNewDatabase());
                Assert.Equal(0, bars.GetCountOfPBars());
            }
        }

        // A product database made from the shipped schema file, as the data service hands it out.
        static void CreateProductDatabase(string extraSql = "")
        {
            var path = PathManager.Instance.NonVolatileDatabasePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var connection = new SQLiteConnection($"Data Source={path};DateTimeFormat=Ticks");
            connection.Open();
            var schema = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(NonVolatileSchemaManager).Assembly.Location), "ProductDatabase.sql"));
            using var command = new SQLiteCommand(schema + @"
                INSERT INTO [Group] (Id, Name, GroupType, Ordinal) VALUES (1, 'Futures', 1, 1);
                INSERT INTO [Category] (Id, GroupId, Name) VALUES (10, 1, 'Energies');
                INSERT INTO [Exchange] (Id, Name, Abbreviation) VALUES (3, 'Mercantile', 'MX');
                INSERT INTO [Holiday] (Id, ExchangeId, Name, Celebrated) VALUES (30, 3, 'New Year', @celebrated);
                INSERT INTO [Market] (Id, ExchangeId, Name, ExchangeSymbol) VALUES (100, 3, 'Crude Oil', 'CL'), (101, 3, 'Delisted', 'DL');
                INSERT INTO [MarketCategory] (Id, CategoryId, MarketId, CategoryMarketFlags) VALUES (1000, 10, 100, 0), (1001, 10, 101, 1);
                INSERT INTO [Symbol] (Id, MarketId, Name, Description, ContractType) VALUES (5, 100, 'CL', 'Cash', 3), (6, 100, 'CLZ5', 'December', 4), (7, 100, 'CL#', 'Continuous', 5);
                " + extraSql, connection);
            command.Parameters.AddWithValue("celebrated", new DateTime(2026, 1, 1));
            command.ExecuteNonQuery();
        }

        [Fact]
        public void Product_database_from_the_shipped_schema_gives_markets_exchanges_holidays_and_symbols()
        {
            CreateProductDatabase();
            using var db = new NonVolatileSchemaManager();

            Assert.True(db.IsValid());
            Assert.Equal(new[] { "Crude Oil", "Delisted" }, db.LoadMarkets().Select(m => m.Name).OrderBy(n => n));
            // A market whose category flags mark it cancelled is left out of the lookups.
            var market = Assert.Single(db.GetMarketIdsByQuery());
            Assert.Equal((100L, "Energies", 1L, 3), (market.MarketId, market.CategoryName, market.GroupId, market.ExchangeId));
            Assert.Equal("MX", Assert.Single(db.LoadExchanges()).Abbreviation);
            var holiday = Assert.Single(db.LoadHolidays("ExchangeId = 3"));
            Assert.Equal(("New Year", new DateTime(2026, 1, 1)), (holiday.Name, holiday.Celebrated));
            // Futures first, then the continuous contract, then the cash market.
            Assert.Equal(new[] { "CLZ5", "CL#", "CL" }, db.LoadSymbolsByMarket(100).Select(s => s.Name));
        }

        [Fact]
        public void Product_database_missing_a_required_table_is_invalid()
        {
            CreateProductDatabase("DROP TABLE [Line];");
            using var db = new NonVolatileSchemaManager();
            Assert.False(db.IsValid());
        }

        [Fact]
        public void User_data_database_records_its_schema_version_once()
        {
            var path = Path.Combine(dir, "UserData.s3db");
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(path, new byte[0]);
            using (var userData = new UserDataSchemaManager(path))
            {
                userData.Startup();
            }
            using (var userData = new UserDataSchemaManager(path))
            {
                userData.Startup();
                var row = Assert.Single(userData.GetDataTable("SchemaUpdates").Select());
                Assert.Equal(0L, row["SchemaVersion"]);
                Assert.Equal(Utility.Logging.Reflection.GetApplicationVersion(), row["SoftwareVersion"]);
            }
        }
    }
}
