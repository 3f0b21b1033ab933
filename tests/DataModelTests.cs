using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using DataModel;
using Shared;
using Xunit;

namespace Tests
{
    public class DataModelTests
    {
        static DataModelTests()
        {
            PathManager.SetProductAssembly();
        }

        // The documents go through XmlSerializer, as the file managers' serialization strategy does.
        static string Serialize<T>(T value)
        {
            using var writer = new StringWriter();
            new XmlSerializer(typeof(T)).Serialize(writer, value);
            return writer.ToString();
        }

        static T Deserialize<T>(string xml)
        {
            using var reader = new StringReader(xml);
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        static T RoundTrip<T>(T value) => Deserialize<T>(Serialize(value));

        static Indicator NewIndicator(long id, string abbreviation)
        {
            var indicator = new Indicator { ID = id, Abbreviation = abbreviation, Name = abbreviation + " line" };
            indicator.AddIndicatorItem(new IndicatorItem { ID = 1, Abbreviation = "Fast", Flags = (long)(ItemView.Chart | ItemView.Intelliscan) });
            indicator.AddIndicatorParameter(new IndicatorParameter { ID = 1, Name = "Periods", ParameterValue = "14" });
            return indicator;
        }

        [Fact]
        public void TemplateWithChartHistoryAndScanViewsRoundTrips()
        {
            var chart = new Chart { Name = "chart", Duration = BarDuration.Week, Range = BarRange.Year2 };
            chart.AddIndicator(NewIndicator(1, "MA"));
            var history = new HistoryGrid { Name = "history", Duration = BarDuration.Day, Range = BarRange.Month6 };
            history.AddColumn(new Column { ItemKey = "MA.Fast", Heading = "Fast" });
            var scan = new IntelliScanGrid { Duration = BarDuration.Day, FormFilter = "Close > 10" };
            scan.AddIndicator(NewIndicator(2, "RSI"));
            var template = new Template { Name = "Mine", RefID = Guid.NewGuid() };
            template.ApplyFrom(chart);
            template.ApplyFrom(history);
            template.ApplyFrom(scan);

            var read = RoundTrip(template);

            Assert.Equal(template, read);
            Assert.True(read.GetTemplateView<Chart>().MatchesTemplate(template.GetTemplateView<Chart>()));
            Assert.True(read.GetTemplateView<HistoryGrid>().MatchesTemplate(template.GetTemplateView<HistoryGrid>()));
            var readScan = read.GetTemplateView<IntelliScanGrid>();
            Assert.True(readScan.MatchesTemplate(template.GetTemplateView<IntelliScanGrid>()));
            Assert.Equal("RSI", readScan.GetIndicators().Single().Abbreviation);
            Assert.Equal("Close > 10", readScan.FormFilter);
            Assert.Equal(BarRange.Year2, read.GetTemplateView<Chart>().Range);
        }

        [Fact]
        public void TemplateViewWithoutTemplateRefIdFailsToRead()
        {
            var template = new Template { Name = "Broken", RefID = Guid.NewGuid() };
            template.ApplyFrom(new HistoryGrid());
            var xml = XDocument.Parse(Serialize(template));
            xml.Descendants("TemplateRefId").Remove();

            var error = Assert.Throws<InvalidOperationException>(() => Deserialize<Template>(xml.ToString()));
            Assert.IsType<ArgumentNullException>(error.InnerException);
        }

        [Fact]
        public void RejectedTemplateChangesBringBackItsViews()
        {
            var template = new Template { Name = "Mine", RefID = Guid.NewGuid() };
            template.AddOrReplaceTemplateView(new HistoryGrid());
            template.AcceptChanges();

            template.RemoveTemplateViewFor(ViewType.HistoryGrid);
            template.RejectChanges();

            Assert.True(template.HasViewFor(ViewType.HistoryGrid));
        }

        [Fact]
        public void ScanGridFilterRowIsCopiedAndRejected()
        {
            var grid = new IntelliScanGrid();
            grid.AcceptChanges();
            grid.ShowFilter = false;
            var copy = new IntelliScanGrid();
            copy.Copy(grid);

            grid.RejectChanges();

            Assert.Equal((true, false), (grid.ShowFilter, copy.ShowFilter));
        }

        [Fact]
        public void RefusedLinesLeaveTheChartItsOwn()
        {
            var chart = new Chart { Name = "chart" };
            chart.AddLine(new Line { ItemKey = "MA.Fast" });
            chart.AcceptChanges();

            Assert.False(chart.SetLines(new List<Line> { new Line { ItemKey = "RSI" }, new Line { ItemKey = "RSI" } }));

            Assert.Equal("MA.Fast", chart.GetLines().Single().ItemKey);
        }

        [Fact]
        public void TiledTemplateCopyTakesNameAndLayout()
        {
            var tiled = new TiledTemplate { Name = "Four" };
            tiled.SetChildTemplateRefIds(Enumerable.Range(0, 4).Select(_ => Guid.NewGuid()), TilesLayout.TwoRowsTwoCols);

            var copy = new TiledTemplate();
            copy.Copy(tiled);

            Assert.Equal(("Four", TilesLayout.TwoRowsTwoCols), (copy.Name, copy.Layout));
            Assert.Equal(tiled.GetChildTemplateRefIds(), copy.GetChildTemplateRefIds());
        }

        [Fact]
        public void CancelledEditReturnsToTheSavedValuesAndANewRecordStaysNew()
        {
            var category = new Category { Name = "Energy" };
            category.BeginEdit();
            category.EndEdit();
            Assert.Equal(SavedState.New, category.SavedState);

            category.AcceptChanges();
            category.Name = "Oil";
            category.BeginEdit();
            category.Name = "Gas";
            category.CancelEdit();

            Assert.Equal(("Energy", SavedState.Synchronized), (category.Name, category.SavedState));
        }

        [Fact]
        public void RejectedExchangeChangesBringBackItsHolidays()
        {
            var exchange = new Exchange { ID = 3 };
            exchange.AddHoliday(new Holiday { Name = "New Year", Celebrated = new DateTime(2026, 1, 1) });
            exchange.AcceptChanges();

            exchange.ClearAllHolidays();
            exchange.RejectChanges();

            Assert.Equal(new[] { new DateTime(2026, 1, 1) }, exchange.Holidays);
        }

        [Fact]
        public void ExchangeHolidaysStartEmptyAndACopyKeepsItsOwn()
        {
            var exchange = new Exchange { ID = 3 };
            Assert.True(exchange.AddHoliday(new Holiday { Name = "New Year", Celebrated = new DateTime(2026, 1, 1) }));

            var copy = new Exchange();
            copy.Copy(exchange);
            copy.ClearAllHolidays();

            Assert.Equal(new[] { new DateTime(2026, 1, 1) }, exchange.Holidays);
            Assert.Empty(copy.Holidays);
        }

        [Fact]
        public void IndicatorRoundTripsWithItemsAndParameters()
        {
            var read = RoundTrip(NewIndicator(9, "MA"));

            Assert.Equal("MA line", read.Name);
            Assert.Equal(20, read.DetectionThreshold);
            var item = read.GetIndicatorItems().Single();
            Assert.Equal("Fast", item.Abbreviation);
            Assert.True(item.IsChart && item.IsIntelliscan && !item.IsHistoryGrid);
            Assert.Equal("14", read.GetIndicatorParameters().Single().ParameterValue);
        }

        [Fact]
        public void IndicatorSwitchesLeftOffStayOffWhenSavedAgain()
        {
            var read = RoundTrip(RoundTrip(NewIndicator(9, "MA")));

            Assert.Equal((false, false, false), (read.AllowOverlap, read.StartInConfirmation, read.RSICriteria));
        }

        [Fact]
        public void WhereBuilderJoinsClausesAndQuotesStrings()
        {
            var where = new WhereBuilder("Name", "O'Neil", "=");
            where.AddClause("AND", "StartTime", new DateTime(1970, 1, 2), ">=");
            Assert.Equal("[Name] = 'O''Neil' AND [StartTime] >= 1440", where.ToString());

            where.CreateWhereSymbolDuration(7, 2);
            Assert.Equal("[SymbolId] = 7 AND [Duration] = 2", where.ToString());
        }

        [Fact]
        public void RolloverSettingsAreWrittenAndReadBack()
        {
            var folder = PathManager.Instance.UserDocumentsDirectory;
            var created = !Directory.Exists(folder);
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "RolloverSettings.xml");
            try
            {
                var settings = RolloverSettings.Read();
                settings.Set((byte)NodesTypes.Market, 42, new RolloverParamsDaysBeforeExpration { Days = 5 });
                settings.Set((byte)NodesTypes.Category, 7, new RolloverParamsDayOfPreviousMonth { Day = 20 });
                RolloverSettings.Write(settings);

                var read = RolloverSettings.Read();

                Assert.NotSame(settings, read);
                Assert.Equal(5, ((RolloverParamsDaysBeforeExpration)read.Get((byte)NodesTypes.Market, 42)).Days);
                Assert.Equal(20, ((RolloverParamsDayOfPreviousMonth)read.Get((byte)NodesTypes.Category, 7)).Day);
                Assert.Null(read.Get((byte)NodesTypes.Market, 7));
            }
            finally
            {
                File.Delete(file);
                if (created) Directory.Delete(folder);
                RolloverSettings.ResetCache();
            }
        }

        [Fact]
        public void PathManagerPlacesFoldersUnderTheProduct()
        {
            var paths = PathManager.Instance;

            Assert.StartsWith("Tests ", Path.GetFileName(paths.UserDocumentsDirectory));
            Assert.True(Path.IsPathRooted(paths.AppCommonDocumentsDirectory));
            Assert.Equal(Path.Combine(paths.AppCommonDocumentsDirectory, "Database"), paths.DatabaseDirectory);
            Assert.Equal(Path.Combine(paths.AppCommonDocumentsDirectory, "Database", "Tests.s3db"), paths.NonVolatileDatabasePath);
            Assert.Equal(Path.Combine(paths.UserDocumentsDirectory, "Portfolios"), paths.PortfoliosDefaultDirectory);
        }

        [Fact]
        public void MobilePortfolioToXmlCarriesNameAndSymbols()
        {
            var portfolio = new MobilePortfolio { Name = "Phone" };
            portfolio.Symbols.Add(new MobileSymbol { Id = 5, Name = "ESZ6", MarketName = "E-mini" });

            var xml = portfolio.ToXML();
            var read = new MobilePortfolio();
            read.LoadFromXML(xml);

            Assert.Equal("MobilePortfolio", XDocument.Parse(xml).Root.Name.LocalName);
            Assert.Equal("Phone", read.Name);
            Assert.Equal("ESZ6", read.Symbols.Single().Name);
        }

        [Fact]
        public void PortfolioIsSavedAndOpenedWithItsSymbolsAndViews()
        {
            var future = new Symbol { ID = 3, Name = "ESZ6", ContractType = ContractType.FutureContract };
            var portfolio = new Portfolio { WorkspaceLayout = "<Layout />" };
            portfolio.AddSymbol(future);
            portfolio.AddSymbol(new Symbol { ID = 4, Name = "SPY" });
            portfolio.AddChart(new Chart { Name = "one", Symbol = future });
            portfolio.AddChart(new Chart { Name = "two", Symbol = future });
            portfolio.AddHistoryGrid(new HistoryGrid { Name = "grid", Symbol = future });

            var read = RoundTrip(portfolio);

            Assert.Equal(new[] { "ESZ6", "SPY" }, read.GetSymbols().Select(s => s.Name));
            Assert.Equal(ContractType.FutureContract, read.GetSymbols()[0].ContractType);
            Assert.Equal(new long[] { 1, 2 }, read.GetCharts().Select(c => c.ID));
            Assert.Equal(1, read.HistoryGridCount);
            Assert.Equal("<Layout />", read.WorkspaceLayout);
        }
    }
}
