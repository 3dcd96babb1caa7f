using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using RalnoBex.Connector;
using RalnoBex.Crypto;
using RalnoBex.Model;
using Xunit;

namespace RalnoBex.Tests
{
    /// <summary>
    /// Signing against the server stand-in with the smart-card stand-in installed by
    /// stubs/SmartCard/install.sh (its card in /opt/nexus-personal).
    /// </summary>
    [Collection("portal")]
    public class SignatureTests
    {
        private const string Card = "/opt/nexus-personal/card";
        private readonly Portal portal;

        public SignatureTests(Portal portal)
        {
            this.portal = portal;
        }

        private static CertificateHolder CardHolder() => new CertificateHolder(new X509Certificate2(Path.Combine(Card, "card.cer")));

        private static Signature SignWithCard(Hash input, CertificateHolder holder, Action onWrongPin = null)
        {
            // The PIN and connecting callbacks do nothing; only the wrong-PIN callback can be
            // observed, and it also does nothing unless a test passes one.
            return new SmartCardSigner(holder, input.Value, null, pin => { }, connecting => { }, onWrongPin ?? (() => { })).SignWithRetries();
        }

        /// <summary>Signs and uploads like FrmSign does and waits for the server's verdict.</summary>
        private static (bool success, string message) SignAndCheck(SignatureConnector connector, SignatureProcess.SignatureProvider provider, CertificateHolder holder)
        {
            var done = new ManualResetEventSlim();
            (bool, string) verdict = (false, null);
            // The handler is attached before SignAndUpload, so a verdict arriving during the
            // upload is not lost.
            connector.SignatureCheckComplete += (success, message) => { verdict = (success, message); done.Set(); };
            Assert.True(new SignatureProcess(provider, holder, connector).SignAndUpload(connector.SignatureDocument));
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no result of the signature check");
            return verdict;
        }

        private SignatureConnector Loaded(string query)
        {
            var connector = portal.Signature(query);
            Exception error = null;
            connector.Error += e => error = e;
            connector.FetchSignaturDocumentInfo();
            Assert.Null(error);
            return connector;
        }

        [Fact]
        public void DocumentIsLoadedForThePreview()
        {
            var connector = Loaded("m=Sig");
            Assert.Equal(2, connector.SignatureDocument.PdfDocument.PageCount);
            Assert.Equal("SHA-256", connector.SignatureDocument.Hash.Algorithm);
        }

        [Fact]
        public void PreviewFitsZoomsWhileScrolledAndLetsGoOfEarlierPages()
        {
            var certificate = new AntragDokument(0, null);
            Portal.ReadDocument(certificate, "ursprungszeugnis.pdf");
            using (var form = new Form { ClientSize = new Size(500, 400) })
            {
                var viewer = new DocumentViewer { Dock = DockStyle.Fill };
                form.Controls.Add(viewer);
                form.Show();
                // An empty AntragDokument is loaded and fitted first, before the real certificate
                // replaces it.
                viewer.LoadDocument(new AntragDokument(0, null));
                viewer.ZoomFit();

                viewer.LoadDocument(certificate);
                // The certificate shows as a single PictureBox, and its parent is the scrolling
                // panel.
                var page = Portal.Controls<PictureBox>(viewer).Single();
                var panel = (ScrollableControl)page.Parent;
                viewer.ZoomIn();
                // Mono sets the scroll range on a resize.
                form.ClientSize = new Size(520, 420);
                // After scrolling down to 300, zooming again keeps a non-zero scroll position. The
                // page's Top stays at the margin height minus the scroll value.
                panel.AutoScrollPosition = new Point(0, 300);
                viewer.ZoomIn();
                Assert.NotEqual(0, panel.VerticalScroll.Value);
                Assert.Equal(panel.AutoScrollMargin.Height - panel.VerticalScroll.Value, page.Top);

                var image = page.Image;
                viewer.LoadDocument(Loaded("m=Sig").SignatureDocument);
                Assert.Equal(2, Portal.Controls<PictureBox>(viewer).Count());
                // The earlier page image has been disposed; a disposed System.Drawing image throws
                // ArgumentException on Width.
                Assert.Throws<ArgumentException>(() => image.Width);
            }
        }

        [Fact]
        public void ClosingAnsweredNoKeepsTheFormWorking()
        {
            var connector = portal.Signature("m=Sig");
            using (var form = new FrmSign(connector))
            {
                form.Show();
                // Waits until the form is enabled, which is after its own load has finished.
                Pump(() => form.Enabled);
                // The close prompt is answered No, so the form stays open.
                Portal.Messages.Answers.Enqueue(DialogResult.No);
                form.Close();
                Pump(() => Portal.Messages.Answers.Count == 0);
                Assert.True(form.Visible);
                // A fetch's first progress step shows the progress window, which disables the form
                // until the fetch completes.
                connector.FetchSignaturDataAsync();
                Assert.False(form.Enabled);
                Pump(() => form.Enabled);
                Assert.True(form.Enabled);
            }
        }

        /// <summary>Runs the form's messages until the condition holds, at most ten seconds.</summary>
        private static void Pump(Func<bool> until)
        {
            // DoEvents handles pending window messages between checks, so the form's events run on
            // this thread while the test waits.
            for (int i = 0; i < 200 && !until(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void SwitchedOffDocumentIsNotLoaded()
        {
            var connector = Loaded("m=Sig&show=0");
            // show=0 loads no file content and gives no PdfDocument.
            Assert.Equal(0, connector.SignatureDocument.FileSize);
            Assert.Null(connector.SignatureDocument.PdfDocument);
        }

        [Fact]
        public void CardSignatureIsCheckedValidAndTheProcessFinished()
        {
            // The p process name comes back in the server's log line once the process is finished.
            var connector = Loaded("m=Sig&p=BEWILLIGEN");
            var (success, message) = SignAndCheck(connector, (input, holder) => SignWithCard(input, holder), CardHolder());
            Assert.True(success, message);
            Assert.True(portal.Logged("Signaturvorgang abgeschlossen (BEWILLIGEN)"));
        }

        [Fact]
        public void WrongPinIsRetriedOnce()
        {
            var connector = Loaded("m=Sig");
            System.IO.File.WriteAllText(Path.Combine(Card, "wrong-pin-once"), "");
            int wrongPins = 0;
            var (success, message) = SignAndCheck(connector, (input, holder) => SignWithCard(input, holder, () => wrongPins++), CardHolder());
            Assert.True(success, message);
            Assert.Equal(1, wrongPins);
        }

        [Fact]
        public void DamagedSignatureComesBackInvalidWithTheServersMessage()
        {
            var connector = Loaded("m=Sig");
            var (success, message) = SignAndCheck(connector, (input, holder) =>
            {
                var signature = SignWithCard(input, holder);
                // Flipping one bit of byte 10 breaks the signature value, and the server reports
                // it invalid.
                signature.Value[10] ^= 0x01;
                return signature;
            }, CardHolder());
            Assert.False(success);
            Assert.Equal("Die Signatur ist ungültig.", message);
        }

        [Fact]
        public void DemoSignatureCountsOnlyForADemoLink()
        {
            // An empty DEMO signature is accepted with d=1 and refused with the German reason
            // otherwise.
            SignatureProcess.SignatureProvider demo = (input, holder) => new Signature { Algorithm = "DEMO", Value = new byte[0] };
            Assert.True(SignAndCheck(Loaded("m=Sig&d=1"), demo, CardHolder()).success);
            Assert.Equal("Eine Demo-Signatur ist nur im Demo-Modus zulässig.", SignAndCheck(Loaded("m=Sig"), demo, CardHolder()).message);
        }

        [Fact]
        public void CardCertificateIsFoundOnTheCardAndAcceptedByTheChecker()
        {
            CertificateHolder found = null;
            // The callback keeps the holder it is given and returns false.
            NexusPKCS11CertificateSource.IterateSmartCardCertificates(CancellationToken.None, holder => { found = holder; return false; });
            Assert.Equal(CardHolder().Certificate.Thumbprint, found.Certificate.Thumbprint);
            Assert.Empty(CertificateChecker.CheckValidity(found));
            // The CA certificate fails on a missing extension and on key usage; sorting makes the
            // comparison independent of the order the checker reports them in.
            Assert.Equal(new[] { CertificateInvalidResult.CertificateInvalidReason.MissingExtension, CertificateInvalidResult.CertificateInvalidReason.KeyUsage },
                CertificateChecker.CheckValidity(new CertificateHolder(new X509Certificate2(Path.Combine(Card, "ca.cer")))).OrderBy(r => r).ToArray());
        }
    }
}
