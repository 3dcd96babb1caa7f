/*
 * Finds a certificate for signing and reports problems through the callbacks passed in. The public
 * selection first asks the X509 store source. Only if that yields nothing and no choice was
 * cancelled does it read the inserted smart cards directly. Each search runs on a worker thread
 * under a one-minute limit, and CertificateChecker sorts every certificate into valid ones or
 * invalid ones with reasons. The collected invalid ones let ShowNoSmartCardsFound list the
 * certificates rejected only because of their validity dates.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace RalnoBex.Crypto
{
    public class CertificateSearcher
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CertificateSearcher));

        private static readonly String CERT_SEARCH_TIMEOUT =
            "Die Suche nach Zertifikaten hat außergewöhnlich lange gedauert und wurde abgebrochen.";

        private static readonly String CHECK_SMARTCARD_AND_HARDWARE =
            "Prüfen Sie, ob die Signaturkarte korrekt eingelegt und nicht abgelaufen ist. Prüfen Sie zudem bitte, ob die Hardware angeschlossen ist, die Anwendung \"cyberJack Gerätemanager, Funktionstest\" erfolgreich durchläuft und ggf. ob der passende Treiber für Ihr Betriebssystem installiert ist.\n\nAnschließend probieren Sie es bitte erneut.";

        private static readonly String CERT_SEARCH_ERROR =
            "Bei der Suche nach Zertifikaten ist ein Fehler aufgetreten.";

        private static readonly String NO_SMARTCARDS_FOUND =
            "Auf Ihrem Computer konnten keine Zertifikate/Smartcards gefunden werden, die" +
            " für eine Signatur verwendet werden können.";


        /// <summary>
        /// A source of certificates: it is called with a cancellation token and a handler that
        /// receives each certificate it finds.
        /// </summary>
        public delegate void CertIterator(
            CancellationToken cancelToken,
            Func<CertificateHolder, Boolean> certHandler);


        public delegate void ShowError(String title, String message);

        private readonly Action<String> showInfo;
        private readonly Action<String> showError;

        /// <summary>
        /// Asked to pick among several valid certificates; a null answer counts as a cancelled
        /// choice.
        /// </summary>
        private readonly Func<List<CertificateHolder>, CertificateHolder> chooseFromMultiple;

        /// <summary>
        /// Told whether the direct smart-card search found a certificate, each time that search
        /// ends without a cancelled choice.
        /// </summary>
        private readonly CertificateSearcherProbe searcherProbe;


        public CertificateSearcher(
            Action<String> showInfo,
            Action<String> showError,
            Func<List<CertificateHolder>, CertificateHolder> chooseFromMultiple,
            CertificateSearcherProbe searcherProbe)
        {
            this.showInfo = showInfo;
            this.showError = showError;
            this.chooseFromMultiple = chooseFromMultiple;
            this.searcherProbe = searcherProbe;
        }

        /// <summary>
        /// The out value reflects the last search run. After the fallback it describes the
        /// smart-card search, and it is null if that search timed out or failed.
        /// </summary>
        public CertificateHolder SelectSmartCardCertificate(out CertificateSearchResult certSearchResult)
        {
            CertificateHolder certHolder = null;
            // Set by the callback when the user dismisses the choice among several certificates. A
            // cancelled choice ends the whole selection with null instead of falling back to the
            // other source.
            bool multiCertSelectionCancelled = false;
            log.Info("Bestimme Zertifikat für die Signatur mit Hilfe des Windows-X509-Zertifikat-Stores");
            certHolder = SelectSmartCardCertificate(
                    X509StoreCertificateSource.IterateX509StoreCertificates,
                    out certSearchResult,
                    () => multiCertSelectionCancelled = true
            );
            if (multiCertSelectionCancelled)
            {
                return null;
            }

            // Reached when the store had no valid certificate, and also when its search timed out
            // or failed, because both cases return null without setting the cancel flag.
            if (certHolder == null)
            {
                log.Info("Bestimme Zertifikat für die Signatur direkt mit Hilfe der eingelegten Signaturkarten");
                certHolder = SelectSmartCardCertificate(
                        NexusPKCS11CertificateSource.IterateSmartCardCertificates,
                        out certSearchResult,
                        () => multiCertSelectionCancelled = true
                );
                // Nur wenn es kein Abbruch war:
                if (!multiCertSelectionCancelled)
                {
                    searcherProbe.OnDirectCertificateSearchUsed(certHolder != null);
                }
            }

            if (multiCertSelectionCancelled)
            {
                return null;
            }

            return certHolder;
        }

        public CertificateHolder SelectDemoCertificate()
        {
            CertificateHolder result = null;
            try
            {
                result = ReadCertificatesCancellable(
                  "Suche Demo-Zertifikat",
                  TimeSpan.FromMinutes(1),
                  X509StoreCertificateSource.FindDemoCert);
            }
            catch (TimeoutException ex)
            {
                log.Error("Timeout bei Zertifikatssuche", ex);
                String message = CERT_SEARCH_TIMEOUT
                  + "\n\n" + "Das Demo-Zertifikat wurde daher nicht gefunden.";
                showError(message);
                return null;
            }
            return result;
        }

        /// <summary>
        /// Runs one search through ReadCertificatesCancellable and reduces its valid certificates
        /// to one. Timeouts and other errors are reported through showError and give null for both
        /// the result and the out value.
        /// </summary>
        private CertificateHolder SelectSmartCardCertificate(
          CertIterator certIterator,
          out CertificateSearchResult certSearchResult,
          Action onMultiCertSelectionCancelled)
        {
            List<CertificateHolder> ok;
            try
            {
                certSearchResult = ReadCertificatesCancellable(
                  "Suche Zertifikate",
                  TimeSpan.FromMinutes(1),
                  (cancelToken) => FindSigningCertificates(cancelToken, certIterator));
                ok = certSearchResult.ValidCertificates;
            }
            catch (TimeoutException ex)
            {
                log.Error("Timeout bei Zertifikatssuche", ex);
                String message = CERT_SEARCH_TIMEOUT
                  + "\n\n" + CHECK_SMARTCARD_AND_HARDWARE;
                showError(message);
                certSearchResult = null;
                return null;
            }
            catch (Exception ex)
            {
                log.Error("Fehler bei Zertifikatssuche", ex);
                String message = CERT_SEARCH_ERROR
                  + "\n\n" + CHECK_SMARTCARD_AND_HARDWARE;
                showError(message);
                certSearchResult = null;
                return null;
            }

            CertificateHolder result = null;
            // Zero valid certificates give null. Exactly one is taken without asking. Two or more
            // go to the chooser, and its null answer triggers the cancel callback.
            if (ok.Count > 1)
            {
                result = chooseFromMultiple(ok);
                if (result == null)
                {
                    onMultiCertSelectionCancelled();
                }
            }
            else if (ok.Count == 1)
            {
                result = ok[0];
            }

            return result;
        }

        /// <summary>
        /// Runs certReader on a fresh thread and waits at most maxDuration, showing a second status
        /// message once ten seconds have passed. For the one-minute searches here, it waits 10 s,
        /// then, if the search is still running, shows "… noch maximal 50s" and waits the remaining
        /// 50 s. A duration of ten seconds or less is waited in one go, without the second message.
        /// </summary>
        private T ReadCertificatesCancellable<T>(
          String searchMessage,
          TimeSpan maxDuration,
          Func<CancellationToken, T> certReader)
        {
            showInfo(searchMessage);

            CancellationTokenSource cancelSource = new CancellationTokenSource();
            CancellationToken cancelToken = cancelSource.Token;
            TaskCompletionSource<T> searchState = new TaskCompletionSource<T>();
            new Thread(() =>
            {
                try
                {
                    // TrySet is used because on timeout the waiting side marks the task cancelled
                    // first; a late result or error is then dropped.
                    searchState.TrySetResult(certReader(cancelToken));
                }
                catch (Exception ex)
                {
                    searchState.TrySetException(ex);
                }
            }).Start();
            Task<T> task = searchState.Task;
            try
            {
                TimeSpan messageDelay = TimeSpan.FromSeconds(10);
                if (maxDuration > messageDelay)
                {
                    task.Wait(messageDelay);
                    if (!task.IsCompleted)
                    {
                        TimeSpan remainingTime = maxDuration.Subtract(messageDelay);
                        showInfo(String.Format("{0}... noch maximal {1}s", searchMessage, remainingTime.TotalSeconds));
                        log.Info(String.Format("Die Zertifikatssuche hat bereits länger als {0}s gedauert, warte max. weitere {1}s", messageDelay.TotalSeconds, remainingTime.TotalSeconds));
                        task.Wait(remainingTime);
                    }
                }
                else
                {
                    task.Wait(maxDuration);
                }
            }
            catch (AggregateException ax)
            {
                // A reader that threw makes Wait throw an AggregateException. Rethrowing the inner
                // exception lets callers catch the original type, such as a TimeoutException
                // raised by the reader itself.
                throw ax.InnerException;
            }

            if (!task.IsCompleted)
            {
                log.Warn(String.Format("Die Zertifikatssuche hat länger als {0}s gedauert", maxDuration.TotalSeconds));
                // Marking the task cancelled makes any later result from the worker be ignored.
                // Cancelling the source signals the token that the reader was given.
                searchState.TrySetCanceled();
                cancelSource.Cancel();
                throw new TimeoutException(
                  String.Format("Die Zertifikatssuche hat länger als {0}s gedauert", maxDuration.TotalSeconds));
            }
            log.Info("Zertifikatssuche abgeschlossen");
            return task.Result;
        }

        /// <summary>
        /// Builds the error text with the hardware hints. When a search result is given, it appends
        /// every certificate rejected only for its dates, with grammar matching the count: one
        /// gives "wurde ein Zertifikat gefunden, das … ist", three give "wurden 3 Zertifikate
        /// gefunden, die … sind".
        /// </summary>
        public void ShowNoSmartCardsFound(CertificateSearchResult certSearchResult)
        {
            String message = NO_SMARTCARDS_FOUND + "\n\n" + CHECK_SMARTCARD_AND_HARDWARE;
            if (certSearchResult != null)
            {
                var withDateFailure = SelectInvalidDueToDate(certSearchResult);
                if (withDateFailure.Count > 0)
                {
                    string plural = withDateFailure.Count == 1 ? "wurde ein Zertifikat gefunden, das" : $"wurden {withDateFailure.Count} Zertifikate gefunden, die";
                    var sind = withDateFailure.Count == 1 ? "ist" : "sind";
                    message += $"\nEs {plural} schon abgelaufen {sind} oder noch nicht gültig {sind}:\n\n";
                    message += string.Join("\n", withDateFailure.Select(GetInvalidDateCertificateIdentifier));
                }
            }
            showError(message);
        }

        /// <summary>
        /// One list line: the display name followed by the validity period, with both dates written
        /// as day.month.year.
        /// </summary>
        private string GetInvalidDateCertificateIdentifier(CertificateHolder cert)
        {
            string name = cert.GetDisplayName();
            string from = cert.Certificate.NotBefore.ToString("dd.MM.yyyy");
            string until = cert.Certificate.NotAfter.ToString("dd.MM.yyyy");
            return $"- {name} ({from} - {until})";
        }

        public void ShowDemoCertificateNotFound()
        {
            showError("Auf Ihrem Computer konnte das Demo-Zertifikat nicht gefunden werden.\n\n" +
              "Bitte installieren Sie es und versuchen es dann erneut.");
        }

        /// <summary>
        /// Keeps only certificates whose sole reason is Date. A certificate that also fails on
        /// KeyUsage, for example, is left out because TheOnlyReason gives null for it.
        /// </summary>
        public List<CertificateHolder> SelectInvalidDueToDate(CertificateSearchResult certSearchResult)
        {
            return certSearchResult.InvalidCertificates
                                   .Where(badCert =>
                                   {
                                       var reason = TheOnlyReason(badCert);
                                       return reason == CertificateInvalidResult.CertificateInvalidReason.Date;
                                   })
                                   .Select(badCert => badCert.Certificate)
                                   .ToList();
        }

        /// <summary>
        /// Returns null for zero or for several reasons, so the caller's comparison with Date fails
        /// in both cases.
        /// </summary>
        private static CertificateInvalidResult.CertificateInvalidReason? TheOnlyReason(CertificateInvalidResult result)
        {
            var reasons = result.Reasons;
            if (reasons.Count != 1)
            {
                return null;
            }
            return reasons.First();
        }

        /// <summary>
        /// Passes every certificate from the iterator through CertificateChecker.CheckValidity. An
        /// empty reason set puts it in the valid list; anything else puts it in the invalid list
        /// together with its reasons. The handler answers true for each certificate. This runs on
        /// the worker thread started by ReadCertificatesCancellable.
        /// </summary>
        private static CertificateSearchResult FindSigningCertificates(
          CancellationToken cancelToken, CertIterator iterator)
        {
            var resultValid = new List<CertificateHolder>();
            var resultInvalid = new List<CertificateInvalidResult>();
            iterator(cancelToken, (cert) =>
            {
                var reasons = CertificateChecker.CheckValidity(cert);
                if (reasons.Count == 0)
                {
                    resultValid.Add(cert);
                }
                else
                {
                    resultInvalid.Add(new CertificateInvalidResult
                    {
                        Certificate = cert,
                        Reasons = reasons
                    });
                }
                return true;
            });
            return new CertificateSearchResult
            {
                ValidCertificates = resultValid,
                InvalidCertificates = resultInvalid
            };
        }
    }
}
