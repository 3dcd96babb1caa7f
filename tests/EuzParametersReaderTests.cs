/*
 * Checks how the reader from EUZProtocolHandler turns a link into its parameters, and which links
 * it refuses. Each case builds its link from the one Query string through the TestLinks helpers,
 * changing a single field. Refusal returns the message of the ArgumentException the reader throws,
 * so a test can match the German reason.
 */
using System;
using RalnoBex.SystemAccess;
using Xunit;

namespace RalnoBex.Tests
{
    public class EuzParametersReaderTests
    {
        private const string Query = "u=http%3A%2F%2F127.0.0.1%3A8089%2Fclient%2Finit&m=Sig&d=1&t=SESSION1%3AXSRF1&p=EINREICHEN";

        private static string Refusal(string link)
        {
            return Assert.Throws<ArgumentException>(() => EUZProtocolHandler.GetReader().ReadLink(link)).Message;
        }

        [Fact]
        public void SignedLinkIsReadIntoItsParameters()
        {
            var parameters = EUZProtocolHandler.GetReader().ReadLink(TestLinks.Link(Query + "&x=" + DateTime.Now.AddHours(1).ToString("s")) + "/");

            Assert.Equal(new Uri("http://127.0.0.1:8089/client/init"), parameters.InitializationAddress);
            Assert.Equal(ClientMode.Signature, parameters.Mode);
            Assert.True(parameters.IsDemoMode);
            Assert.Equal("SESSION1:XSRF1", parameters.Token);
            Assert.Equal("EINREICHEN", parameters.Process);
            Assert.True(parameters.IsLocalhost);
        }

        [Fact]
        public void UnknownModeLeavesModeUnset()
        {
            Assert.Null(EUZProtocolHandler.GetReader().ReadLink(TestLinks.Link(Query.Replace("m=Sig", "m=Neu"))).Mode);
        }

        [Fact]
        public void ChangedByteIsRefused()
        {
            byte[] bytes = TestLinks.SignedBytes(Query);
            // Flips the lowest bit of the third-last byte, so the bytes no longer match their
            // signature.
            bytes[bytes.Length - 3] ^= 0x01;
            Assert.Equal("Die Signatur ist nicht gültig", Refusal(TestLinks.Encode(bytes)));
        }

        [Fact]
        public void BadLinksAreRefusedWithTheirReason()
        {
            Assert.Contains("'euz://'", Refusal("http://" + TestLinks.Link(Query).Substring(6)));
            Assert.Contains("weniger als 256 Bytes", Refusal("euz://broken"));
            Assert.Equal("Der Link ist bereits abgelaufen.", Refusal(TestLinks.Link(Query + "&x=" + DateTime.Now.AddMinutes(-1).ToString("s"))));
            Assert.Contains("kein Token", Refusal(TestLinks.Link(Query.Replace("&t=SESSION1%3AXSRF1", ""))));
            Assert.Contains("nur via HTTPS", Refusal(TestLinks.Link(Query.Replace("127.0.0.1", "portal.example.org"))));
            Assert.Contains("kein Server", Refusal(TestLinks.Link(Query.Replace("u=", "v="))));
        }
    }
}
