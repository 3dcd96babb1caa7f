using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using RalnoBex.Connector;
using RalnoBex.Connector.Dtos.Sig.Nexus;
using RalnoBex.NexusCheck;
using RalnoBex.Properties;
using RalnoBex.Services.Nexus;
using Xunit;

namespace RalnoBex.Tests
{
    /// <summary>Errors, version advice and the Nexus update as the server stand-in sends them.</summary>
    [Collection("portal")]
    public class ServerAdviceTests
    {
        private readonly Portal portal;

        public ServerAdviceTests(Portal portal)
        {
            this.portal = portal;
            Portal.Messages.Reset();
            Portal.Links.Opened.Clear();
        }

        /// <summary>
        /// Relies on the Error event being raised before FetchSignaturDocumentInfo returns; the
        /// result is null when the fetch succeeds.
        /// </summary>
        private static Exception FetchError(SignatureConnector connector)
        {
            Exception error = null;
            connector.Error += e => error = e;
            connector.FetchSignaturDocumentInfo();
            return error;
        }

        [Fact]
        public void ServerErrorShowsItsTextAndCorrelationIdAndHelpOpensTheFaq()
        {
            var error = FetchError(portal.Signature("m=Sig&fail=init"));
            Assert.IsType<ServerSentException>(error);
            // The message is built from the title, the server's text, a blank line and then the
            // correlation ID.
            Assert.StartsWith("Der Vorgang konnte nicht initialisiert werden.\nDer Antrag wurde nicht gefunden.\n\nFehlercode zur Weitergabe: ", error.Message);

            // The queued OK answers the error dialog, and after that answer exactly the FAQ link
            // is opened.
            Portal.Messages.Answers.Enqueue(DialogResult.OK);
            Tools.ShowError(error);
            Assert.Contains("Fehler: Es ist ein Fehler aufgetreten: Der Vorgang konnte nicht initialisiert werden.", Portal.Messages.Shown.Single());
            Assert.Equal(new Uri(UrlResource.Faq), Portal.Links.Opened.Single());
        }

        [Fact]
        public void UnreachableServerIsAProxyOrFirewallProblem()
        {
            // Nothing answers on port 9 here, and the connection failure is reported as a
            // configuration problem.
            var error = FetchError(portal.Signature("m=Sig&u=http%3A%2F%2F127.0.0.1%3A9%2Finit"));
            Assert.IsAssignableFrom<ConnectionConfigurationException>(error);
            Tools.ShowError(error);
            Assert.StartsWith(TextResource.ConnectionConfigurationExceptionTitle + ": ", Portal.Messages.Shown.Single());
        }

        [Fact]
        public void ClientErrorIsReportedToTheServer()
        {
            var connector = portal.Signature("m=Sig");
            Assert.Null(FetchError(connector));
            // The fatal flag and the exception message both reach the server log.
            connector.ReportClientError(new InvalidOperationException("Testfehler beim Client"), true);
            Assert.True(portal.Logged("Client-Fehler (fatal=True): Testfehler beim Client"));
        }

        [Fact]
        public void IncompatibleClientIsToldTheRequiredVersionAndMayDownloadIt()
        {
            // A separate Portal started with other arguments; using disposes of it after the test.
            using (var old = new Portal("--client-required 2.0.0"))
            {
                var error = Assert.IsType<IncompatibleClientException>(FetchError(old.Signature("m=Sig")));
                Assert.Equal("2.0.0", error.RequiredVersion);
                // Answering Yes opens the error's InstallLink.
                Portal.Messages.Answers.Enqueue(DialogResult.Yes);
                Tools.ShowError(error);
                Assert.StartsWith("Version der Anwendung nicht kompatibel", Portal.Messages.Shown.Single());
                Assert.Equal(error.InstallLink, Portal.Links.Opened.Single());
            }
        }

        [Fact]
        public void AvailableUpdateIsOfferedWithItsChangeHistory()
        {
            using (var newer = new Portal("--client-latest 1.1.0 --client-notes Druckfehler"))
            {
                // The answer is queued before the fetch, because the update offer is shown during
                // it.
                Portal.Messages.Answers.Enqueue(DialogResult.Yes);
                Assert.Null(FetchError(newer.Signature("m=Sig")));
                Assert.StartsWith("Update verfügbar", Portal.Messages.Shown[0]);
                // The second message lists the change history, with each version followed by its
                // indented notes.
                Assert.Contains("1.1.0:\r\n    Druckfehler", Portal.Messages.Shown[1]);
                // The Yes answer leads to exactly one opened link.
                Assert.Single(Portal.Links.Opened);
            }
        }

        [Fact]
        public void DowngradeIsRecommendedOnlyToALowerVersion()
        {
            using (var lower = new Portal("--client-downgrade 0.9.0"))
            using (var higher = new Portal("--client-downgrade 1.5.0"))
            {
                // A downgrade target of 1.5.0 shows nothing; only the 0.9.0 target brings the
                // recommendation.
                Assert.Null(FetchError(higher.Signature("m=Sig")));
                Assert.Empty(Portal.Messages.Shown);
                Assert.Null(FetchError(lower.Signature("m=Sig")));
                Assert.StartsWith("Downgrade empfohlen", Portal.Messages.Shown.Single());
            }
        }

        /// <summary>
        /// Overrides the exit and the stored message date, so tests count exits and keep the date
        /// in a field, as a tick count.
        /// </summary>
        private class NexusService : NexusNotifyingVersionService
        {
            public int Exits;
            public string MessageDate;

            public NexusService() : base(Portal.Messages) { }

            protected override void Exit() => Exits++;
            protected override string GetNexusMessageDate() => MessageDate;
            protected override void SetNexusMessageDate(DateTime date) => MessageDate = date.Ticks.ToString();
        }

        [Fact]
        public void OutdatedNexusGetsARequiredUpdateAndDecliningItEndsTheProgram()
        {
            // Any existing file can serve as the setup, because only its hash is compared.
            string setup = Path.Combine(Portal.Root, "stubs", "Server", "documents", "rechnung.pdf");
            using (var nexus = new Portal($"--nexus-min-version 6.0 --nexus-setup \"{setup}\""))
            {
                var connector = nexus.Signature("m=Sig");
                Assert.Null(FetchError(connector));
                // Installed 5.1.0 is below the minimum of 6.0, so an update is required.
                var state = new NexusCheckSystemState { InstalledVersion = "5.1.0" };
                NexusUpdateDto update = connector.NexusCheck(state);

                Assert.True(update.UpdateRequired);
                using (var sha = SHA256.Create())
                {
                    // The setup hash is the base64 SHA-256 of the file's bytes.
                    Assert.Equal(Convert.ToBase64String(sha.ComputeHash(System.IO.File.ReadAllBytes(setup))), update.NexusDownloadInfo.Setup.Hash);
                }
                // Declining the required update makes the service return true and call Exit once.
                Portal.Messages.Answers.Enqueue(DialogResult.Cancel);
                var service = new NexusService();
                Assert.True(service.EvaluateInstallationRecommendations(update, state));
                Assert.Equal(1, service.Exits);

                // A required update with nothing to download ends the program after its message too.
                update.NexusDownloadInfo = null;
                Assert.True(service.EvaluateInstallationRecommendations(update, state));
                Assert.Equal(2, service.Exits);
            }
        }

        [Fact]
        public void OptionalNexusMessageIsShownOnceADay()
        {
            // An update that is not required, has a message and has no download info still ends
            // the program when Cancel is answered.
            var update = new NexusUpdateDto { UpdateMessage = new MessageDto { Message = "Neue Version", OkButton = "OK" } };
            var service = new NexusService();
            Portal.Messages.Answers.Enqueue(DialogResult.Cancel);
            Assert.True(service.EvaluateInstallationRecommendations(update, null));
            Assert.Equal(1, service.Exits);

            // With download info present, Cancel neither exits nor returns true. The second call
            // shows nothing, because the date stored by the first call limits the message to once
            // a day, so only two messages are recorded in total.
            update.NexusDownloadInfo = new NexusDownloadInfoDto();
            Portal.Messages.Answers.Enqueue(DialogResult.Cancel);
            Assert.False(service.EvaluateInstallationRecommendations(update, null));
            Assert.False(service.EvaluateInstallationRecommendations(update, null));
            Assert.Equal(2, Portal.Messages.Shown.Count);
            // A null update gives false.
            Assert.False(service.EvaluateInstallationRecommendations(null, null));
        }

        [Fact]
        public void InstalledNexusIsFoundThroughTheRegistry()
        {
            var finder = new NexusInstallationFinder();
            // The version and the PKCS#11 path come from the registry values that the portal setup
            // provides.
            Assert.Equal(new Version(5, 1, 0), finder.GetInstalledVersion());
            Assert.Equal("/opt/nexus-personal/bin64/personal64.dll", finder.GetPkcs11DllPath());

            // A CurrentVersion whose key is missing counts as not found, and the default folder
            // (absent here) is tried.
            const string personal = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Personal";
            // CurrentVersion now names a key that does not exist; finally restores 5.1.0 so that
            // later tests see the installed Nexus again.
            Registry.SetValue(personal, "CurrentVersion", "9.9");
            try
            {
                Assert.Null(finder.GetPkcs11DllPath());
            }
            finally
            {
                Registry.SetValue(personal, "CurrentVersion", "5.1.0");
            }
        }
    }
}
