/*
 * Notified whenever direct certificate search is used, and whether it found a new certificate.
 */
namespace RalnoBex.Crypto
{
    public interface CertificateSearcherProbe
    {
        void OnDirectCertificateSearchUsed(bool yieldedNewCertificate);
    }
}
