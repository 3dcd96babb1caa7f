/*
 * Reads certificates from the current user's personal Windows certificate store. Each public
 * method opens the store itself and closes it in a finally block. IterateX509StoreCertificates
 * walks the store and hands each certificate to a callback until the callback returns false or
 * cancellation is requested. The demo lookup builds on that walk and caches its hit in a static
 * field. The provider lookup matches a certificate by serial number and issuer and reads the name
 * of its key provider.
 */
using log4net;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace RalnoBex.Crypto
{

    /// <summary>
    /// Liest die Zertifikate aus einem Zertifikatsspeicher
    /// des Betriebssystems
    /// </summary>
    public class X509StoreCertificateSource
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (X509StoreCertificateSource));

        private static CertificateHolder demoCert = null;

        protected static X509Store OpenX509Store()
        {
            log.Info("Öffne Windows-Zertifikat-Store");
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly makes Open throw if the store does not exist, instead of creating
            // it.
            store.Open(OpenFlags.OpenExistingOnly);
            return store;
        }

        protected static void CloseX509Store(X509Store store)
        {
            log.Info("Schließe Windows-Zertifikat-Store");
            // nope, exceptions might be really errors because of already closed store
            try {
                // Close can run twice for one store, from the cancel callback and from the finally
                // block, so its exceptions are swallowed.
                store.Close();
            } catch { }
        }

        public static string GetProviderForDisconnectedCertificate(X509Certificate2 cert)
        {
            var store = OpenX509Store();
            try
            {

                var certs = store.Certificates.GetEnumerator();
                while (certs.MoveNext())
                {
                    var certB = certs.Current;
                    // Both serial number and issuer must match, because serial numbers are only
                    // unique per issuer. The first match ends the search.
                    if (certB.SerialNumber == cert.SerialNumber && certB.Issuer == cert.Issuer)
                    {
                        return GetProviderForOpenedCertificate(certB); 
                    }
                }
            }
            finally
            {
                CloseX509Store(store);
            }

            log.Warn("Konnte für das Zertifikat keinen PKCS11-Provider finden");
            return null;
        }

        private static string GetProviderForOpenedCertificate(X509Certificate2 cert)
        {
            log.DebugFormat("Ermittle Treiber für Zertifikat {0} via PrivateKey-Referenz", cert.Subject);
            // The cast yields null for keys not backed by RSACryptoServiceProvider, and the
            // null-conditional chain then returns null instead of throwing.
            using (var prov = cert.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider)
            {
                return prov?.CspKeyContainerInfo?.ProviderName;
            }
        }

        private static CertificateHolder FindDemoCertificate(CancellationToken cancelToken)
        {
            CertificateHolder result = null;
            IterateX509StoreCertificates(cancelToken, cert =>
            {
                // The first certificate whose subject contains eUZ and whose friendly name is
                // exactly eUZTest is taken. Returning false stops the walk.
                if (cert.Certificate.SubjectName != null &&
                    cert.Certificate.SubjectName.Name.Contains("eUZ") &&
                    cert.FriendlyName == "eUZTest")
                {
                    result = cert;
                    return false;
                }
                return true;
            });
            return result;
        }

        /// <summary>
        /// Iteriert durch das System-CertStore der OS ohne Laden von treiber
        /// </summary>
        public static void IterateX509StoreCertificates(CancellationToken cancelToken, Func<CertificateHolder, bool> process)
        {
            var store = OpenX509Store();
            try
            {
                // If the token is already canceled, Register runs this callback at once, which
                // closes the store before enumeration begins.
                cancelToken.Register(() =>
                {
                    log.Debug("Die Zertifikatssuche wurde abgebrochen");
                    CloseX509Store(store);
                });
                var certs = store.Certificates.GetEnumerator();
                while (certs.MoveNext())
                {
                    var cert = certs.Current;
                    log.Info("Zertifikat gefunden: " + cert.SerialNumber + " / " + cert.Subject);
                    if (cancelToken.IsCancellationRequested)
                    {
                        // close the store and throw cancel exception
                        log.Debug("Die Zertifikatssuche wurde abgebrochen");
                        // Cancellation surfaces to callers as TimeoutException.
                        throw new TimeoutException("Die Zertifikatssuche wurde abgebrochen");
                    }
                    try
                    {
                        CertificateHolder cHolder = new CertificateHolder(cert);
                        if (!process(cHolder))
                            break;
                    }
                    finally
                    {
                        // Reset runs after each callback, even when the callback throws.
                        cert.Reset();
                    }
                }
            }
            finally
            {
                CloseX509Store(store);
            }
        }

        public static CertificateHolder FindDemoCert(CancellationToken cancelToken)
        {
            // Only a found certificate is cached. A null result leaves demoCert null, so the next
            // call searches the store again.
            return demoCert = demoCert ?? FindDemoCertificate(cancelToken);
        }
    }
}
