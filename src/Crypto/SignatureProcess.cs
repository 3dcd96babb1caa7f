/*
 * Runs one signing round for a document: derive the input hash with the certificate, let the
 * injected provider sign it, store hash, signature and certificate in the document, then upload
 * it. A null signature stops before the document is changed or anything is sent, and returns
 * false. Exceptions from the provider or the connector pass through to the caller.
 */
using RalnoBex.Connector;
using RalnoBex.Model;
using log4net;

namespace RalnoBex.Crypto
{
	public class SignatureProcess
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(SignatureProcess));

		/// <summary>
		/// Receives the derived hash and the certificate; returning null signals a failed or
		/// abandoned signature.
		/// </summary>
		public delegate Signature SignatureProvider(Hash input, CertificateHolder certificate);

		private readonly SignatureProvider produceSignature;
		private readonly SignatureInputFactory sigInputFactory = new SignatureInputFactory();
		private readonly CertificateHolder certHolder;
		private readonly SignatureConnector connector;

		public SignatureProcess(SignatureProvider produceSignature, CertificateHolder certHolder, SignatureConnector connector)
		{
			this.produceSignature = produceSignature;
			this.certHolder = certHolder;
			this.connector = connector;
		}

		public bool SignAndUpload(AntragSignaturDokument document)
		{
			log.Info("Berechne Dokumenten-Hash für die Signatur");
			var inputHash = sigInputFactory.CalculateInputHash(document, certHolder);
			log.Info("Beginne nun die Erzeugung der Signatur des Dokumenten-Hash");
			var signature = produceSignature(inputHash, certHolder);
			if (signature == null)
			{
				log.Info("Signatur-Erzeugung fehlgeschlagen");
				return false;
			}
			log.Debug($"Signatur-Erzeugung durchgeführt mit Signaturlänge {signature.Value.Length}");
			document.UpdateSignature(inputHash, signature, certHolder);
			log.Info("Übertrage Signatur an den Server");
			connector.UploadSignature(document);
			return true;
		}
	}
}
