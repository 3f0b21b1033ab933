using System;
using System.Threading;
using Shared;
using Slps;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The licence as the program sees it through the stand-in licensing runtime, which holds no licence.
    /// </summary>
    public class LicensingTests
    {
        const string WellFormedKey = "ABCDE-12345-FGHIJ-67890-KLMNO";
        const string FeatureFromCatalog = "ind\\Other\\BOL"; // FeatureCatalog.FeatureAttributes.OtherBolFeature.Name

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
        public void NoTrialWithoutLicence()
        {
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
