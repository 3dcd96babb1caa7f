/*
 * Checks a certificate held by a CertificateHolder against fixed rules for the validity period,
 * the signature algorithm, two required extensions and the non-repudiation key usage, and returns
 * every reason that fails. Each test runs on its own, so one certificate can collect several
 * reasons, and an empty set means it passed. All findings go to the debug log, and a passing
 * certificate also has its algorithm and all its extensions logged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using log4net;

namespace RalnoBex.Crypto
{
    /// <summary>
    /// http://ec.europa.eu/information_society/policy/esignature/trusted-list/tl-mp.xml
    /// </summary>
    public class CertificateChecker
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CertificateChecker));

        /// <summary>
        /// Reasons are kept in a set, so repeated reasons collapse: a certificate missing both
        /// qcStatements and authorityInfoAccess yields one MissingExtension entry, not two.
        /// </summary>
        public static ISet<CertificateInvalidResult.CertificateInvalidReason> CheckValidity(CertificateHolder certHolder)
        {
            X509Certificate2 cert = certHolder.Certificate;
            ISet<CertificateInvalidResult.CertificateInvalidReason> reasons = new HashSet<CertificateInvalidResult.CertificateInvalidReason>();
            log.DebugFormat("Überprüfe Zulässigkeit von \"{0}\" ({1}), Gültigkeit: {2} - {3}", certHolder.FriendlyName, cert.Thumbprint, cert.GetEffectiveDateString(), cert.GetExpirationDateString());

            // Both bounds are compared with the current local time, so a certificate whose window
            // has not started yet or has already ended gets Date.
            if (cert.NotBefore > System.DateTime.Now)
            {
                log.DebugFormat("Unzulässig, da es erst ab {0} gültig ist", cert.NotBefore);
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.Date);
            }

            // Check expiration
            if (cert.NotAfter < System.DateTime.Now)
            {
                log.DebugFormat("Unzulässig, da es nur bis {0} gültig war", cert.NotAfter);
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.Date);
            }

            string signatureAlgoValue = cert.SignatureAlgorithm?.Value;
            // A missing algorithm OID counts as SignAlgo, and otherwise only the two OIDs listed
            // below are accepted, with any other value also giving SignAlgo.
            if (signatureAlgoValue == null)
            {
                log.Debug("Unzulässig wegen fehlendem hinterlegten Signaturalgorithmus");
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.SignAlgo);
            }
            else if ("1.2.840.113549.1.1.10" != signatureAlgoValue
                                                                   && "1.2.840.113549.1.1.11" != signatureAlgoValue)
            {
                log.DebugFormat("Unzulässig wegen nicht unterstütztem Signaturalgorithmus: {0}", signatureAlgoValue);
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.SignAlgo);
            }

            // Extensions are matched by their OID string only, and their contents are not
            // inspected.
            if (!cert.Extensions.Cast<X509Extension>().Any(x => x.Oid.Value == "1.3.6.1.5.5.7.1.3"))
            {
                log.Debug("Unzulässig wegen fehlender qcStatements-Extension");
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.MissingExtension);
            }

            if (!cert.Extensions.Cast<X509Extension>().Any(x => x.Oid.Value == "1.3.6.1.5.5.7.1.1"))
            {
                log.Debug("Unzulässig wegen fehlender authorityInfoAccess-Extension");
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.MissingExtension);
            }

            // Only the first key usage extension is taken. An absent one and one lacking the
            // NonRepudiation bit both give KeyUsage, so a key usage of DigitalSignature alone
            // fails the bit test.
            X509KeyUsageExtension keyUsage = cert.Extensions.Cast<X509Extension>().FirstOrDefault(x => x is X509KeyUsageExtension) as X509KeyUsageExtension;
            if (keyUsage == null)
            {
                log.Debug("Unzulässig wegen fehlender KeyUsage-Extension");
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.KeyUsage);
            }
            else if ((keyUsage.KeyUsages & X509KeyUsageFlags.NonRepudiation) == 0)
            {
                log.DebugFormat("Unzulässig wegen fehlendem NonRepudiation-Flag in der KeyUsage-Extension: {0}", keyUsage.Format(true));
                reasons.Add(CertificateInvalidResult.CertificateInvalidReason.KeyUsage);
            }

            // With no reasons, SignatureAlgorithm and keyUsage are known to be non-null, because a
            // null in either would have added a reason. The detail logging below relies on that.
            if (reasons.Count == 0)
            {
                log.Debug("Valides Zertifikat gefunden");
                log.DebugFormat("Sig: {0}\t{1}", cert.SignatureAlgorithm.FriendlyName, cert.SignatureAlgorithm.Value);
                X509ExtensionEnumerator extEnumerator = cert.Extensions.GetEnumerator();
                while (extEnumerator.MoveNext())
                {
                    X509Extension X509Ext = extEnumerator.Current;
                    log.DebugFormat("{0}\t{1}", X509Ext.Oid.Value, X509Ext.Oid.FriendlyName);
                }
                log.Debug(keyUsage.Format(true));
            }

            return reasons;
        }
    }
}
