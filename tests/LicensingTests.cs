using System;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Shared;
using Slps;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence as the program sees it through the stand-in licensing runtime, which holds no licence.
    /// </summary>
    public class LicensingTests : IClassFixture<LicensingTests.StoredTrialDate>
    {
        const string WellFormedKey = "ABCDE-12345-FGHIJ-67890-KLMNO";
        const string FeatureFromCatalog = "ind\\Other\\BOL"; // FeatureCatalog.FeatureAttributes.OtherBolFeature.Name
        const string RegistryKey = @"Software\BralaVel\ZalveFen\10";
        static readonly DateTime StoredTrialEnd = DateTime.Today.AddDays(10);

        /// <summary>The trial end date, stored as LicenseOperations stores it before it first reads it; removed after the tests.</summary>
        public sealed class StoredTrialDate : IDisposable
        {
            public StoredTrialDate()
            {
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryKey))
                {
                    key.SetValue("ProductInfo", "1.0" + Convert.ToBase64String(Crypto.Encrypt(Encoding.Unicode.GetBytes(StoredTrialEnd.ToString("yyyyMMdd")))));
                }
            }

            public void Dispose() => Registry.CurrentUser.DeleteSubKeyTree(RegistryKey, false);
        }

        /// <summary>Crypto decrypts only for callers of its own signature, so xunit's frames are kept off the stack.</summary>
        static T OnOwnThread<T>(Func<T> read)
        {
            var result = default(T);
            var thread = new Thread(() => result = read());
            thread.Start();
            thread.Join();
            return result;
        }

        [Fact]
        public void WithoutLicenceNoFeatureOrEditionIsOpen()
        {
            Assert.True(License.IsNoLicense);
            Assert.False(License.IsFeatureLicensed(FeatureFromCatalog));
            Assert.False(License.IsFeatureValid(FeatureFromCatalog));
            Assert.False(License.IsPlus());
            Assert.False(License.IsEnterprise());
        }

        [Fact]
        public void ActivationKeyMustHaveTheWellFormedShape()
        {
            Assert.True(LicenseOperations.ValidateActivationKey(WellFormedKey));
            Assert.False(LicenseOperations.ValidateActivationKey("ABCDE-12345-FGHIJ-67890"));
        }

        [Fact]
        public void ActivationWithAKeyIsRefusedAndReported()
        {
            bool? succeeded = null;
            using (var done = new ManualResetEventSlim())
            {
                LicenseOperations.Activate(WellFormedKey, null, (status, isSuccessful) => { succeeded = isSuccessful; done.Set(); }, string.Empty);
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            }
            Assert.False(succeeded);
            Assert.True(License.IsNoLicense);
        }

        [Fact]
        public void StoredTrialDateIsReadButOpensNoTrialWithoutLicence()
        {
            Assert.Equal(StoredTrialEnd, OnOwnThread(LicenseOperations.GetReportedTrialExpirationDate));
            Assert.False(OnOwnThread(LicenseOperations.IsInTrialPeriod));
        }

        [Fact]
        public void LicenseInformationDescribesTheAbsentLicence()
        {
            var information = OnOwnThread(LicenseOperations.GetLicenseInformation);
            Assert.Contains("Valid: False", information);
            Assert.Contains("Commercial: False", information);
            Assert.Contains("Renewable: False", information);
            Assert.Contains("Expiration Date: " + DateTime.MinValue, information);
        }
    }
}
