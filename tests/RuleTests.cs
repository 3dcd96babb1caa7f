/*
 * Checks small rules of the program one at a time, without the server. These are the polling wait
 * of the signature check, the splitting of spooler names, the card info text, German PKCS#11
 * messages, the configuration started without a link, and the hex helpers.
 */
using System;
using Net.Pkcs11Interop.Common;
using RalnoBex.Connector;
using RalnoBex.Crypto;
using RalnoBex.PrintSpool;
using RalnoBex.Services;
using Xunit;

namespace RalnoBex.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// The wait starts at 300 ms, rises to 650 ms at 1500 ms waited and to 1000 ms at 5000,
        /// then falls to 533 at 9000 and 100 at 9900. Just past the 10000 limit it gives 0.
        /// </summary>
        [Theory]
        [InlineData(0, 300)]
        [InlineData(1500, 650)]
        [InlineData(5000, 1000)]
        [InlineData(9000, 533)]
        [InlineData(9900, 100)]
        [InlineData(10001, 0)]
        public void PollingWaitRampsUpHoldsAndStopsAtTheLimit(long waited, long expected)
        {
            Assert.Equal(expected, SignatureCheckResultWaitTimer.CalculateMillisBetweenTries(waited, 10000));
        }

        [Fact]
        public void SpoolerNamesAreSplitIntoServerAndQueue()
        {
            // Extra backslashes between server and queue are dropped, a single leading backslash
            // becomes two, and a plain name has no server.
            var unc = PrinterNameExtractor.Extract(@"\\srv\\\queue");
            Assert.Equal((@"\\srv", "queue"), (unc.Server, unc.Queue));
            Assert.Equal(@"\\srv", PrinterNameExtractor.Extract(@"\srv\queue").Server);
            var local = PrinterNameExtractor.Extract("Buero-Drucker");
            Assert.Equal(((string)null, "Buero-Drucker"), (local.Server, local.Queue));
        }

        [Fact]
        public void CardInfoShowsTheSerialNumberOnlyWhileValid()
        {
            var info = new SmartCardInfo { SerialNumber = "CSM1", ValidSince = DateTime.Now.AddDays(-1), ValidUntil = DateTime.Now.AddDays(1) };
            Assert.Contains("CSM1", info.ToString());
            info.ValidUntil = DateTime.Now.AddMinutes(-1);
            // Once ValidUntil is past, the serial number is hidden, but the start date still shows
            // as dd.MM.yyyy.
            Assert.DoesNotContain("CSM1", info.ToString());
            Assert.Contains(info.ValidSince.ToString("dd.MM.yyyy"), info.ToString());
        }

        [Fact]
        public void CardErrorsAreToldInGerman()
        {
            Assert.Equal("Die eingegebene PIN war falsch.", PKCS11ExceptionAnalyzer.GetErrorFromException(new Pkcs11Exception("C_Login", CKR.CKR_PIN_INCORRECT)));
            // A code without a German text ends with its CKR name.
            Assert.EndsWith("Fehlercode: CKR_TOKEN_NOT_PRESENT", PKCS11ExceptionAnalyzer.GetErrorFromException(new Pkcs11Exception("C_Login", CKR.CKR_TOKEN_NOT_PRESENT)));
        }

        [Fact]
        public void WithoutALinkTheSetupOpensAndOnlyWebLinksAreOpened()
        {
            // The arguments hold only the program name, so no link is read.
            var config = new AppConfigurationBuilder(SystemAccess.EUZProtocolHandler.GetReader()).Build(new[] { "RalnoBex.exe" });
            Assert.Null(config.Parameters);
            var opener = Assert.IsType<HttpLinkOpener>(config.LinkOpener);
            // A file URI is refused by the opener.
            Assert.Throws<ArgumentException>(() => opener.Open(new Uri("file:///etc/passwd")));
        }

        [Fact]
        public void HexIsReadTwoCharactersPerByte()
        {
            // The odd length leaves "c" without a partner, so only "ab" is read, giving the single
            // byte 0xab.
            Assert.Equal(new byte[] { 0xab }, Tools.StringToByteArray("abc"));
            // "Zö" makes a round trip through UTF-8 bytes and hex, including the two-byte ö.
            Assert.Equal("Zö", Tools.HexToUTF8String(Tools.ByteArrayToHexString(System.Text.Encoding.UTF8.GetBytes("Zö"))));
        }
    }
}
