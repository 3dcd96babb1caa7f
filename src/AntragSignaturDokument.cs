/*
 * Extends the PDF document with the hash to be signed and, once UpdateSignature has run, a
 * SignaturDto that bundles the input hash, the resulting signature and the raw bytes of the
 * signer's certificate.
 */
using RalnoBex.Connector.Dtos.Sig;
using RalnoBex.Model;
/*
 * container class for handling documents to be signed 
 */
using Signature = RalnoBex.Model.Signature;

namespace RalnoBex
{
    /*
     * adds a signature to a generic AntragsDokument
     */
    public class AntragSignaturDokument : AntragDokument
    {
        public AntragSignaturDokument(long fileSize, Hash hash, System.Uri download) : base(fileSize, download)
        {
            this.Hash = hash;
        }

        public Hash Hash { get; }
        public SignaturDto Signature { get; private set; }


        public void UpdateSignature(Hash input, Signature signature, Crypto.CertificateHolder holder)
        {
            // Each call replaces the previous Signature with a new object instead of changing it.
            Signature = new SignaturDto
            {
                Eingabe = input,
                Ergebnis = signature,
                Zertifikat = holder.Certificate.RawData
            };
        }

    }

}
