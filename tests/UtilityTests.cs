using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Shared;
using Utility;
using Utility.Helpers;
using Utility.Logging;
using Utility.Messaging;
using Xunit;

namespace Tests
{
    public class UtilityTests
    {
        [Fact]
        public void LogWritesEntriesAtOrAboveTheLevelOnly()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Log.Init(folder);
            Log.AddLog("Test");
            Log.SetLogLevel(Log.Level.Info);
            Log.Warning("kept {0}", "entry");
            Log.Trace("dropped entry");
            Log.Shutdown();

            var text = File.ReadAllText(Directory.GetFiles(folder, "Test Log *.txt").Single());
            Assert.Contains("kept entry", text);
            Assert.DoesNotContain("dropped entry", text);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CommandLineReadsTheFolderAndSwitches()
        {
            var saved = CommandLine.Args;
            CommandLine.Args = new[] { "-MsgOnExit", "/ActivationInterval:2.00:00:00", Path.GetTempPath() };
            try
            {
                Assert.Equal(Path.GetTempPath(), CommandLine.Current);
                Assert.True(CommandLine.Has("msgonexit"));
                Assert.False(CommandLine.HasParam("DisableTrial"));
                Assert.Equal("2.00:00:00", CommandLine.GetParam("ActivationInterval"));
            }
            finally
            {
                CommandLine.Args = saved;
            }
        }

        [Fact]
        public void CryptoEncryptsAndDecryptsBack()
        {
            var encrypted = Crypto.EncryptString("secret");
            string decrypted = null;
            // Decrypt admits only callers of Utility's own publisher as the outermost frames, so
            // this test's code is run as the whole thread, without the (signed) test runner below.
            var thread = new Thread(() => Crypto.TryDecryptString(encrypted, out decrypted));
            thread.Start();
            thread.Join();

            Assert.NotEqual("secret", encrypted);
            Assert.Equal("secret", decrypted);
        }

        class Ping : MessageBase { }

        [Fact]
        public void MessengerDeliversToARegisteredRecipientUntilUnregistered()
        {
            var messenger = new Messenger();
            var recipient = new object();
            var received = 0;
            messenger.Register<Ping>(recipient, _ => received++);

            messenger.Send(new Ping());
            messenger.Unregister(recipient);
            messenger.Send(new Ping());

            Assert.Equal(1, received);
        }

        [Fact]
        public void RetryRetriesAFailingActionAndGivesUpWithTheError()
        {
            var calls = 0;
            Action flaky = () => { if (++calls < 3) throw new InvalidOperationException("not yet"); };

            flaky.Retry(3, TimeSpan.Zero);
            Assert.Equal(3, calls);

            calls = 0;
            Assert.Throws<InvalidOperationException>(() => flaky.Retry(2, TimeSpan.Zero));
            Assert.Equal(2, calls);
        }

        [Fact]
        public void XmlHelperReadsBackAWrittenElement()
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("Item");
                writer.WriteElementDouble("Price", 1.5);
                writer.WriteElementInt("Count", 3);
                writer.WriteEndElement();
            }

            var element = XElement.Parse(xml.ToString());
            Assert.Equal(1.5, element.GetDoubleValue("Price"));
            Assert.Equal(3, element.GetIntValue("Count"));
            Assert.Equal(7, element.GetIntValue("Missing", 7));
        }

        [Fact]
        public void XmlHelperReadsBackANegativeDecimal()
        {
            var xml = new StringBuilder();
            using (var writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("Item");
                writer.WriteElementDecimal("Change", -12.50m);
                writer.WriteEndElement();
            }

            Assert.Equal(-12.50m, XElement.Parse(xml.ToString()).GetDecimalValue("Change"));
        }

        [Fact]
        public void BusinessDaysSkipTheWeekend()
        {
            var friday = new DateTime(2024, 3, 15);
            var monday = new DateTime(2024, 3, 18);

            Assert.Equal(monday, friday.CalendarDayAfterAddingBusinessDays(1));
            Assert.Equal(2, friday.BusinessDaysUntil(monday));
        }

        [Fact]
        public void DatesOnTheSameDayAreInTheSameWeek()
        {
            var wednesday = new DateTime(2024, 3, 13, 9, 30, 0);

            Assert.True(wednesday.IsSameWeek(wednesday.AddHours(6)));
        }

        [Fact]
        public void StringHelperFallsBackOnABadValue()
        {
            Assert.Equal(5, "abc".ToInt(5));
            Assert.Equal(TimeSpan.Zero, "soon".ParseAs(default(TimeSpan)));
        }

        [Fact]
        public void ConversionToBoolKeepsTheCallersDefault()
        {
            Assert.True("maybe".To(true));
            Assert.False("maybe".To(false));
        }
    }
}
