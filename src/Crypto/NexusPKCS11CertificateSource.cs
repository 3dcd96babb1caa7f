/*
 * Reads certificates straight from the smart cards through a PKCS#11 connection on the
 * system-default provider. The driver is loaded before iterating, and the connection is disposed
 * once iteration ends.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace RalnoBex.Crypto
{
    public class NexusPKCS11CertificateSource
    {
        public static void IterateSmartCardCertificates(
          CancellationToken cancelToken,
          Func<CertificateHolder, Boolean> certHandler)
        {
            using (var pkcs11 = new PKCS11Connection(PKCS11Provider.SystemDefault()))
            {
                pkcs11.LoadDriver();
                pkcs11.IterateAllCertificates(cancelToken, certHandler);
            }
        }
    }
}
