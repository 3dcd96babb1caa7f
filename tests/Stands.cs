/*
 * Runs the Python portal server script as a child process on a free loopback port and wires the
 * program's static Tools services to recording fakes, so tests can fetch start links from it and
 * build the program's connectors from them. The static constructor installs the fakes once. Each
 * Portal instance then starts its own server and collects its standard output in Output, which
 * Logged polls. Test classes in the "portal" collection share one Portal as an xUnit collection
 * fixture. Parallel test runs are disabled for the whole assembly, so tests do not interleave over
 * the shared static Messages and Links.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using RalnoBex.Connector;
using RalnoBex.Services;
using RalnoBex.SystemAccess;
using RestSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalnoBex.Tests
{
    /// <summary>
    /// The portal server stand-in (stubs/Server/server.py) on a free port of this machine, with the
    /// program's services set up as SigPrintApp.Execute does, messages answered by TestMessages.
    /// </summary>
    public sealed class Portal : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly TestMessages Messages = new TestMessages();
        public static readonly TestLinkOpener Links = new TestLinkOpener();
        private readonly Process process;
        public readonly int Port;
        public readonly List<string> Output = new List<string>();

        /// <summary>
        /// This runs before any Portal is created or any of its static members is used, so Tools
        /// already holds the shared Messages and Links fakes when program code asks for them.
        /// </summary>
        static Portal()
        {
            Tools.InitLinkOpener(Links);
            Tools.InitMessageBoxProvider(Messages);
            Tools.InitPdfParser(new PdfiumParser());
            Tools.InitClientVersionService(new ClientNotifyingVersionService(Links, Messages));
            Tools.InitNexusVersionService(new Services.Nexus.NexusNotifyingVersionService(Messages));
        }

        public Portal() : this("--nexus-min-version 5.0") { }

        internal Portal(string arguments)
        {
            // Binding to port 0 lets the operating system pick a free port; the listener is
            // stopped right away so the server script can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var started = new ManualResetEventSlim();
            // The -u switch makes Python write its output unbuffered, so the startup line reaches
            // the handler as soon as the script prints it.
            process = Process.Start(new ProcessStartInfo("python3",
                $"-u \"{Path.Combine(Root, "stubs", "Server", "server.py")}\" --port {Port} {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // The handler runs on a thread-pool thread while Logged reads the list, hence the
            // lock; the server's startup banner line releases the constructor's wait.
            process.OutputDataReceived += (s, e) =>
            {
                lock (Output) { if (e.Data != null) Output.Add(e.Data); }
                if (e.Data != null && e.Data.StartsWith("Portal-Stand-in")) started.Set();
            };
            process.BeginOutputReadLine();
            // If no banner arrives within 20 seconds, the process is killed and its redirected
            // standard error is read to the end to explain the failure in the exception.
            if (!started.Wait(TimeSpan.FromSeconds(20)))
            {
                process.Kill();
                throw new InvalidOperationException("server stand-in did not start: " + process.StandardError.ReadToEnd());
            }
        }

        public string Link(string query)
        {
            using (var web = new WebClient())
            {
                return web.DownloadString($"http://127.0.0.1:{Port}/link?{query}");
            }
        }

        /// <summary>
        /// The link is decoded by the program's own EUZProtocolHandler reader, so tests go through
        /// the real parsing path.
        /// </summary>
        public EuzParameters Parameters(string query) => EUZProtocolHandler.GetReader().ReadLink(Link(query));

        public SignatureConnector Signature(string query) => new SignatureConnector(new RestClient(), Parameters(query));

        public PrintConnector Print(string query) => new PrintConnector(new RestClient(), Parameters(query));

        /// <summary>Reads one of the stand-in's documents (stubs/Server/documents) into the document.</summary>
        public static void ReadDocument(AntragDokument document, string file)
        {
            using (var pdf = File.OpenRead(Path.Combine(Root, "stubs", "Server", "documents", file)))
            {
                document.ReadPDF(pdf);
            }
        }

        /// <summary>The controls of type T inside the control, at any depth.</summary>
        public static IEnumerable<T> Controls<T>(Control control) where T : Control =>
            control.Controls.Cast<Control>().SelectMany(c => c is T found ? new[] { found } : Controls<T>(c));

        /// <summary>Waits up to five seconds for the stand-in to print a line containing text.</summary>
        public bool Logged(string text)
        {
            // This returns as soon as any collected line matches, including lines printed before
            // the call, so earlier output of the same instance also counts.
            for (int i = 0; i < 50; i++)
            {
                lock (Output) { if (Output.Exists(l => l.Contains(text))) return true; }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            // Waiting for exit makes sure the server process is gone and its port is free before
            // the next fixture starts.
            process.Kill();
            process.WaitForExit();
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // This walks up from the test binary folder to the first ancestor that holds a stubs
            // folder; the script and the documents are found relative to it.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }

    /// <summary>
    /// Test classes marked with this name share one Portal, which is created before the first of
    /// them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("portal")]
    public class PortalCollection : ICollectionFixture<Portal> { }

    /// <summary>Records the messages shown and answers each with the next queued answer (OK when none).</summary>
    public class TestMessages : MessageBoxProvider
    {
        public readonly List<string> Shown = new List<string>();
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();

        /// <summary>
        /// All four Show overloads come here and ignore the owner, buttons and icon. A caption
        /// "Error" with text "x" is recorded as "Error: x". Queued answers are handed out in the
        /// order the messages appear, so queuing Yes then No answers two prompts in turn.
        /// </summary>
        private DialogResult Answer(string caption, string text)
        {
            lock (Shown)
            {
                Shown.Add(caption + ": " + text);
                return Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
            }
        }

        public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => Answer(caption, text);
        public DialogResult ShowModal(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => Answer(caption, text);
        public DialogResult ShowModal(IWin32Window owner, string text, string caption, string btnText1, string btnText2) => Answer(caption, text);
        public DialogResult ShowError(IWin32Window owner, string text, string caption, string btnText1, string btnText2) => Answer(caption, text);

        public void Reset()
        {
            lock (Shown) { Shown.Clear(); Answers.Clear(); }
        }
    }

    public class TestLinkOpener : LinkOpener
    {
        public readonly List<Uri> Opened = new List<Uri>();

        /// <summary>
        /// This only records the link; nothing is launched.
        /// </summary>
        public void Open(Uri link) => Opened.Add(link);
    }
}
