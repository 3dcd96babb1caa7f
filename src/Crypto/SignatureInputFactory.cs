/*
 * Derives the value that is actually signed: SHA-256 over the UTF-8 name of the document's hash
 * algorithm, then the document hash bytes, then the encoded certificate, in that order. The result
 * is 32 bytes labelled "SHA-256", whatever algorithm the document used.
 */
using RalnoBex.Model;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalnoBex.Crypto
{
	public class SignatureInputFactory
	{
		public Hash CalculateInputHash(AntragSignaturDokument document, CertificateHolder holder)
		{
			using (SHA256 sha256 = SHA256.Create())
			{
				var docHash = document.Hash;
				Byte[] prefixData = Encoding.UTF8.GetBytes(docHash.Algorithm);
				Byte[] toBeSigned = docHash.Value;
				Byte[] certData = holder.Certificate.RawData;
				Stream stream = new MemoryStream(prefixData.Length + toBeSigned.Length + certData.Length);
				stream.Write(prefixData, 0, prefixData.Length);
				stream.Write(toBeSigned, 0, toBeSigned.Length);
				stream.Write(certData, 0, certData.Length);
				// Rewound so that ComputeHash reads from the start instead of from the end left by
				// the writes.
				stream.Position = 0;
				String shaAlg = "SHA-256";
				Byte[] hashedData = sha256.ComputeHash(stream);
				return new Hash
				{
					Algorithm = shaAlg,
					Value = hashedData
				};
			}
		}
	}
}
