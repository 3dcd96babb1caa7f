/*
 * Outcome of one certificate search: the usable certificates, and the rejected ones with their
 * reasons.
 */
using System.Collections.Generic;

namespace RalnoBex.Crypto
{
    public class CertificateSearchResult
    {
        public List<CertificateHolder> ValidCertificates { get; set; }
        public List<CertificateInvalidResult> InvalidCertificates { get; set; }
    }
}
