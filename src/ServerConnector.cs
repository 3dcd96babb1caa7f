/*
 * Runs synchronous REST calls to the server for one client session and turns failures into typed
 * exceptions. Every request goes through MakeCall. It refuses work after Shutdown, adds the
 * version header, the XSRF header and the session cookies through ExtendRequest, and executes the
 * request. It then checks for connection failures, an incompatible-client answer and any other
 * non-OK status, in that order. Subclasses start with SendInitializationRequest, which sets the
 * base URL, then use MakeCall, SendData, LoadPdf and TryCommunicate; progress, completion and
 * errors reach listeners through the events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Threading;
using RalnoBex.Connector;
using RalnoBex.Connector.Dtos;
using log4net;
using Newtonsoft.Json;
using RestSharp;

namespace RalnoBex
{
    /// <summary>
    /// HandleClientOutOfDateResponse matches the X-Error-Type header against
    /// ERROR_VALUE_INCOMPATIBLE_VERSION.
    /// </summary>
    public static class Headers
    {
        public static readonly string ERROR_NAME = "X-Error-Type";
        public static readonly string ERROR_VALUE_INCOMPATIBLE_VERSION = "IncompatibleClientVersion";
        public static readonly string ERROR_VALUE_INCOMPATIBLE_NEXUS_VERSION = "IncompatibleNexusVersion";
    }

    public static class ConnectionMessages
    {
        /// <summary>
        /// LogConnectionError searches its whole log message, which includes the error text, the
        /// content and the status description, for this text to recognise a proxy that demands
        /// authentication.
        /// </summary>
        public static readonly string PROXY_AUTH_MESSAGE = "(407) Proxyauthentifizierung erforderlich";
    }

    public class ServerConnector
    {
        private readonly IRestClient client;

        private readonly Services.ClientVersionService versionService;

        protected NameValueCollection startupParameters;

        public NameValueCollection StartupParameters
        {
            get { return startupParameters; }
            set { startupParameters = value; }
        }


        /// <summary>
        /// When raised by download_Progress, currentStep and maxStep are in kilobytes.
        /// </summary>
        public delegate void ProgressDelegate(string message, int currentStep, int maxStep);

        public delegate void ProgressCompleteDelegate();

        public delegate void ReceiveCompleteDelegate();

        public delegate void ErrorDelegate(Exception error);

        public event ProgressDelegate Progress;

        public event ProgressCompleteDelegate ProgressComplete;

        public event ReceiveCompleteDelegate FetchComplete;

        public event ErrorDelegate Error;


        /// <summary>
        /// Set only by Shutdown and never reset in this class; after that, every MakeCall throws
        /// ShuttingDownException.
        /// </summary>
        protected bool ShuttingDown { get; private set; }

        public bool IsDemoMode { get; }



        protected string Process { get; }
        /// <summary>
        /// The constructor assigns this value to ServicePointManager.SecurityProtocol, which
        /// applies to the whole process, not only to this connector.
        /// </summary>
        private const SslProtocols _Tls12 = (SslProtocols) 0x00000c00;
        private const SecurityProtocolType Tls12 = ((SecurityProtocolType) _Tls12);

        /**
         * Startup, prepares the connection to the server
         */
        public ServerConnector(IRestClient client, EuzParameters parameters)
        {
            IsDemoMode = parameters.IsDemoMode;
            Process = parameters.Process;
            startupParameters = parameters.AllParameters;

            InitializationAddress = parameters.InitializationAddress;
            // The token must contain a colon: the part before the first colon becomes the
            // JSESSIONID cookie and the rest becomes the XSRF token, so "abc:x:y" gives "abc" and
            // "x:y"; without a colon IndexOf returns -1 and Substring throws.
            var token = parameters.Token;
            var colon = token.IndexOf(':');
            this.jsessionId = token.Substring(0, colon);
            this.xsrfToken = token.Substring(colon + 1);
            this.client = client;
            versionService = Tools.ClientVersionService;

            ServicePointManager.SecurityProtocol = Tls12;
        }

        private readonly Uri InitializationAddress;
        private Uri ReportErrorAddress;
        private string jsessionId;
        private string xsrfToken;

        /// <summary>
        /// POSTs to the full initialization address and deserializes the reply into T.
        /// initEndpoints runs before the update check so the subclass can register endpoints from
        /// the result. A failure while evaluating the update recommendation is only logged, while a
        /// failure of the call itself propagates from MakeCall.
        /// </summary>
        protected T SendInitializationRequest<T>(Action<T> initEndpoints) where T : ClientInitializationDto, new()
        {
            //Set BaseUri first, otherwise all AddEndpoint calls internally called are not able to produce URIs
            client.BaseUrl = new UriBuilder(InitializationAddress.Scheme, InitializationAddress.Host, InitializationAddress.Port).Uri;
            var req = new RestRequest(InitializationAddress, Method.POST);
            var result = MakeCall<T>(req);
            initEndpoints(result);
            if (result.Update != null && versionService != null)
            {
                try
                {
                    versionService.EvaluateInstallationRecommendations(result.Update, null);
                }
                catch (Exception fail)
                {
                    log.Error("Fehler bei der Verarbeitung der Update-Informationen; fahre dennoch fort", fail);
                }
            }
            return result;
        }


        /// <summary>
        /// ReportClientError sends nothing until an address has been set here.
        /// </summary>
        protected void SetReportErrorAddress(Uri reportErrorAddress)
        {
            this.ReportErrorAddress = reportErrorAddress;
        }

        protected void NotifyFetchComplete()
        {
            log.Info("Alle Daten geladen, bereit");

            FetchComplete?.Invoke();
        }

        protected void NotifyProgress(string message, int currentStep, int maxStep)
        {
            Progress?.Invoke(message, currentStep, maxStep);
        }

        protected void NotifyProgressComplete()
        {
            ProgressComplete?.Invoke();
        }

        /// <summary>
        /// Logs before raising Error, so the exception is recorded even when no handler is
        /// attached.
        /// </summary>
        protected void NotifyError(Exception ex)
        {
            log.Error(ex);
            Error?.Invoke(ex);
        }

        /**
         * sends data to server, which will process it
         */

        protected void SendData(IRestRequest req)
        {
            // The response is discarded; errors still arrive as exceptions thrown by MakeCall.
            MakeCall(req);
        }

        /*
         * modify request factory before making REST request
         */
        protected virtual void ExtendRequest(IRestRequest req)
        {
            //Add version Info as Header
            req.AddHeader("X-Client-Version", versionService.GetVersionString());
            //Add XSRF Token as Header
            req.AddHeader("X-XSRF-TOKEN", xsrfToken);
            //Transmit SESSION and XSRF-Token via Cookie
            //This should already be handled by RestSharp via the CookieContainer, but is not
            //so we add both cookies individually
            req.AddCookie("JSESSIONID", jsessionId);
            req.AddCookie("XSRF-TOKEN", xsrfToken);
        }

        /*
         * synchronous, processes the request
         *
         * handles:
         *  - connectivity problems
         *  - errors by the server
         */

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected IRestResponse MakeCall(IRestRequest req)
        {
            return MakeCall(req, null);
        }

        /// <summary>
        /// The shutdown check comes before any header is added, and the handlers run in order:
        /// connection errors, then the incompatible-client check, then the generic status check. So
        /// a 400 flagged as an incompatible version becomes IncompatibleClientException rather than
        /// IOException.
        /// </summary>
        private IRestResponse MakeCall(IRestRequest req, MemoryStream downloadTargetStream = null)
        {
            if (ShuttingDown)
            {
                log.Error("Die Anwendung wird beendet, es können keine weitere Anfragen mehr an den Server geschickt werden.");
                throw new ShuttingDownException();
            }

            ExtendRequest(req);

            // instead of streaming the performing a synchronous request, simply write any received data to the stream
            if (downloadTargetStream != null)
            {
                // With a ResponseWriter set, the body is copied into the stream instead of
                // Content; when the target is a ProgressStream, each write raises progress.
                req.ResponseWriter = stream =>
                {
                    stream.CopyTo(downloadTargetStream);
                };
            }

            // Interlocked gives each call a distinct number even across threads, so request and
            // response log lines can be paired.
            var current = Interlocked.Increment(ref requestNr);
            
            log.InfoFormat("Request #{0}: Sende Anfrage an Server {1}: {2}", current, client.BaseUrl.AbsoluteUri, req.Resource);
            var result = client.Execute(req);
            log.InfoFormat("Request #{0}: Antwort erhalten von {1} - ResponseStatus={2}, StatusCode={3}", current, req.Resource, result.ResponseStatus, result.StatusCode);

            // if we tried to download and receive an erroneous response, then just store the response content as "RawBytes"
            if (downloadTargetStream != null && result.StatusCode != HttpStatusCode.OK)
            {
                // With Content cleared, HandleOtherErrors falls back to ErrorMessage, while the
                // body bytes stay available in RawBytes.
                result.Content = null;
                result.RawBytes = downloadTargetStream.ToArray();
            }

            // Each handler returns normally when it has nothing to report and throws otherwise, so
            // reaching the return means the status was OK.
            HandleConnectionErrors(result, client.BaseUrl.AbsoluteUri);
            HandleClientOutOfDateResponse(result);
            HandleOtherErrors(result);

            return result;
        }

        private int requestNr;

        /// <summary>
        /// MakeCall has already thrown on any non-OK status, so only a successful body is
        /// deserialized.
        /// </summary>
        protected T MakeCall<T>(IRestRequest req)
        {
            return JsonConvert.DeserializeObject<T>(MakeCall(req).Content);
        }

        /// <summary>
        /// Acts only on a 400 carrying X-Error-Type: IncompatibleClientVersion. An empty body
        /// throws with just the local version, and a body that parses throws with the found and
        /// required versions and the install link. A body that doesn't parse, or parses to null,
        /// returns, so HandleOtherErrors then throws on it as a generic error.
        /// </summary>
        private void HandleClientOutOfDateResponse(IRestResponse result)
        {
            if (result.StatusCode != HttpStatusCode.BadRequest)
            {
                return;
            }
            if (!result.Headers.Any(h => h.Name == Headers.ERROR_NAME && Headers.ERROR_VALUE_INCOMPATIBLE_VERSION.Equals(h.Value)))
            {
                return;
            }
            log.Warn("Der Server meldet, dass er mit dieser Version des Clients nicht kompatibel ist.");
            if (string.IsNullOrEmpty(result.Content))
            {
                throw new IncompatibleClientException
                {
                    FoundVersion = versionService.GetVersionString()
                };
            }
            IncompatibleClientVersionDto data = null;
            try
            {
                data = JsonConvert.DeserializeObject<IncompatibleClientVersionDto>(result.Content);
            }
            catch
            {
                // content is no data object, maybe an user-readable message. Handle this case below.
            }
            if (data != null)
            {
                throw new IncompatibleClientException
                {
                    FoundVersion = data.FoundVersion,
                    RequiredVersion = data.RequiredVersion,
                    InstallLink = data.InstallLink
                };
            }
        }

        /// <summary>
        /// A ResponseStatus other than Completed means no HTTP answer arrived; LogConnectionError
        /// may already throw FirewallException or ProxyException, and otherwise
        /// ProxyOrFirewallException follows. Among answered requests, 408, 502, 503 and 504 become
        /// ConnectionFailedException, which ReportClientError doesn't send.
        /// </summary>
        private void HandleConnectionErrors(IRestResponse result, string url)
        {
            if (result.ResponseStatus != ResponseStatus.Completed)
            {
                LogConnectionError(result, url);
                throw new ProxyOrFirewallException(url);
            }
            var status = result.StatusCode;
            if (status == HttpStatusCode.RequestTimeout
                || status == HttpStatusCode.BadGateway
                || status == HttpStatusCode.ServiceUnavailable
                || status == HttpStatusCode.GatewayTimeout)
            {
                LogConnectionError(result, url);
                throw new ConnectionFailedException("Es gab ein Problem mit der Verbindung zum Server. Bitte versuchen Sie es erneut.");
            }
        }

        /// <summary>
        /// Besides logging, this picks the exception. A ConnectionFailedException or
        /// SocketException as ErrorException gives FirewallException, and with no ErrorException a
        /// message containing the 407 text gives ProxyException; otherwise it returns and the
        /// caller throws its own exception.
        /// </summary>
        private string LogConnectionError(IRestResponse result, string url)
        {
            var errorMessage = result.ErrorMessage;
            var logMsg = $" Fehler beim Verbindungsaufbau Status={result.StatusCode} '{result.ErrorMessage}', Content='{result.Content}', Description='{result.StatusDescription}'";

            if (result.ErrorException != null)
            {
                log.Error(logMsg, result.ErrorException);
                if (result.ErrorException is ConnectionFailedException || result.ErrorException is SocketException)
                {
                    throw new FirewallException(url);
                }
            }
            else
            {
                log.Error(logMsg);
                if (logMsg.Contains(ConnectionMessages.PROXY_AUTH_MESSAGE))
                {
                    throw new ProxyException(url);
                }
            }
            return errorMessage;
        }

        /// <summary>
        /// Every non-OK status ends in an exception. Example: a parsed body with Message "A",
        /// Errors ["A","B"] and CorrelationId "7" yields "A\nB\n\nFehlercode zur Weitergabe: 7" as
        /// ServerSentException; a plain-text body, or one that fails to parse, becomes IOException
        /// with the raw text.
        /// </summary>
        private void HandleOtherErrors(IRestResponse result)
        {
            if (result.StatusCode == HttpStatusCode.OK)
            {
                return;
            }

            // if the result starts with a leading '{' try to read the error message from the JSON document
            var errorMessage = !string.IsNullOrEmpty(result.Content) ? result.Content : result.ErrorMessage;
            log.ErrorFormat("Fehler vom Server (Status={0}): {1}", result.StatusCode, errorMessage);
            ServerErrorDto data = null;
            try
            {
                if (errorMessage != null && errorMessage.StartsWith("{"))
                {
                    data = JsonConvert.DeserializeObject<ServerErrorDto>(errorMessage);
                }
            }
            catch
            {
                // content is no data object, maybe an user-readable message. Handle this case below.
            }
            if (data != null)
            {
                var errorType = data.Message;
                // Entries equal to Message are dropped so it doesn't appear twice.
                var additionalErrors = data.Errors.Where(e => e != errorType).ToList();
                errorMessage = errorType;
                if (additionalErrors.Count > 0)
                {
                    errorMessage += '\n' + string.Join<string>("\n", additionalErrors);
                }
                if (!string.IsNullOrEmpty(data.CorrelationId))
                {
                    errorMessage += "\n\nFehlercode zur Weitergabe: " + data.CorrelationId;
                }
                throw new ServerSentException(errorMessage);
            }
            throw new IOException(errorMessage);
        }

        /// <summary>
        /// Converts byte counts to whole kilobytes by integer division, so 5000 of 10240 bytes
        /// reports 4 of 10kB; it runs after every write, so handlers may fire many times per
        /// download.
        /// </summary>
        private void download_Progress(object sender, EventArgs e)
        {
            if (Progress != null)
            {
                var p = sender as ProgressStream;
                int current = (int)(p.CurrentSize / 1024);
                int fileSize = (int)(p.FileSize / 1024);
                Progress($"Download erfolgt... ({current} von {fileSize}kB)", current, fileSize);
            }
        }

        /*
         * downloads PDF file from server and reads it into the given document
         */

        protected void LoadPdf(AntragDokument doc)
        {
            // A zero announced size makes LoadFile return null without a request, and the document
            // then stays without a PdfDocument. A failed download throws from MakeCall, and bytes
            // that don't parse are wrapped in InvalidDataException with the parser error as the
            // inner exception.
            var stream = LoadFile(doc.DownloadLocation, doc.FileSize);
            if (stream != null)
            {
                try
                {
                    doc.ReadPDF(stream);
                }
                catch (Exception e)
                {
                    log.Error($"Fehler beim Öffnen der PDF für Dokument {doc.DownloadLocation}");
                    throw new InvalidDataException("Eine der heruntergeladenen PDF-Dateien konnte nicht geöffnet werden.", e);
                }
            }
        }

        /// <summary>
        /// In-memory buffer that counts the bytes written and raises Progress after each write;
        /// FileSize is only the announced total handed on to the handler, not a limit.
        /// </summary>
        protected class ProgressStream : MemoryStream
        {
            public ProgressStream(long fileSize)
            {
                FileSize = fileSize;
            }

            public long CurrentSize { get; private set; }

            public override void Write(byte[] array, int offset, int count)
            {
                base.Write(array, offset, count);
                // The count goes up only after the base write succeeds, so a write that throws
                // isn't counted.
                this.CurrentSize += count;
                Progress?.Invoke(this, EventArgs.Empty);
            }

            public long FileSize { get; set; }
            public event EventHandler Progress;
        }

        /// <summary>
        /// The whole file is buffered in memory. The returned stream is a new MemoryStream over a
        /// copy of the bytes, positioned at the start, so it stays usable after ProgressStream is
        /// disposed. A size that differs from fileSize is only logged.
        /// </summary>
        public Stream LoadFile(Uri link, long fileSize)
        {
            if (fileSize == 0)
            {
                log.InfoFormat($"Überspringe das Laden der Datei, da die vorausgesagte Größe 0 Bytes beträgt.");
                return null;
            }
            log.InfoFormat($"Lade Datei von {link}");
            var req = new RestRequest(link, Method.GET);
            
            using (var progressStream = new ProgressStream(fileSize))
            {
                progressStream.Progress += download_Progress;
                MakeCall(req, progressStream);
                var array = progressStream.ToArray();
                if (array.Length != fileSize)
                {
                    log.Warn(
                        $"Die empfangene Dateigröße ({array.Length} Bytes) stimmt nicht mit der angekündigten Größe ({fileSize} Bytes) überein!");
                }
                return new MemoryStream(array);
            }
        }

        /// <summary>
        /// Wraps the action as a function returning null, so both overloads share one retry loop.
        /// </summary>
        protected void TryCommunicate(Action action, int maxTries, string description)
        {
            TryCommunicate(() =>
            {
                action();
                return null as object;
            }, maxTries, description);
        }

        /// <summary>
        /// Calls action up to maxTries times and sleeps 1s before each retry, so maxTries 3 means
        /// at most 3 calls and 2s of waiting. ShuttingDownException is rethrown at once without a
        /// retry; any other exception is logged and retried until the last attempt, whose exception
        /// is rethrown.
        /// </summary>
        protected T TryCommunicate<T>(Func<T> action, int maxTries, string description)
        {
            if (maxTries < 1)
            {
                throw new ArgumentOutOfRangeException("maxTries", maxTries, "sollte mindestens 1 sein");
            }
            for (var retry = 1; retry <= maxTries; retry++)
            {
                if (retry > 1)
                {
                    log.Info( $"Versuche es in 1s erneut (Versuch #{retry})");
                    System.Threading.Thread.Sleep(1000);
                }

                try
                {
                    log.Info($"Kommunikationsversuch: {description}");
                    return action();
                }
                catch (ShuttingDownException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    if (retry < maxTries)
                    {
                        log.Error("Versuch fehlgeschlagen", ex);
                    }
                    else
                    {
                        // The final failure is logged without the exception because that exception
                        // is rethrown to the caller.
                        log.Error("Versuch fehlgeschlagen");
                        throw;
                    }
                }
            }
            return default(T); // just to make the compiler happy
        }


        /// <summary>
        /// Only the message is reported, not the stack trace or the exception type.
        /// </summary>
        internal void ReportClientError(Exception exception, bool fatal)
        {
            if (exception is ConnectionFailedException || exception is ServerSentException)
            {
                // no need to transmit some expected exceptions
                return;
            }
            this.ReportClientError(exception.Message, fatal);
        }

        /// <summary>
        /// Best effort: without a ReportErrorAddress nothing is sent, and any failure, including
        /// ShuttingDownException after Shutdown, is swallowed so that reporting one error can't
        /// raise another.
        /// </summary>
        internal void ReportClientError(string errorMessage, bool fatal)
        {
            if (ReportErrorAddress == null)
            {
                return;
            }
            try
            {
                ClientErrorDto data = new ClientErrorDto();
                data.Fatal = fatal;
                data.Message = errorMessage;
                // for end user reference transfer all assemblies in separate lines
                data.Assemblies = string.Join("\n", AppDomain.CurrentDomain.GetAssemblies().Select(value => value.FullName));
                var req = new RestRequest(ReportErrorAddress, Method.POST);
                req.AddParameter("application/json",
                    JsonConvert.SerializeObject(data), ParameterType.RequestBody);
                SendData(req);
            }
            catch (Exception)
            {
                // do not fail in this method
            }
        }

        /**
         * cleans up the server connection
         */

        internal void Shutdown()
        {
            log.Info("Beende " + this.GetType().Name);
            // Calls already inside client.Execute aren't cancelled; only calls entering MakeCall
            // afterwards are refused.
            ShuttingDown = true;
        }
    }

    /// <summary>
    /// Thrown by MakeCall after Shutdown; TryCommunicate never retries it.
    /// </summary>
    class ShuttingDownException : Exception
    {
        public ShuttingDownException()
        { }
    }
    /// <summary>
    /// Carries the message built from the server's error body; ReportClientError skips it.
    /// </summary>
    class ServerSentException : Exception
    {
        public ServerSentException(string msg) : base(msg)
        { }
    }

    /// <summary>
    /// Used for transient HTTP failures; LogConnectionError also checks for it as a transport
    /// ErrorException.
    /// </summary>
    class ConnectionFailedException : Exception
    {
        public ConnectionFailedException(string msg) : base(msg)
        { }

    }
}
