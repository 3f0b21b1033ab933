using System;
using System.IO;
using FxExport;
using Utility;
using Utility.Logging;
using Xunit;

namespace Tests
{
    public class FxExportTests
    {
        [Fact]
        public void MissingIndexBadIndexLineAndMissingFolderAreLoggedAndNothingIsWritten()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var outputFolder = @"C:\Program Files\Market Technologies\ZalveFen Intermarket Analysis Software\Database\";
            var savedArgs = CommandLine.Args;
            var savedOut = Console.Out;
            var console = new StringWriter();
            try
            {
                CommandLine.Args = new[] { folder };
                Log.EventLogEnabled = false;
                Log.EnableConsoleOutput();
                Console.SetOut(console);

                new CustomForexExport().Perform();
                Assert.Contains("File " + Path.Combine(folder, "Descriptions.csv") + " does not exist", console.ToString());

                File.WriteAllText(Path.Combine(folder, "Descriptions.csv"), "1,EURUSD,EURUSD.csv");
                new CustomForexExport().Perform();
                Assert.Contains("Invalid data format. 1,EURUSD,EURUSD.csv", console.ToString());

                CommandLine.Args = new[] { Path.Combine(folder, "missing") };
                new CustomForexExport().Perform();
                Assert.Contains("Input folder [" + Path.Combine(folder, "missing") + "] does not exist", console.ToString());

                Assert.DoesNotContain("Converting", console.ToString());
                Assert.Single(Directory.GetFileSystemEntries(folder));
                Assert.False(Directory.Exists(outputFolder));
            }
            finally
            {
                Console.SetOut(savedOut);
                CommandLine.Args = savedArgs;
                Directory.Delete(folder, true);
            }
        }
    }
}
