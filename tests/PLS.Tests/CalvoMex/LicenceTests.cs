using System.Collections.Generic;
using System.IO;
using CalvoMex.DRM;
using CalvoMex.Utils;
using Xunit;

namespace PLS.Tests.CalvoMex
{
    // The HASP stand-in finds no dongle, so the key is the software key of the machine, which
    // holds no licence here. (Under Mono its device-id file can't be read either, for that code
    // reaches WPF; EzKey takes a software key it can't read as one without a licence.)
    public class LicenceTests
    {
        [Fact]
        public void WithoutKeyOrLicenceThePlsIsUnlicensed()
        {
            var checker = new ProductChecker(Product.PLS, 0);
            var changes = new List<LicenseChangedEventArgs>();
            checker.OnKeyChanged += (sender, e) => changes.Add(e);

            Assert.Equal(EzKey.EzKeyStatus.EmptyKey, checker.CheckProductLicense());
            Assert.Equal(EzKey.EzKeyStatus.EmptyKey, checker.ProductStatus);
            Assert.Empty(checker.GetLicenses());
            Assert.Empty(checker.EnabledFeatures);
            // No feature came or went, so no change was raised.
            Assert.Empty(changes);
        }

        // The vendor code and the key header are not in the sources: a licence file made without
        // them (in plain text, or encrypted with a string the sources hold) is refused.
        [Theory]
        [InlineData(null, "")]
        [InlineData("VENDORCODE_PLACEHOLDER", "KEYHEADER_PLACEHOLDER")]
        [InlineData("SALT_PLACEHOLDER", "VENDORCODE_PLACEHOLDER")]
        public void LicenceFileMadeWithoutTheVendorCodeIsRefused(string secret, string header)
        {
            var checker = new ProductChecker(Product.PLS, 0);
            string file = Path.GetTempFileName();
            try
            {
                var licence = new EzKeyData(new V2CData(EzKey.EzKeyType.Software, checker.DeviceId, "Org", "User", "user@example.com",
                    licType: LicenseType.Permanent,
                    licenses: new Dictionary<Product, List<int>> { { Product.PLS, new List<int> { (int)Pl5Feature.Enabled } } }));
                File.WriteAllText(file, secret == null ? licence.ToString() : Crypto.EncryptStringAES(header + licence, secret));

                EzKeyData imported = EzKeyConverter.EncryptedString2KeyData(File.ReadAllText(file));

                Assert.Null(imported);
                Assert.Equal(EzKey.UpdateStatus.BadV2C, checker.ImportKeyData(imported));
                Assert.Empty(checker.EnabledFeatures);
                Assert.Equal(EzKey.EzKeyStatus.EmptyKey, checker.CheckProductLicense());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
