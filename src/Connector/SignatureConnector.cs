/*
 * Runs the signature client's exchange with the server. A background thread sends the
 * initialization request, stores the returned endpoint links, builds SignatureDocument, and then
 * loads its preview PDF unless closing was already announced. After signing, UploadSignature posts
 * the signature for checking and polls the result link until the status is VALID, INVALID or ERROR
 * or the allowed time runs out. It finishes the process only on VALID and reports the outcome
 * through SignatureCheckComplete. The endpoints field is shared by every later server call, and
 * the Nexus methods send local installation and smart card state and download the EULA and setup
 * files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using RalnoBex;
using RalnoBex.Connector.Dtos;
using RalnoBex.Connector.Dtos.Sig;
using RalnoBex.Connector.Dtos.Sig.Nexus;
using RalnoBex.Crypto;
using RalnoBex.NexusCheck;
using log4net;
using Newtonsoft.Json;
using RestSharp;

namespace RalnoBex.Connector
{
    public class SignatureConnector : ServerConnector
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SignatureConnector));

        /// <summary>
        /// Raised with true and a null message when the check is VALID, otherwise with false and a
        /// message from the server, the timeout text or the exception; not raised when polling ends
        /// because the client is shutting down.
        /// </summary>
        public delegate void SignatureCheckCompleteDelegate(bool success, string errorMessage);
        public event SignatureCheckCompleteDelegate? SignatureCheckComplete;
        /// <summary>
        /// Set on the caller's thread by ReportActionAsync for CLOSING before the report thread
        /// starts, so a running FetchSignaturDocumentInfo stops after initialization instead of
        /// loading the PDF.
        /// </summary>
        private bool ShutdownAhead;

        /// <summary>
        /// Null until InitializeSigClient succeeds; built from the response's hash, shown size and
        /// document link.
        /// </summary>
        public AntragSignaturDokument? SignatureDocument { get; private set; }

        /// <summary>
        /// Assigned from the initialization response. ReportAction and ReportTelemetrics skip while
        /// it is null, but RequestSignatureCheck and NexusCheck read it directly and so need
        /// initialization to have finished first.
        /// </summary>
        private SigClientEndpoints endpoints;

        public SignatureConnector(IRestClient client, EuzParameters parameters) : base(client, parameters) { }

        /// <summary>
        /// Each of these checks compares Process against one fixed code; calling Equals on the
        /// literal means a null Process just yields false.
        /// </summary>
        public bool IsBewilligen()
        {
            return "BEWILLIGEN".Equals(Process);
        }

        public bool IsEinreichen()
        {
            return "EINREICHEN".Equals(Process);
        }

        public bool IsAblehnen()
        {
            return "ABLEHNEN".Equals(Process);
        }

        public bool IsAnullieren()
        {
            return "ANULLIEREN".Equals(Process);
        }

        public bool IsAendernSB()
        {
            return "AENDERN_SB".Equals(Process);
        }

        /// <summary>
        /// Announces progress 0 of 10 on the caller's thread, then fetches on a background thread,
        /// which does not hold the process open at exit; results arrive through the inherited
        /// notifications.
        /// </summary>
        public void FetchSignaturDataAsync()
        {
            NotifyProgress("Rufe Dokumenteninformationen ab...", 0, 10);

            var thread = new Thread(FetchSignaturDocumentInfo) { IsBackground = true };
            thread.Start();
        }

        public void FetchSignaturDocumentInfo()
        {
            // Any failure in initialization or PDF loading is reported to the server as a fatal
            // client error and then to the UI through NotifyError.
            try
            {
                InitializeSigClient();
                // Closing may have been announced while initialization ran; returning here skips
                // the PDF download and the completion notice.
                if (ShutdownAhead)
                {
                    return;
                }
                FetchSignaturePreviewPdf();
                NotifyFetchComplete();
            }
            catch (Exception ex)
            {
                ReportClientError(ex, true);
                NotifyError(ex);
            }
        }

        private void InitializeSigClient()
        {
            log.Info("Initialisiere Signatur-Client");
            // The callback stores the endpoint links and sets the error report address from the
            // response, so later error reports and the document link below use them.
            var result = SendInitializationRequest(
                (SigClientInitializationDto dto) =>
                {
                    endpoints = dto.Endpoints;
                    SetReportErrorAddress(endpoints.PostReportError);
                });

            var document = result.ToSign;

            // Only a document the server wants shown keeps its size, e.g. ShowDocument false with
            // DocumentSize 52000 gives size 0.
            int documentSize = document.ShowDocument ? document.DocumentSize : 0;
            
            SignatureDocument = new AntragSignaturDokument(documentSize, document.InputHash, endpoints.GetDocument);
        }

        private void FetchSignaturePreviewPdf()
        {
            LoadPdf(SignatureDocument);
        }

        private void ReportAction(SigClientAction action)
        {
            // This return comes before the try, so for CLOSING the finally block and its Shutdown
            // call are not reached while endpoints is null.
            if (endpoints == null)
            {
                log.Warn("Can not report since endpoints are not yet available");
                return;
            }

            try
            {
                // The action goes as a JSON request body; a failed send is only logged and does
                // not reach the caller.
                var request = new RestRequest(endpoints.PostReportProgress, Method.POST);
                var json = JsonConvert.SerializeObject(action);
                request.AddParameter("application/json", json, ParameterType.RequestBody);
                SendData(request);
            }
            catch (Exception ex)
            {
                log.Warn("Error on reporting action", ex);
            }
            finally
            {
                // Shutdown follows every CLOSING report attempt, whether the send succeeded or
                // threw.
                if (action == SigClientAction.CLOSING)
                {
                    Shutdown();
                }
            }
        }

        /// <summary>
        /// ShutdownAhead is set synchronously, so the fetch thread can see it before the report
        /// thread runs; the report thread is a foreground thread, so the process stays alive until
        /// the report and any shutdown finish.
        /// </summary>
        private void ReportActionAsync(SigClientAction action)
        {
            if (action == SigClientAction.CLOSING)
            {
                ShutdownAhead = true;
            }
            var thread = new Thread(() => ReportAction(action));
            thread.Start();
        }

        /// <summary>
        /// Sendet eine anonyme Telemetriemeldungen
        /// </summary>
        public void ReportTelemetricsAsync(string code, string message)
        {
            log.InfoFormat("[{0}] {1}", code, message);
            // Also a foreground thread, so process exit waits for the send.
            var thread = new Thread(() => ReportTelemetrics(code, message));
            thread.Start();
        }

        private void ReportTelemetrics(string code, string message)
        {
            // Skipped while endpoints are unknown and when the server sent no telemetry link; send
            // failures below are only logged.
            if (endpoints == null)
            {
                log.Warn("Can not report telemtrics since endpoints are not yet available");
                return;
            }

            if (endpoints.PostTelemetrics == null)
            {
                log.Warn("Communicating with old server version without telemetrics support, skipping report");
                return;
            }

            try
            {
                var request = new RestRequest(endpoints.PostTelemetrics, Method.POST);
                var dto = new TelemetricMessageDto() { Code = code, Message = message };
                var json = JsonConvert.SerializeObject(dto);
                request.AddParameter("application/json", json, ParameterType.RequestBody);
                SendData(request);
            }
            catch (Exception ex)
            {
                log.Warn("Error on reporting alternative certificate search usage", ex);
            }
        }

        internal void NotifySignatureStart()
        {
            log.Info("Informiere Server über Signatur-Start");
            ReportActionAsync(SigClientAction.SIGNING);
        }

        internal void ReportAppClosed()
        {
            log.Info("Informiere Server über App-Beendigung");
            ReportActionAsync(SigClientAction.CLOSING);
        }

        internal void UploadSignature(AntragSignaturDokument document)
        {
            // Upload, check polling and finishing run on a background thread; the outcome arrives
            // through SignatureCheckComplete.
            Thread thread = new Thread(() => SubmitSignatureCheckAndFinishProcess(document))
            {
                IsBackground = true
            };
            thread.Start();
        }

        public void SubmitSignatureCheckAndFinishProcess(AntragSignaturDokument document)
        {
            try
            {
                // Three steps in order: submit and receive a check handle, poll until the status
                // is conclusive, then finish or report the bad result.
                var checkHandle = RequestSignatureCheck(document);
                var checkResult = WaitForConclusiveSignatureCheckResult(checkHandle);
                HandleConclusiveSignatureCheckResult(checkHandle, checkResult);
            }
            catch (ShuttingDownException)
            {
                log.Info("Beende Signaturvorgang, da der Client heruntergefahren wird");
            }
            catch (WaitForSignatureCheckResultTimeoutException ex)
            {
                NotifyAboutSignatureCheckTimeout(ex);
            }
            catch (Exception ex)
            {
                log.Error("Fehler beim Übertragen/Prüfen der Signatur", ex);
                NotifyAboutUnexpectedError(ex);
            }
        }

        private void NotifyAboutUnexpectedError(Exception ex)
        {
            NotifyProgress("Fehler...", 80, 100);
            SignatureCheckComplete?.Invoke(false, ex.Message);
        }

        private void NotifyAboutSignatureComplete()
        {
            NotifyProgress("Signatur erfolgreich durchgeführt", 100, 100);
            SignatureCheckComplete?.Invoke(true, null);
        }

        private SignatureCheckDto RequestSignatureCheck(AntragSignaturDokument document)
        {
            NotifyProgress("Prüfe Signatur...", 60, 100);
            log.Info("Stelle Anfrage für Durchführung einer Signaturprüfung");

            // The signature is posted as JSON through TryCommunicate with the count 3 and a label;
            // the response gives the result link, the finish link and the expected wait.
            var result = TryCommunicate(() =>
            {
                var request = new RestRequest(endpoints.PostRequestSignatureCheck, Method.POST);
                var json = JsonConvert.SerializeObject(document.Signature);
                request.AddParameter("application/json", json, ParameterType.RequestBody);
                return MakeCall<SignatureCheckDto>(request);
            }, 3, "Abgabe der Signatur zur Prüfung");

            return result;
        }

        private SignatureCheckResultDto? WaitForConclusiveSignatureCheckResult(SignatureCheckDto checkHandle)
        {
            // The server's limit in milliseconds, e.g. 30 seconds gives 30000.
            long waitTimeMillis = checkHandle.ExpectResultWithinSeconds * 1000;

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // Time counted against the limit; it starts at 0, so the first progress message is
            // suppressed.
            long alreadyWaitedMillis = 0;
            // A do-while, so the result is fetched at least once even when the limit is 0; looping
            // continues while the counted time is at most the limit.
            do
            {
                NotifyAboutRunningCheck(alreadyWaitedMillis, checkHandle);

                // A failed fetch yields null, which is not conclusive, so polling simply
                // continues.
                var result = FetchCurrentSignatureCheckResult(checkHandle);
                if (IsConclusiveSignatureCheckResult(result))
                {
                    return result;
                }

                // The pause before the next try comes from SignatureCheckResultWaitTimer, given
                // the real elapsed time and the limit.
                long millisSleep = SignatureCheckResultWaitTimer
                    .CalculateMillisBetweenTries(
                        alreadyWaitedMillis: stopwatch.ElapsedMilliseconds,
                        maxTotalWaitMillis: waitTimeMillis);

                // A positive pause is slept and added to the count; a pause of zero or less
                // replaces the count with the stopwatch's elapsed time.
                if (millisSleep > 0)
                {
                    Thread.Sleep(TimeSpan.FromMilliseconds(millisSleep));
                    alreadyWaitedMillis += millisSleep;
                }
                else
                {
                    alreadyWaitedMillis = stopwatch.ElapsedMilliseconds;
                }
            } while (alreadyWaitedMillis <= waitTimeMillis);

            // Carries the configured limit, not the measured elapsed time.
            throw new WaitForSignatureCheckResultTimeoutException(TimeSpan.FromMilliseconds(waitTimeMillis));
        }

        private SignatureCheckResultDto FetchCurrentSignatureCheckResult(SignatureCheckDto checkHandle)
        {
            log.Info("Hole Ergebnis der Signaturprüfung");

            try
            {
                IRestRequest request = new RestRequest(checkHandle.GetCheckResultURL, Method.GET);
                SignatureCheckResultDto result = MakeCall<SignatureCheckResultDto>(request);
                log.Info($"Ergebnis: Status={result?.Status}, Message={result?.FailMessage}");
                return result;
            }
            catch (ShuttingDownException)
            {
                // Rethrown unchanged so the caller's shutdown branch handles it.
                throw;
            }
            catch (Exception ex)
            {
                // A server error saying the process is already ended becomes an exception with
                // restart advice, whose message reaches the UI through the caller's general catch;
                // any other error is logged and returns null so polling retries.
                if (ex.Message != null && ex.Message.Contains("bereits beendet"))
                {
                    throw new Exception(
                        "Bitte Starten Sie den Signatur-Client neu und geben Sie die Signatur erneut ab.");
                }

                log.Error(
                    "Fehler beim Abruf des Ergebnisses der Signaturprüfung. Führe Abruf später erneut durch.",
                    ex);

                return null;
            }
        }

        private bool IsConclusiveSignatureCheckResult(SignatureCheckResultDto result)
        {
            // Null from a failed fetch and PENDING are not conclusive; VALID, INVALID and ERROR
            // are.
            if (result == null)
            {
                return false;
            }

            return result.Status == SignatureCheckStatus.VALID
                   || result.Status == SignatureCheckStatus.INVALID
                   || result.Status == SignatureCheckStatus.ERROR;
        }

        private void HandleConclusiveSignatureCheckResult(SignatureCheckDto checkHandle, SignatureCheckResultDto checkResult)
        {
            // Only VALID finishes the process; INVALID and ERROR both pass the server's
            // FailMessage on as a failure.
            if (checkResult.Status == SignatureCheckStatus.VALID)
            {
                FinishSignatureProcess(checkHandle);
            }
            else
            {
                NotifyAboutBadSignatureCheck(checkResult);
            }
        }

        private void FinishSignatureProcess(SignatureCheckDto checkHandle)
        {
            NotifyProgress("Signatur erfolgreich geprüft...", 70, 100);
            log.Info("Beende die Signaturanfrage");
            // If finishing throws, the success notice below is skipped and the caller's general
            // catch reports the error instead.
            TryCommunicate(() => SendData(new RestRequest(checkHandle.PostFinishProcessURL, Method.POST)), 3, "Beende Signaturanfrage");
            NotifyAboutSignatureComplete();
        }

        private void NotifyAboutRunningCheck(long alreadyWaitedMillis, SignatureCheckDto checkHandle)
        {
            // No waiting message for the first 2 seconds. After that, the remaining time is shown
            // in whole seconds, e.g. a 30 s limit with 12500 ms waited gives (30000 − 12500) /
            // 1000 = 17 by integer division; it stays non-negative since looping continues only
            // within the limit.
            if (alreadyWaitedMillis < 2000)
            {
                return;
            }

            long remainingSeconds = (checkHandle.ExpectResultWithinSeconds * 1000 - alreadyWaitedMillis) / 1000;
            NotifyProgress($"Warte auf Ergebnis der Signaturprüfung... noch maximal {remainingSeconds}s", 60, 100);
        }

        private void NotifyAboutSignatureCheckTimeout(WaitForSignatureCheckResultTimeoutException ex)
        {
            NotifyProgress("Keine Antwort erhalten...", 80, 100);

            // TotalSeconds is a double, so a 30 second limit prints as "30 Sekunden".
            string durationText = ex.Duration.TotalSeconds + " Sekunden";
            log.Warn("Die Signaturprüfung hat " + durationText + " lang kein Ergebnis geliefert!");

            string errorMessage =
                "Die Signaturprüfung wurde innerhalb der vorgegebenen Zeit von " + durationText + " nicht durchgeführt. " +
                "Versuchen Sie es zu einem späteren Zeitpunkt erneut.";
            SignatureCheckComplete?.Invoke(false, errorMessage);
        }

        private void NotifyAboutBadSignatureCheck(SignatureCheckResultDto result)
        {
            NotifyProgress("Signatur ungültig...", 80, 100);
            log.Info("Signatur ungültig");

            string errorMessage = result.FailMessage;
            SignatureCheckComplete?.Invoke(false, errorMessage);
        }

        /// <summary>
        /// Lädt eine PDF-Datei vom Server nach temporär im lokalen FS.
        /// </summary>
        /// <param name="link">Ressource auf dem Server, die eine Datei bereitstellt.</param>
        /// <param name="fileSize">Größe der Datei</param>
        /// <returns>Lokal verfügbare temporäre Datei des Dokuments.</returns>
        public virtual AntragDokument? LoadNexusEula(Uri link, long fileSize)
        {
            // Any failure, in download or PDF parsing, is rethrown as InvalidDataException with a
            // fixed message and the original as inner exception; progress is completed in every
            // case.
            try
            {
                var stream = LoadFile(link, fileSize);
                var doc = new AntragDokument(fileSize, link);
                doc.ReadPDF(stream);
                return doc;
            }
            catch (Exception e)
            {
                throw new InvalidDataException("Die EULA für Nexus Personal konnte nicht geöffnet werden.", e);
            }
            finally
            {
                NotifyProgressComplete();
            }
        }

        /// <summary>
        /// Holt sich das MSI Setup für Nexus vom Server.
        /// </summary>
        /// <param name="link">Ressource auf dem Server, die eine Datei bereitstellt.</param>
        /// <param name="fileSize">Dateigröße in Bytes</param>
        public Stream? LoadNexusSetup(Uri link, long fileSize)
        {
            try
            {
                // Download exceptions propagate unchanged; the returned stream is not disposed
                // here, so the caller owns it.
                return LoadFile(link, fileSize);
            }
            finally
            {
                NotifyProgressComplete();
            }
        }

        /// <summary>
        /// Zählt den Download des Nexus Setups.
        /// </summary>
        /// <param name="link">Ressource auf dem Server, die den Download Zähler bereitstellt.</param>
        /// <param name="systemState">Nexus-Systemstatus</param>
        public void CountDownload(Uri link, NexusCheckSystemState? systemState)
        {
            // With a null systemState both fields are null.
            var dto = new NexusDownloadCountDto
            {
                InstallierteVersion = systemState?.InstalledVersion,
                SigKarteSeriennummer = systemState?.SmartCardInfo?.SerialNumber,
            };

            // Counting is best effort: any failure is logged and not rethrown.
            try
            {
                String json = JsonConvert.SerializeObject(dto);
                IRestRequest request = new RestRequest(link, Method.POST);
                request.AddParameter("application/json", json, ParameterType.RequestBody);

                MakeCall(request);
            } catch (Exception e)
            {
                log.Error("Beim Zählen des Downloads ist ein Fehler aufgetreten", e);
            }
        }

        /// <summary>
        /// Prüft, ob für das Nexus Personal ein Update benötigt wird.
        /// </summary>
        /// <param name="systemState">Ermittelter Systemstatus</param>
        /// <returns>Information, ob ein Update benötigt wird oder nicht.</returns>
        public NexusUpdateDto? NexusCheck(NexusCheckSystemState systemState)
        {
            // A missing version or smart card just leaves its field null; the debug logs run only
            // for parts that are present.
            NexusCheckDto dto = new NexusCheckDto();

            if (systemState.SmartCardInfo != null)
            {
                log.DebugFormat("Prüfe SmartCard-Information\n  Gültig ab : {0}\n  Gültig bis: {1}\n  Label     : {2}",
                    systemState.SmartCardInfo.ValidSince,
                    systemState.SmartCardInfo.ValidUntil,
                    systemState.SmartCardInfo.Label);
            }

            if (systemState.InstalledVersion != null)
            {
                log.DebugFormat("Prüfe, ob Nexus-Version {0} ausreichend ist", systemState.InstalledVersion);
            }

            dto.Versionsnummer = systemState.InstalledVersion;
            dto.SmartCardCheck = createSmartCardInfoDto(systemState.SmartCardInfo);

            // Returns null when the server offers no Nexus check link; errors from the call itself
            // propagate to the caller.
            if (endpoints.PostNexusCheck != null)
            {
                IRestRequest request = new RestRequest(endpoints.PostNexusCheck, Method.POST);
                string json = JsonConvert.SerializeObject(dto);
                request.AddParameter("application/json", json, ParameterType.RequestBody);

                return MakeCall<NexusUpdateDto>(request);
            } else
            {
                return null;
            }
        }

        /// <summary>
        /// Null input gives null. ToUniversalTime treats a Local or Unspecified date as local time
        /// and leaves a Utc date unchanged.
        /// </summary>
        private SmartCardInfoDto createSmartCardInfoDto(SmartCardInfo smartCardInfo)
        {
            if (smartCardInfo == null)
            {
                return null;
            }

            return new SmartCardInfoDto
            {
                Seriennummer = smartCardInfo.SerialNumber,
                Label = smartCardInfo.Label,
                GueltigAb = smartCardInfo.ValidSince.ToUniversalTime(),
                GueltigBis = smartCardInfo.ValidUntil.ToUniversalTime()
            };
        }
    }
}
