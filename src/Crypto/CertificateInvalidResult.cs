using System.Collections.Generic;

namespace RalnoBex.Crypto
{
    public class CertificateInvalidResult
    {
        public CertificateHolder Certificate { get; set; }
        /// <summary>
        /// A valid certificate has an empty set; SelectInvalidDueToDate uses entries
        /// only when there is exactly one reason.
        /// </summary>
        public ISet<CertificateInvalidReason> Reasons { get; set; }

        public enum CertificateInvalidReason
        {
            Date,
            SignAlgo,
            MissingExtension,
            KeyUsage
        }
    }
}
